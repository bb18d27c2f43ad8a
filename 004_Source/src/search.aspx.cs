/*
 * Renders the search results page. The wd keyword has HTML removed and is then passed through
 * InputText, pn picks the page (1 when absent), and LorvobexHtml.Search builds the whole page that
 * is written out.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Lorvobex.Blog
{
    public class search : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string iKey = "";
            if (Request["wd"] != null)
            {
                iKey=LorvobexFunction.InputText(LorvobexFunction.HTMLRemove(Request["wd"].ToString()));
            }
            int iPage = 1;
            if (Request["pn"]!=null)
            {
                // A non-numeric pn makes Convert.ToInt32 throw a FormatException, because there is
                // no fallback to page 1.
                iPage = Convert.ToInt32(Request["pn"].ToString());
            }
            Response.Write(LorvobexHtml.Search(iKey, iPage));
        }
    }
}
