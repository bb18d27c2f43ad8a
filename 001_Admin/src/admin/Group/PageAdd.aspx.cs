/*
 * Adds a page row to Lorvobex_Pages from the form. Button1_Click cleans and truncates the fields
 * and gives the new page the next OrderID. It refuses a VisitFile alias already in use, inserts
 * the row, then calls LorvobexHtml.PageCreate before alerting and moving to PageShow.aspx.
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
    public partial class admin_Group_PageAdd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Stays 1 if the lookup below throws, since the catch swallows any exception.
            int OrderID = 1;
            string PageTitle = LorvobexFunction.InputText(this.PageTitle.Text.ToString());
            string PageContent = LorvobexFunction.InputText(this.PageContent.Text.ToString());
            string Keywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string Description = LorvobexFunction.InputText(this.Description.Text.ToString());
            string VisitFile = LorvobexFunction.FileNameFilter(this.VisitFile.Text.ToString());
            string VisitUrl = "";
            // Ideographic and full-width commas become ASCII commas before Keywords is cut by
            // stringCutDb to 99.
            Keywords = Keywords.Replace("、", ",").Replace("，", ",");
            PageTitle = LorvobexFunction.stringCutDb(PageTitle, 79);
            Keywords = LorvobexFunction.stringCutDb(Keywords, 99);
            Description = LorvobexFunction.stringCutDb(Description, 199);
            VisitFile = LorvobexFunction.stringCutDb(VisitFile, 99);
            try
            {
                // The first row in this descending order holds the largest OrderID, with ties
                // broken by the highest PageID. Adding 1 places the new page after it, e.g. 5
                // becomes 6.
                OrderID = Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Lorvobex_Pages]  order by [OrderID] DESC,[PageID] DESC", null)) + 1;
            }
            catch
            {
            }
            // The alias check runs on the filtered and truncated VisitFile, the exact value the
            // insert stores.
            if (Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Pages] where [VisitFile]='" + VisitFile + "'", null)) > 0)
            {
                Label1.Text = "别名已存在";
                return;
            }
            string sqlStr;
            sqlStr = "insert into[Lorvobex_Pages]([OrderID],[PageTitle],[PageContent],[Keywords],[Description],[VisitFile],[VisitUrl]) values('" + OrderID + "','" + PageTitle + "','" + PageContent + "','" + Keywords + "','" + Description + "','" + VisitFile + "','" + VisitUrl + "')";
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlStr, null);
            // Runs only after the insert, so the new row already exists when PageCreate is called.
            LorvobexHtml.PageCreate(0);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n\"页面添加\"操作成功！\\n');window.location.href='PageShow.aspx';</script>");
        }
    }
}
