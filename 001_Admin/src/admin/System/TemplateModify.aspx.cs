/*
 * Edits one theme template file. The tPath query value names the file and the configured ThemePath
 * names the theme. PathCheck stops the request unless the file lies in that theme's template/
 * folder and ends in .html or .css. Only then is the file read into the editor or overwritten with
 * the posted text.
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
    public partial class admin_System_TemplateModify : System.Web.UI.Page
    {  
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();     
		LorvobexVersion.Copyright();
        if (!IsPostBack)
        {
			string tPath=LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.ThemePath");
			string FilePath="";
			if (Request["tPath"]!=null)
			{
				FilePath=Request["tPath"].ToString();
			}            
			PathCheck(tPath,FilePath);
			show_title.InnerHtml="模板编辑&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateShow.aspx?tPath="+tPath+"');\" >返回管理</a>";
			show_Path.InnerHtml=HttpUtility.HtmlEncode(FilePath);
			TemplateContent.Text=LorvobexSystem.TemplateRead(FilePath);
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
	string tPath=LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.ThemePath");
	string FilePath="";
	if (Request["tPath"]!=null)
	{
		FilePath=Request["tPath"].ToString();
	}    
	// Repeated on postback because the file path comes again from the query string and could
	// differ from the one checked when the page first loaded.
	PathCheck(tPath,FilePath);
	string ContentText=TemplateContent.Text.ToString();    
	LorvobexSystem.FileCreate(ContentText,FilePath);
    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板编辑成功！\\n');window.location.href='TemplateShow.aspx?tPath="+tPath+"';</script>");		    
    }
    //只能编辑当前主题template目录下的模板（.html、.css）
    private void PathCheck(string tPath,string FilePath)
    {
	// EndsWith is case-sensitive here, so a .HTML or .CSS name is refused; Response.End stops the
	// request before any read or write.
	if(!LorvobexFunction.IsInFolder(FilePath,tPath+"template/")||!(FilePath.EndsWith(".html")||FilePath.EndsWith(".css")))
	{
		Response.Write("T05"+"<br/>"+"模板路径错误");
		Response.End();
	}
    }
    }
}
