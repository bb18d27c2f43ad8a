/*
 * Edits one row of Lorvobex_Pages, chosen by the PageID request value. Page_Load fills the form on
 * the first GET only. Button1_Click applies the same cleaning and length limits as page creation
 * and rejects a VisitFile alias held by another page. It then updates the row and calls
 * LorvobexHtml.PageCreate with this PageID.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    public partial class admin_Group_PageModify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            // Skipped on postback so the submitted values are not replaced by the stored ones.
            if (!IsPostBack)
            {
                int PageID = LorvobexFunction.RequestIsNumber("PageID");
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Pages] where [PageID]=" + PageID, null);
                if (sdr.Read())
                {
                    PageTitle.Text = LorvobexFunction.OutputText(sdr["PageTitle"].ToString());
                    PageContent.Text = LorvobexFunction.OutputText(sdr["PageContent"].ToString());
                    Keywords.Text = LorvobexFunction.OutputText(sdr["Keywords"].ToString());
                    Description.Text = LorvobexFunction.OutputText(sdr["Description"].ToString());
                    // VisitFile is shown as stored, without OutputText, unlike the other fields.
                    VisitFile.Text = sdr["VisitFile"].ToString();
                }
                sdr.Close();
                sdr.Dispose();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int PageID = LorvobexFunction.RequestIsNumber("PageID");
            string PageTitle = LorvobexFunction.InputText(this.PageTitle.Text.ToString());
            string PageContent = LorvobexFunction.InputText(this.PageContent.Text.ToString());
            string Keywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string Description = LorvobexFunction.InputText(this.Description.Text.ToString());
            string VisitFile = LorvobexFunction.FileNameFilter(this.VisitFile.Text.ToString());
            // Ideographic and full-width commas become ASCII commas. Title, keywords, description
            // and alias are then cut to 79, 99, 199 and 99.
            Keywords = Keywords.Replace("、", ",").Replace("，", ",");
            PageTitle = LorvobexFunction.stringCutDb(PageTitle, 79);
            Keywords = LorvobexFunction.stringCutDb(Keywords, 99);
            Description = LorvobexFunction.stringCutDb(Description, 199);
            VisitFile = LorvobexFunction.stringCutDb(VisitFile, 99);
            // Excludes this PageID, so keeping the page's own alias passes. It compares the
            // truncated alias the update will store.
            if (Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Pages] where [PageID]<>" + PageID + " and  [VisitFile]='" + VisitFile + "'", null)) > 0)
            {
                Label1.Text = "别名已存在";
                return;
            }
            string sqlStr;
            sqlStr = "update [Lorvobex_Pages] set [PageTitle]='" + PageTitle + "',[PageContent]='" + PageContent + "',[Keywords]='" + Keywords + "',[Description]='" + Description + "',[VisitFile]='" + VisitFile + "' where [PageID]=" + PageID;
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlStr, null);
            // Called after the update and given this page's PageID, where page creation passes 0.
            LorvobexHtml.PageCreate(PageID);
            // Sent as a script so the browser shows an alert before moving to PageShow.aspx.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n\"页面修改\"操作成功！\\n');window.location.href='PageShow.aspx';</script>");
        }
    }
}
