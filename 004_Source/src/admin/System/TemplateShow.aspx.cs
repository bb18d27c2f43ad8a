/*
 * Shows the template list for the theme folder given by the tPath request value, with the theme's
 * name from that folder's theme.xml in the title.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Lorvobex.Blog
{
    public class admin_System_TemplateShow : System.Web.UI.Page
    {
        protected HtmlTableCell ftitle;
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();            

            string tPath = "";
            if(Request["tPath"] != null)
            {
                tPath = Request["tPath"].ToString();
            }
            
            XmlDocument xDoc = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external resources, such as a DTD,
            // referenced by theme.xml.
            xDoc.XmlResolver = null;
            // tPath is expected to end with a slash, because "theme.xml" and "template/" are
            // appended directly. For example, "/theme/a/" becomes "/theme/a/theme.xml".
            xDoc.Load(@HttpContext.Current.Server.MapPath(tPath + "theme.xml"));
            XmlNodeList xNodes = xDoc.SelectNodes("/ftheme");
            // The first ftheme root element; its name child supplies the title text.
            XmlNode xNode = xNodes[0];

            ftitle.InnerHtml = "模板列表&nbsp;&nbsp;<font color=\"#FF0000\">[" + xNode["name"].InnerText.ToString() + "]</font>";

            fshow.InnerHtml = LorvobexSystem.TemplateList(tPath + "template/");
        }
    }
}
