/*
 * Lists the template files of the theme folder given by tPath and shows the theme name from that
 * folder's theme.xml in the title.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Lorvobex.Group
{
    public partial class admin_System_TemplateShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();     
		LorvobexVersion.Copyright();
		string ModelPath="";
		if (Request["tPath"]!=null)
		{
			ModelPath=Request["tPath"].ToString();
		}
		XmlDocument xmlDoc=new XmlDocument();
		// With no resolver, DTDs and external entities referenced by theme.xml are not fetched.
		xmlDoc.XmlResolver=null;
		xmlDoc.Load(HttpContext.Current.Server.MapPath(ModelPath+"theme.xml"));
		XmlNodeList xnl=xmlDoc.SelectNodes("/qtheme");
		// Only the first /qtheme node is used; its name child supplies the title text.
		XmlNode xn=xnl[0];
		show_title.InnerHtml="模板列表&nbsp;&nbsp;<font color=\"#FF0000\">["+xn["name"].InnerText.ToString()+"]</font>";
		show_content.InnerHtml = LorvobexSystem.TemplateList(ModelPath+"template/");        
		}     
    }
}
