/*
 * Renders the page list from LorvobexGroup.PageList into the show_content cell. Unlike the other
 * list pages, it reads no Page number and handles no actions.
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
    public partial class admin_Group_PageShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            show_content.InnerHtml = LorvobexGroup.PageList();
        }
    }
}
