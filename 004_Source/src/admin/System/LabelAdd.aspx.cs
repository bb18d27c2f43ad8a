/*
 * Adds a row to the Lorvobex_Labels table from three text boxes. Page_Load only runs the two
 * shared LorvobexSystem and LorvobexVersion calls, and Button1_Click does the work. It reads and
 * lower-cases the name, picks the next OrderID, and stops with a message if the name already
 * exists. Otherwise it inserts the row and sends script that alerts and navigates to
 * LabelShow.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Blog
{
    public class admin_System_LabelAdd : System.Web.UI.Page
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
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Labels added here are always stored with IsSystem 0. OrderID starts at 1 so that it
            // stays 1 when the lookup below throws.
            int IsSystem = 0;
            int OrderID = 1;
            string _LabelTitle = LorvobexFunction.InputText(LabelTitle.Text.ToString());
            string _LabelName = LorvobexFunction.InputText(LabelName.Text.ToString());
            string _LabelContent = LorvobexFunction.InputText(LabelContent.Text.ToString());

            // The duplicate check and the insert both use the lowered value, so labels written by
            // this page are stored with lower-case names.
            _LabelName = _LabelName.ToLower();

            try
            {
                // ExecuteScalar yields the first row, which is the highest OrderID, with ties
                // broken by the highest LabelID. For example, a top value of 7 gives 8. If the
                // query or the cast throws, for example when there are no rows, the empty catch
                // leaves OrderID at 1.
                OrderID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                    "select [OrderID] from [Lorvobex_Labels]  order by [OrderID] DESC,[LabelID] DESC") + 1;
            }
            catch
            {
            }

            // Any existing row with the same lowered name puts a message in Label1 and returns
            // before the insert.
            if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                    "select count(*) from [Lorvobex_Labels] where [LabelName]='" + _LabelName + "'") > 0)
            {
                Label1.Text = "模块重复，请重新输入模块名称";
                return;
            }

            string insSql = "insert into [Lorvobex_Labels](" +
                                    "[IsSystem],[OrderID],[LabelTitle],[LabelName],[LabelContent])" +
                                  " values(" +
                                    "" + IsSystem + "," + OrderID + ",'" + _LabelTitle + "','" + _LabelName + "','" + _LabelContent + "')";

            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, insSql);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"饰件添加\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");
        }
    }
}
