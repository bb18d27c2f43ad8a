/*
 * Sends a file under the site root as an attachment and supports HTTP byte-range requests, so a
 * client can resume a download. The requested virtual path is mapped to disk and checked against
 * an extension list and a folder check. Then a single Range header is parsed into start and end
 * offsets. Range, length, cache and file-name headers are written before the file is read in
 * 10,000-byte chunks and flushed. Reading stops early if the client disconnects.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.IO;

namespace Lorvobex.Blog
{
    /// <summary>
    /// 主要功能：提供文件的断点下载
    /// </summary>
    public class common_LoadFile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //检测安全性（仅限登录后台的用户，且文件在站点目录内）
            LorvobexSystem.security_ifrm();
            // The comparison is exact and case-sensitive, so ".ZIP" does not match ".zip".
            string[] iArray = { ".rar", ".doc", ".docx", ".zip", ".gif", ".png", ".jpg", ".bak", ".bzt" };
            string filePath = Server.MapPath(Request["filePath"].ToString());
            // The extension is everything from the last dot to the end, so "a.b.zip" gives ".zip".
            // A path with no dot makes LastIndexOf return -1 and Substring throw.
            string sExt = filePath.Substring(filePath.LastIndexOf("."), filePath.Length - filePath.LastIndexOf("."));
            if (Array.IndexOf<string>(iArray, sExt) < 0 || !LorvobexFunction.IsInFolder(Request["filePath"].ToString(), "/"))
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                // Response.End stops the request here, so none of the streaming code below runs
                // for a rejected path.
                System.Web.HttpContext.Current.Response.End();
            }
            Server.ScriptTimeout = 30000000;
            System.IO.Stream iStream = null;
            Byte[] buffer = new Byte[10000];
            FileInfo oFileInfo = new FileInfo(filePath);
            try
            {
                Response.ClearContent();
                Response.ClearHeaders();
                long dataToRead = 0;
                long startPosition = 0;
                // Without a Range header, the whole file is sent, from byte 0 to Length-1.
                long endPosition = oFileInfo.Length - 1;
                if (Request.Headers["Range"] != null)
                {
                    Response.StatusCode = 206;
                    string range = Request.Headers["Range"].Replace("bytes=", "");

                    if (!range.StartsWith("-"))
                    {
                        // For "bytes=100-199" the remaining text "100-199" gives a start of 100. A
                        // list of several ranges makes long.Parse throw further down, and the
                        // catch reports it.
                        startPosition = long.Parse(range.Substring(0, range.IndexOf('-')));
                    }
                    else
                    {
                        // The suffix form "-500" means the last 500 bytes, so a 2,000-byte file
                        // starts at 1,500. Math.Max keeps a suffix longer than the file at 0.
                        startPosition = Math.Max(0, oFileInfo.Length - long.Parse(range.Substring(1)));
                    }
                    // Only the "a-b" form sets an end; "a-" and "-n" keep the last byte as the
                    // end. The end is clamped to Length-1, so "0-99999" on a 2,000-byte file ends
                    // at 1,999.
                    if (!range.EndsWith("-") && !range.StartsWith("-"))
                    {
                        endPosition = Math.Min(long.Parse(range.Substring(range.IndexOf('-') + 1)), oFileInfo.Length - 1);
                    }
                }
                // For example, "bytes 100-199/2000" goes with a Content-Length of 100. This header
                // is also sent on a full, non-range response.
                Response.AppendHeader("Content-Range", "bytes " + startPosition.ToString() + "-" + endPosition.ToString() + "/" + oFileInfo.Length.ToString());

                Response.AppendHeader("Content-Length", (endPosition - startPosition + 1).ToString());
                // Registering the file as a dependency is what lets the ETag and Last-Modified
                // calls below derive their values from the file.
                Response.AddFileDependency(filePath);

                Response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
                Response.Cache.SetETagFromFileDependencies();
                Response.Cache.SetLastModifiedFromFileDependencies();

                // The name is turned into bytes in the request's encoding and URL-encoded, so
                // non-ASCII file names can travel in the header.
                Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(Request.ContentEncoding.GetBytes(oFileInfo.Name)));
                iStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                // Seeking to the start offset is what makes resumption work, because reading
                // begins at the first requested byte.
                iStream.Position = startPosition;
                dataToRead = endPosition - startPosition + 1;
                int length;
                while (dataToRead > 0)
                {
                    if (Response.IsClientConnected)
                    {
                        if (dataToRead > 10000)
                        {
                            length = 10000;
                        }
                        else
                        {
                            // Here dataToRead is at most 10,000, so the cast to int cannot
                            // overflow.
                            length = (int)dataToRead;

                        }
                        // Read may return fewer bytes than asked, so the count actually read is
                        // what gets written and subtracted.
                        length = iStream.Read(buffer, 0, length);
                        Response.OutputStream.Write(buffer, 0, length);
                        Response.Flush();
                        buffer = new Byte[10000];
                        dataToRead -= length;
                    }
                    else
                    {
                        // -1 ends the loop once the client has gone, so no more of the file is
                        // read.
                        dataToRead = -1;
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions, including Range parse failures, are written as text into the body
                // after whatever bytes were already sent.
                Response.Write("Error : " + err.Message);
            }
            finally
            {
                if (iStream != null) iStream.Close();
            }
        }
    }
}
