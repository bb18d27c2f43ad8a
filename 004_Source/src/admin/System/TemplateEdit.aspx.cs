/*
 * Edits one template file of the current theme; the theme folder is read from
 * configuration.ThemePath in /xml/webconfig.config. Both the first load and the save take the file
 * path from the tPath request value. Each runs TemplateCheck before touching the file, which ends
 * the response for a rejected path. The first load puts the file text into TemplateContent. The
 * save writes the box back with LorvobexSystem.FileCreate and returns to TemplateShow.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

namespace Lorvobex.Blog
{
    public class admin_System_TemplateEdit : System.Web.UI.Page
    {
        protected HtmlTableCell ftitle;
        protected HtmlTableCell fPath;
        protected TextBox TemplateContent;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            if (!IsPostBack)
            {
                string ThemePath = LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ThemePath");
                string tPath = "";
                if(Request["tPath"] != null)
                {
                    tPath = Request["tPath"].ToString();
                }
                // Response.End inside TemplateCheck stops the page before TemplateRead for a
                // rejected path.
                TemplateCheck(ThemePath, tPath);

                ftitle.InnerHtml = "模板编辑&nbsp;&nbsp;<a  href=\"javascript:igoto();\""
                                 + " onClick=\"javascript:iurl('TemplateShow.aspx?tPath=" + ThemePath + "');\" >返回管理</a>";
                // The path is HTML-encoded for display only; the raw tPath is what gets read.
                fPath.InnerHtml = HttpUtility.HtmlEncode(tPath);
                TemplateContent.Text = LorvobexSystem.TemplateRead(tPath);
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string ThemePath = LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ThemePath");
            string tPath = "";
            if (Request["tPath"] != null)
            {
                tPath = Request["tPath"].ToString();
            }
            // The check is repeated on save because tPath is taken from the request again, not
            // carried over from the first load.
            TemplateCheck(ThemePath, tPath);

            string content = TemplateContent.Text.ToString();
            LorvobexSystem.FileCreate(content, tPath);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板编辑成功！\\n');"
                         + "window.location.href='TemplateShow.aspx?tPath=" + ThemePath + "';</script>");
        }

        //只能编辑当前主题模板目录下的html、css文件
        private void TemplateCheck(string ThemePath, string tPath)
        {
            // The extension is lower-cased, so ".HTML" and ".Css" pass while ".htm" does not.
            string ext = Path.GetExtension(tPath).ToLower();
            if (!LorvobexFunction.IsInFolder(tPath, ThemePath + "template/") || (ext != ".html" && ext != ".css"))
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板路径错误！\\n');"
                             + "window.location.href='TemplateShow.aspx?tPath=" + ThemePath + "';</script>");
                // Ending the response here means the caller's read or write never runs for a
                // rejected path.
                Response.End();
            }
        }
    }
}
