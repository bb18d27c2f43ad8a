/*
 * Reads and writes the site settings kept in /xml/webconfig.config. On the first GET, Page_Load
 * loads each key into its control and chooses the site address from the stored value or from the
 * current request. Button1_Click writes every field back key by key and regenerates the rewrite
 * file for the chosen suffix. It then stores that suffix in LorvobexHtml.gRwSuffix and reloads the
 * page by script.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Group
{
public partial class admin_System_SysConfig : System.Web.UI.Page
{   
    protected void Page_Load(object sender, EventArgs e)
    {
		LorvobexSystem.security_ifrm();
		LorvobexVersion.Copyright();
		if (!IsPostBack)
		{        
			// The site root is taken from the request. With an address ending in
			// /admin/System/SysConfig.aspx, the Replace drops /System/SysConfig.aspx and the
			// Substring then drops the trailing /admin, leaving the scheme and host.
			string SiteDomain=System.Web.HttpContext.Current.Request.Url.AbsoluteUri.ToString().Replace("/System/SysConfig.aspx","");
			SiteDomain=SiteDomain.Substring(0,SiteDomain.LastIndexOf("/"));
			string SiteUrlText=LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.SiteUrl"));
			// The stored address is shown only when it contains the current root; an empty or
			// different value is replaced by the root derived above.
			if (string.Compare(SiteUrlText,"")==0)
			{
				SiteUrl.Text=SiteDomain;
			}
			else if(SiteUrlText.IndexOf(SiteDomain)>-1)
			{
				SiteUrl.Text=SiteUrlText;
			}
			else
			{
				SiteUrl.Text=SiteDomain;
			}            
			SiteName.Text=LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.SiteName"));
			SiteKey.Text=LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.SiteKey"));
			SiteDes.Text=LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.SiteDes"));
			ServerSmtp.Text=LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.ServerSmtp"));
			ServerUserName.Text=LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.ServerUserName"));
			// The password is written as the rendered value attribute rather than through Text.
			ServerPassword.Attributes.Add("value",LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.ServerPassword")));
			// Setting SelectedValue to a value that is not among the list items throws
			// ArgumentOutOfRangeException.
			RwSuffix.SelectedValue=LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.RwSuffix");
			// RegM is read and converted once per branch. A value other than 0, 1 or 2 leaves all
			// three radio buttons unchecked, and a non-numeric value throws.
			if(Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.RegM"))==0)
			{
				RadioButton1.Checked=true;
			}
			else if(Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.RegM"))==1)
			{
				RadioButton2.Checked=true;
			}
			else if(Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.RegM"))==2)
			{
				RadioButton3.Checked=true;
			}
		}
    }
	protected void Button1_Click(object sender, EventArgs e)
    {
		string SiteUrlText=LorvobexFunction.InputText(SiteUrl.Text.ToString());
		string SiteNameText=LorvobexFunction.InputText(SiteName.Text.ToString());
		string SiteKeyText=LorvobexFunction.InputText(SiteKey.Text.ToString());
		string SiteDesText=LorvobexFunction.InputText(SiteDes.Text.ToString());
		string ServerSmtpText=LorvobexFunction.InputText(ServerSmtp.Text.ToString());
		string ServerUserNameText=LorvobexFunction.InputText(ServerUserName.Text.ToString());
		string ServerPasswordText=LorvobexFunction.InputText(ServerPassword.Text.ToString());
		string RwSuffixText=LorvobexFunction.InputText(RwSuffix.SelectedValue.ToString());
		// Defaults to 0 when neither later button is checked; if both were checked, RadioButton3
		// wins because its test runs last.
		int RegMText=0;
		if(RadioButton2.Checked)
		{
			RegMText=1;
		}
		if(RadioButton3.Checked)
		{
			RegMText=2;
		}        
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.SiteUrl",SiteUrlText);
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.SiteName",SiteNameText);
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.SiteKey",SiteKeyText);
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.SiteDes",SiteDesText);
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.ServerSmtp",ServerSmtpText);
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.ServerUserName",ServerUserNameText);	
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.ServerPassword",ServerPasswordText);
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.RwSuffix",RwSuffixText);
		LorvobexFunction.XMLUpdate("/xml/webconfig.config","configuration.RegM",RegMText.ToString());
		// Runs after the suffix is saved to the file, and the static field is then set to the same
		// value, so both hold the new suffix.
		LorvobexHtml.RewriterFile(RwSuffixText);
		LorvobexHtml.gRwSuffix=RwSuffixText;
		Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站设置更新成功！\\n');window.location.href='SysConfig.aspx';</script>");		
	}
}
}
