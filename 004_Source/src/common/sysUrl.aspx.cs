/*
 * Answers "succeed" or "security error" for a URL check. The request needs an id parameter and a
 * tUser cookie, and sUrl must contain "main.aspx?id=" followed by the tGUID cookie value. Each
 * failed check calls Response.End, so only a request that passes every check reaches the "succeed"
 * line.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Blog
{
    public class common_sysUrl : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //判断安全性
            if (System.Web.HttpContext.Current.Request["id"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            if (System.Web.HttpContext.Current.Request.Cookies["tUser"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            try
            {
                // A missing sUrl makes ToString throw on null, and the catch below turns that into
                // "security error".
                string sUrl = Request["sUrl"].ToString();
                if (System.Web.HttpContext.Current.Request.Cookies["tGUID"]!=null)
                {
                    string siUrl = "main.aspx?id=" + Request.Cookies["tGUID"].Value.ToString();
                    // A result below 1 covers both not found (-1) and found at the very start (0).
                    // For example, "/admin/main.aspx?id=abc" passes for a tGUID of "abc", but
                    // "main.aspx?id=abc" on its own does not.
                    if (sUrl.LastIndexOf(siUrl) < 1)
                    {
                        System.Web.HttpContext.Current.Response.Write("security error");
                        System.Web.HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    System.Web.HttpContext.Current.Response.Write("security error");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
            catch
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            System.Web.HttpContext.Current.Response.Write("succeed");
            System.Web.HttpContext.Current.Response.End();
        
        }
    }
}
