/*
 * Logs the admin out by expiring the login cookies, then redirects. Without a "be" parameter it
 * returns to the referring page, or to the site root when there is none or the referrer is a
 * registration page; with "be" it goes to the login page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Lorvobex.Blog;

namespace Lorvobex.Blog
{
    public partial class admin_sysQuit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A cookie is expired by sending it back with a date in the past; only cookies the
            // browser actually sent are touched.
            if (Request.Cookies["tUser"] != null)
                Response.Cookies["tUser"].Expires = DateTime.Now.AddDays(-88);
            if (Request.Cookies["tGUID"] != null)
                Response.Cookies["tGUID"].Expires = DateTime.Now.AddDays(-88);

            if (Request["be"] == null)
            {
                string s = "/";
                if (Request.UrlReferrer != null)
                {
                    s = Request.UrlReferrer.ToString();
                }
                // Any referrer containing "register." is swapped for the root, so logging out from
                // a registration page does not send the user back to it.
                if (s.IndexOf("register.") > -1)
                {
                    s = "/";
                }
                Response.Redirect(s);
            }
            else
            {
                Response.Redirect("Default.aspx");
            }

        }
    }
}
