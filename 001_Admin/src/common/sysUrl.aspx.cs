/*
 * Checks that the page URL sent as sUrl contains "main.aspx?id=" followed by the SecurityID cookie
 * value, and replies "succeed" or "security error". It also requires an id parameter and a tUser
 * cookie.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Group
{
    /// <summary>
    /// URL 验证
    /// </summary>
    public partial class common_sysUrl : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (HttpContext.Current.Request["id"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }

            if (HttpContext.Current.Request.Cookies["tUser"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }




            try
            {
                // A missing sUrl makes ToString throw, and the catch turns that into "security
                // error".
                string Referrer_url = Request["sUrl"].ToString();

                if (HttpContext.Current.Request.Cookies["SecurityID"] != null)
                {
                    string Control_url = "main.aspx?id=" + Request.Cookies["SecurityID"].Value.ToString();


                    // A LastIndexOf result below 1 rejects both no match (-1) and a match at
                    // position 0. For example, with SecurityID 42, "/admin/main.aspx?id=42"
                    // passes, but "main.aspx?id=42" on its own does not.
                    if (Referrer_url.LastIndexOf(Control_url) < 1)
                    {
                        HttpContext.Current.Response.Write("security error");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    HttpContext.Current.Response.Write("security error");
                    HttpContext.Current.Response.End();
                }



            }
            catch
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }




            //匹配成功
            HttpContext.Current.Response.Write("succeed");
            HttpContext.Current.Response.End();

        }
    }
}
