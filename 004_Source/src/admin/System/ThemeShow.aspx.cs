/*
 * Manages themes: it lists them and acts on query values. qThemePath makes that folder the current
 * theme in /xml/webconfig.config and through LorvobexHtml.UpThemePath, then offers to rebuild the
 * blog. delThemePath deletes a folder only if LorvobexSystem.ThemeFolder accepts it. export
 * packages the current theme and redirects to a download. Button1_Click saves an uploaded .bzt
 * package under a GUID name in /temp/ and passes it to LorvobexSystem.ThemeRelease.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Blog
{
    public class admin_System_ThemeShow : System.Web.UI.Page
    {
        protected FileUpload FileUpload1;
        protected Button Button1;
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            // The list is built before any action below, so each action ends in a redirect or a
            // script navigation that reloads the page.
            fshow.InnerHtml = LorvobexSystem.ThemeList();


            if (Request["qThemePath"] != null)
            {
                // The new path is stored whatever the user answers. The confirm only decides
                // whether generate.aspx runs with create=all and returns here.
                LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ThemePath", Request["qThemePath"].ToString());
                LorvobexHtml.UpThemePath(Request["qThemePath"].ToString());

                Response.Write("<script language='javascript'>" +
                                        "if(confirm('\\n恭喜您，新主题更改成功。\\n\\n博客重构后新主题才会生效，是否立即重构？\\n'))" +
                                        "{window.location.href='../Post/generate.aspx?create=all&furl=../System/ThemeShow.aspx';}" +
                                        "else{window.location.href='ThemeShow.aspx';}</script>");
            }

            if (Request["delThemePath"] != null)
            {
                // A path ThemeFolder rejects gets an alert, and Response.End stops the page before
                // FolderDelete.
                if (!LorvobexSystem.ThemeFolder(Request["delThemePath"].ToString()))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，这不是主题目录！\\n');window.location.href='ThemeShow.aspx';</script>");
                    Response.End();
                }
                LorvobexFunction.FolderDelete(Request["delThemePath"].ToString());

                Response.Redirect("ThemeShow.aspx");
            }

            if (Request["export"] != null)
            {
                string ThemePath = LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ThemePath");

                // The string returned by ThemeCreate is used as the filePath query value of
                // /common/LoadFile.aspx.
                Response.Redirect("/common/LoadFile.aspx?filePath=" + LorvobexSystem.ThemeCreate(ThemePath));
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string fPath = "/temp/";
            // A new GUID per upload gives each package its own name, such as /temp/{guid}.bzt.
            Guid g = Guid.NewGuid();
            string fName = fPath + g.ToString() + ".bzt";

            LorvobexFunction.FolderCreat("/temp/");
            if (FileUpload1.HasFile)
            {
                // Save errors are swallowed, so ThemeRelease still runs on fName and its result
                // picks the message shown.
                try
                {
                    FileUpload1.SaveAs(Server.MapPath(fName));
                    FileUpload1.Dispose();
                }
                catch
                {
                }
            }
            else
            {
                // With no file chosen, Response.End stops the page before ThemeRelease is reached.
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n请选择你要上传的bzt文件！\\n');window.location.href='ThemeShow.aspx';</script>");
                Response.End();
            }
            
            if (LorvobexSystem.ThemeRelease(fName))
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"主题上传\"操作成功！\\n');window.location.href='ThemeShow.aspx';</script>");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，\"主题上传\"可能失败！\\n');window.location.href='ThemeShow.aspx';</script>");
            }
        }
    }
}
