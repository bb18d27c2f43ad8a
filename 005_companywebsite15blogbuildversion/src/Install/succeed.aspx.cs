/*
 * Removes the installer after a successful install. It deletes the installer assembly from bin,
 * the root Default.aspx that redirects into Install, and the whole Install folder. It then
 * arranges for the application domain to unload once this response is sent. Each delete helper
 * maps the virtual path and skips a missing target. On any error it writes a code and ends the
 * response, which also stops the remaining deletions and the unload registration.
 */
using System;
using System.IO;

namespace Lorvobex.Blog.Install
{
    public partial class Install_succeed : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FileDelete("/bin/Lorvobex.Blog.Install.dll");
            FileDelete("/Default.aspx");
            FolderDelete("/Install/");
            //页面发送完毕后再卸载应用程序，安装程序的页面随即失效
            ((System.Web.HttpWorkerRequest)((IServiceProvider)Context).GetService(typeof(System.Web.HttpWorkerRequest))).SetEndOfSendNotification(delegate { System.Web.HttpRuntime.UnloadAppDomain(); }, null);
         
        }
        /// <summary>
        /// 文件删除
        /// </summary>
        private static void FileDelete(string FileUrl)
        {
            try
            {
                FileUrl = System.Web.HttpContext.Current.Server.MapPath(FileUrl);
                if (System.IO.File.Exists(FileUrl))
                {
                    System.IO.File.Delete(FileUrl);
                }
            }
            catch (Exception e)
            {
                System.Web.HttpContext.Current.Response.Write("CF_A03：<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }
        }
        /// <summary> 
        /// 删除目录
        /// </summary>
        private static void FolderDelete(string dir)
        {
            try
            {
                dir = System.Web.HttpContext.Current.Server.MapPath(dir);
                if (System.IO.Directory.Exists(dir))
                {
                    // Passing true removes all files and subfolders as well; without it, a
                    // non-empty folder throws.
                    System.IO.Directory.Delete(dir, true);
                }
            }
            catch (Exception e)
            {
                System.Web.HttpContext.Current.Response.Write("CF_A05<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }
        }
    }
}
