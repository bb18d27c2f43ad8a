/*
 * Lists template files and handles two query-string actions. delFile deletes a file; copyFile
 * writes its content to a new file with "_copy" before the extension. Both paths must pass
 * TemplatePathCheck before anything runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.CMS
{
	public class admin_Info_TemplateShow : System.Web.UI.Page
	{
		protected HtmlHead Head1;
		protected HtmlGenericControl show_content;
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			LorvobexSystem.security_ifrm();
			LorvobexVersion.Copyright();

			// Either bad path stops the request before listing, deleting or copying.
			if((Request["delFile"] != null && !LorvobexInfo.TemplatePathCheck(Request["delFile"].ToString())) || (Request["copyFile"] != null && !LorvobexInfo.TemplatePathCheck(Request["copyFile"].ToString())))
			{
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板名称错误！\\n');window.location.href='TemplateShow.aspx';</script>");
				Response.End();
			}

			/*show*/
			show_content.InnerHtml = LorvobexInfo.TemplateList();

			if(Request["delFile"] != null)
			{
				LorvobexFunction.FileDelete(Request["delFile"].ToString());
				Response.Redirect("TemplateShow.aspx");
			}

			if(Request["copyFile"] != null)
			{
				string xPath = "";
				if(Request["copyFile"] != null)
				{
					xPath = Request["copyFile"].ToString();
				}

				// Inserts before the last dot: "/Template/index.html" becomes
				// "/Template/index_copy.html". A path with no dot gives -1, and Insert throws.
				string xPath2 = xPath.Insert(xPath.LastIndexOf("."),"_copy");

				string xContent = LorvobexInfo.TemplateRead(xPath);
				LorvobexInfo.TemplateAdd(xContent,xPath2);
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板复制成功！\\n');window.location.href='TemplateShow.aspx';</script>");

			}

		}
	}

}
