/*
 * Signs the admin out by expiring the tAdmin and SecurityID cookies, then sends the browser to the
 * login page.
 */
using System;
using System.Web;
using System.Web.Security;

namespace Lorvobex.CMS
{
    public class admin_mainQuit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // An expiry date in the past tells the browser to drop the cookie; each is set only if
            // the browser sent that cookie.
            if (Request.Cookies["tAdmin"] != null)
                Response.Cookies["tAdmin"].Expires = DateTime.Now.AddDays(-88);
            if (Request.Cookies["SecurityID"] != null)
                Response.Cookies["SecurityID"].Expires = DateTime.Now.AddDays(-88);
            Response.Redirect("Default.aspx");

        }
    }

}
