/*
 * Edits one Lorvobex_Labels row, chosen by the LabelID request value. On the first load, Page_Load
 * copies that row into the three text boxes. On submit, Button1_Click reads LabelID again and
 * lower-cases the name. It rejects a name held by another row, then updates the three columns and
 * sends script that alerts and returns to LabelShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Blog
{
    public class admin_System_LabelEdit : System.Web.UI.Page
    {
        protected TextBox LabelTitle;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox LabelName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox LabelContent;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            // The boxes are filled only on the first request. Refilling on postback would
            // overwrite the typed values before Button1_Click reads them.
            if (!IsPostBack)
            {
                int LabelID = LorvobexFunction.RequestIsNumber("LabelID");
                SqlDataReader dr;
                dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                     "select * from [Lorvobex_Labels] where [LabelID]=" + LabelID);
                // If no row matches, the boxes stay empty and the page still renders; the reader
                // is closed either way.
                if (dr.Read())
                {
                    LabelTitle.Text = LorvobexFunction.OutputText(dr["LabelTitle"].ToString());
                    LabelName.Text = LorvobexFunction.OutputText(dr["LabelName"].ToString());
                    LabelContent.Text = LorvobexFunction.OutputText(dr["LabelContent"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // LabelID comes from the request again rather than from the first load, so the posted
            // URL must still carry it.
            int LabelID = LorvobexFunction.RequestIsNumber("LabelID");
            string _LabelTitle = LorvobexFunction.InputText(LabelTitle.Text.ToString());
            string _LabelName = LorvobexFunction.InputText(LabelName.Text.ToString());
            string _LabelContent = LorvobexFunction.InputText(LabelContent.Text.ToString());

            _LabelName = _LabelName.ToLower();
            // The [LabelID]<> clause leaves the edited row out, so saving a label under its own
            // unchanged name does not count as a duplicate.
            if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Labels] where [LabelID]<>" + LabelID + " and [LabelName]='" + _LabelName + "'") > 0)
            {
                Label1.Text = "模块重复，请重新输入模块名称";
                return;
            }

            // Only the row with this LabelID is changed. If none matches, nothing is updated but
            // the success script is still sent.
            string updSql = "update [Lorvobex_Labels] set [LabelTitle]='" + _LabelTitle + "',[LabelName]='" + _LabelName + "',[LabelContent]='" + _LabelContent + "' where [LabelID]=" + LabelID;

            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, updSql);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"编辑饰件\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");
        }
    }
}
