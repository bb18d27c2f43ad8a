/*
 * Lists labels and deletes those named in a comma-separated delID request value. It then redirects
 * back to itself so the list is rebuilt without the deleted rows.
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
    public class admin_System_LabelShow : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            // The list is built before any delete runs, so the redirect below is what shows the
            // result.
            fshow.InnerHtml = LorvobexBlog.LabelList();

            if(Request["delID"] != null)
            {
                string delIDs = "";
                // Only parts that parse as int are kept, so "3, x,5" becomes "3,5". Each kept ID
                // is re-written from the parsed number. If nothing parses, no delete is run and
                // the page just redirects.
                foreach (string id in Request["delID"].ToString().Split(','))
                {
                    int labelID;
                    if (int.TryParse(id.Trim(), out labelID))
                    {
                        delIDs += (delIDs == "" ? "" : ",") + labelID;
                    }
                }

                if (delIDs != "")
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                                            "delete from [Lorvobex_Labels] where [LabelID]  in (" + delIDs + ")");
                }

                Response.Redirect("LabelShow.aspx");
            }
        }
    }
}
