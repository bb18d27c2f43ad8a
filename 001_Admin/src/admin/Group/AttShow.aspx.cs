/*
 * Renders one page of the attachment list from LorvobexGroup.AttList into the show_content cell.
 * When a delID request value is present, it deletes that attachment through AttDel and redirects
 * back to the same list page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    public partial class admin_Group_AttShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            show_content.InnerHtml = LorvobexGroup.AttList(Page);
            if (Request["delID"] != null)
            {
                // The list above was built before the delete, so the redirect reloads it without
                // the removed entry.
                LorvobexGroup.AttDel(Convert.ToInt32(Request["delID"].ToString()));
                Response.Redirect("AttShow.aspx?page=" + Page);
            }
        }
    }
}
