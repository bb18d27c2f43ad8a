/*
 * Edits a template file whose path arrives as tPath. Any request carrying tPath is rejected if
 * TemplatePathCheck fails. The first GET shows the file's content, with a CodeMirror editor for
 * CSS. Saving to the same path overwrites the file. A changed path acts as a rename: it must pass
 * several name checks, is written anew, and then the old file is deleted.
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
	public class admin_Info_TemplateModify : System.Web.UI.Page
	{
		protected HtmlHead Head1;
		protected TextBox TemplatePath;
		protected RequiredFieldValidator RequiredFieldValidator1;
		protected Label Label1;
		protected TextBox TemplateContent;
		protected Button Button1;
		protected HtmlGenericControl scode;
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			LorvobexSystem.security_ifrm();
			LorvobexVersion.Copyright();

			// Runs before both the first load and the postback, so each path read from tPath below
			// has passed the check.
			if(Request["tPath"] != null && !LorvobexInfo.TemplatePathCheck(Request["tPath"].ToString()))
			{
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板名称错误！\\n');window.location.href='TemplateShow.aspx';</script>");
				Response.End();
			}

			if(!IsPostBack)
			{
				string xtPath = "";
				if(Request["tPath"] != null)
				{
					xtPath = Request["tPath"].ToString();
					TemplatePath.Text = xtPath;

					TemplateContent.Text = LorvobexInfo.TemplateRead(xtPath);

					// A match anywhere after the first character counts, not only at the end of
					// the path.
					if(xtPath.LastIndexOf(".css") > 0)
					{
						scode.InnerHtml = "<script type=\"text/javascript\" src=\"../tcode/css.js\"></script>\r\n<script>CodeMirror.fromTextArea(document.getElementById(\"TemplateContent\"), {lineNumbers: true,theme:\"default\"});</script>\r\n";
					}
				}
			}
		}




		/* button */
		protected void Button1_Click(object sender, EventArgs e)
		{
			string xtPath = "";
			if(Request["tPath"] != null)
			{
				xtPath = Request["tPath"].ToString();
			}

			string xtPath2 = TemplatePath.Text.ToString();
			string xContent = TemplateContent.Text.ToString();

			// The paths are compared case-sensitively; only an exact match takes the overwrite
			// branch.
			if(string.Compare(xtPath2,xtPath) == 0)
			{
				LorvobexInfo.TemplateAdd(xContent,xtPath2);
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
			}
			else
			{
				string xtPath3 = "";
				// Each test is evaluated, since | does not short-circuit. The new path needs a
				// dot, a "/Template/" segment, no ".asp" anywhere and a passing TemplatePathCheck.
				if((xtPath2.LastIndexOf('.') <0) | (xtPath2.IndexOf("/Template/") <0) | (xtPath2.IndexOf(".asp")>-1) | !LorvobexInfo.TemplatePathCheck(xtPath2))
				{
					Label1.Text = "模板名称错误";
					return;
				}
				else if(System.IO.File.Exists(Server.MapPath(xtPath2)))
				{
					Label1.Text = "模板名称已经存在";
					return;
				}
				else
				{
					// Takes the text after the last dot; for example "/Template/a.html" gives
					// "html" and "/Template/a.htm" gives "htm", which is refused below. The
					// comparison is case-sensitive, so "HTML" is refused too.
					xtPath3=xtPath2.Substring(xtPath2.LastIndexOf('.')+1, xtPath2.Length-xtPath2.LastIndexOf('.')-1);
					//render类型，支持.html|.css
					if((string.Compare(xtPath3,"html") == 0) | (string.Compare(xtPath3,"css") == 0))
					{
						LorvobexInfo.TemplateAdd(xContent,xtPath2);
						// The old file is deleted only after the new one is written.
						LorvobexFunction.FileDelete(xtPath);
						Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
					}
					else
					{
						Label1.Text = "模板名称错误";
						return;
					}
				}
			}
		}

	}

}
