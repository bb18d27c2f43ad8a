/*
 * Expires the tUser and SecurityID cookies, each only if the browser sent it, then redirects to
 * the Default.aspx login page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Lorvobex.Group;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    public partial class admin_sysQuit : System.Web.UI.Page
    {
        #region "【退出】系统"
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.Cookies["tUser"] != null)
            {
                // An expiry date 88 days in the past makes the browser discard the cookie.
                Response.Cookies["tUser"].Expires = System.DateTime.Now.AddDays(-88);
            }
            if (Request.Cookies["SecurityID"] != null)
            {
                Response.Cookies["SecurityID"].Expires = System.DateTime.Now.AddDays(-88);
            }

            Response.Redirect("Default.aspx");
        }
        #endregion
    }
}
