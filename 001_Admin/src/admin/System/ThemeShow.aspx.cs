/*
 * Lists installed themes and carries out theme actions named in the query string. Every load
 * rebuilds the list through LorvobexSystem.ThemeList. qThemePath sets the active theme in both
 * webconfig.config and LorvobexHtml, and delThemePath removes a theme folder. export packs the
 * current theme with ThemeCreate and sends the browser to LoadFile.aspx to download it. The button
 * saves an uploaded .gzt package under /temp and hands it to ThemeRelease to install.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    public partial class admin_System_ThemeShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();


            show_content.InnerHtml = LorvobexSystem.ThemeList();

            // Each action ends in Response.Redirect, which stops the rest of the load, so when
            // several parameters are present only the first one checked takes effect.
            if (Request["qThemePath"] != null)
            {
               

                LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ThemePath", Request["qThemePath"].ToString());
                LorvobexHtml.UpThemePath(Request["qThemePath"].ToString());
                Response.Redirect("ThemeShow.aspx");
            }


            if (Request["delThemePath"] != null)
            {
                LorvobexFunction.FolderDelete(Request["delThemePath"].ToString());
                Response.Redirect("ThemeShow.aspx");
            }


            if (Request["export"] != null)
            {
                string xThemePath = LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ThemePath");
                Response.Redirect("/common/LoadFile.aspx?filePath=" + LorvobexSystem.ThemeCreate(xThemePath));
            }


        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            //更名上传的文件
            string savepath = "/temp/gzt_up_";
            Guid guid = Guid.NewGuid();
            // A GUID with its dashes removed gives each upload its own name, such as /temp/gzt_up_
            // followed by 32 hex digits and .gzt, so uploads made at the same time get different
            // files.
            string fileName = savepath + guid.ToString().Replace("-", "") + ".gzt";


            if (FileUpload1.HasFile)
            {
                try
                {
                    FileUpload1.SaveAs(Server.MapPath(fileName));
                    FileUpload1.Dispose();
                }
                catch
                { 
                }
            }
            else
            {
                Response.Write("<script language='javascript'>alert('" + @"\n" + @"提示：" + @"\n" + @"\n" + "请选择你要上传的gzt文件！" + @"\n" + "');window.location.href='ThemeShow.aspx';</script>");
                Response.End();
            }


            // The bool from ThemeRelease picks which alert is shown; both alerts return to
            // ThemeShow.aspx.
            if (LorvobexSystem.ThemeRelease(fileName))
            {
                Response.Write("<script language='javascript'>alert('" + @"\n" + @"提示：" + @"\n" + @"\n" + "恭喜您，\"主题上传\"操作成功！" + @"\n" + "');window.location.href='ThemeShow.aspx';</script>");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('" + @"\n" + @"提示：" + @"\n" + @"\n" + "很抱歉，\"主题上传\"可能失败！" + @"\n" + "');window.location.href='ThemeShow.aspx';</script>");
            }


        }



    }
}
