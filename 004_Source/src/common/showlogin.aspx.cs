/*
 * Returns a script that writes login-state links into the page that includes it. When both the
 * tUser and tGUID cookies are present, it links to the admin main page, with the tGUID value as
 * the id, and to the quit page. Otherwise it links to the admin login page and to register.aspx.
 * The admin folder name comes from the site XML config.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Lorvobex.Blog
{
    public class common_showlogin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string gAdminPath = LorvobexFunction.XMLRead(@"/xml/webconfig.config", "configuration.AdminPath");
            string sOut = "";
            //如果是登录的直接进后台
            if (System.Web.HttpContext.Current.Request.Cookies["tUser"] != null && Request.Cookies["tGUID"] != null)
            {
                sOut = "<a href=\"/" + gAdminPath + "/main.aspx?id=" + Request.Cookies["tGUID"].Value.ToString() + "\"  target=\"_blank\">后台管理</a><a href=\"/" + gAdminPath + "/sysQuit.aspx\" >退出</a>";
            }
            else
            {
                sOut = "<a href=\"/" + gAdminPath + "/Default.aspx\" target=\"_blank\">登录</a><a href=\"/register.aspx\"  target=\"_blank\">注册</a>";
            }
            // The HTML is wrapped in a single-quoted JavaScript string, which is why the markup
            // uses only double quotes.
            Response.Write("document.write('" + sOut + "');");
        }
    }
}
