/*
 * Streams a site file to the browser as a download and supports HTTP Range requests for resumed
 * transfers. The filePath value is mapped to disk, and the request is refused with "security
 * error" unless every check passes. The extension must be in the allowed list and the path must
 * lie under the site root. The tUser cookie's session ID must match the current session and have a
 * row in Lorvobex_UOnlines. The chosen byte span is then written in 10,000-byte chunks, flushing
 * after each, until it is all sent or the client goes away.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Web.UI.WebControls;

namespace Lorvobex.Group
{
    /// <summary>
    /// 文件下载
    /// </summary>
    public partial class common_LoadFile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Extensions are compared exactly, so letter case counts: ".ZIP" is not in this list.
            string[] ArrExt = { ".rar", ".doc", ".docx", ".zip", ".gif", ".png", ".jpg", ".bak", ".gzt", ".bzt" };

            //客户端要下载的路径
            string filePath = Server.MapPath(Request["filePath"].ToString());
            //取得下载的文件的扩展名
            string strFileExt = filePath.Substring(filePath.LastIndexOf("."), filePath.Length - filePath.LastIndexOf("."));


            //只限管理员下载站内文件
            if (Array.IndexOf(ArrExt, strFileExt) < 0 || !LorvobexFunction.IsInFolder(Request["filePath"].ToString(), "/")
                || Request.Cookies["tUser"] == null || string.Compare(Session.SessionID, Request.Cookies["tUser"]["tSessionID"]) != 0
                || (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_UOnlines] where [OSessionID]=@OSessionID", new SqlParameter[] { new SqlParameter("@OSessionID", Session.SessionID) }) == 0)
            {
                // Response.End stops the request here, so none of the code below runs for a
                // refused download.
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }           
            

            // A very large script timeout keeps long downloads from being cut off by the request
            // time limit.
            Server.ScriptTimeout = 30000000;
            Stream iStream = null;
            byte[] buffer = new Byte[10000];
            //获取文件信息
            FileInfo file = new FileInfo(filePath);

            try
            {
                //清除输出内容和头信息
                Response.ClearContent();
                Response.ClearHeaders();

                long dataLengthToRead;
                long startBytes = 0;
                // With no Range header the whole file is sent, from byte 0 to Length - 1.
                long lastChunk = file.Length - 1;

                // Parse the requested byte range
                if (Request.Headers["Range"] != null)
                {
                    // Range forms are handled as follows: "500-" runs from 500 to the end, and
                    // "500-999" runs from 500 to 999, capped at the last byte. "-200" gives the
                    // final 200 bytes, for example 800-999 of a 1000-byte file.
                    Response.StatusCode = 206;
                    string range = Request.Headers["Range"].Replace("bytes=", "");
                    if (!range.StartsWith("-"))
                    {
                        startBytes = Int64.Parse(range.Substring(0, range.IndexOf('-')));
                    }
                    else
                    {
                        // Math.Max keeps the start at 0 when the requested suffix is longer than
                        // the file.
                        startBytes = Math.Max(0, file.Length - Int64.Parse(range.Substring(1)));
                    }
                    if (!range.EndsWith("-") && !range.StartsWith("-"))
                    {
                        lastChunk = Math.Min(Int64.Parse(range.Substring(range.IndexOf('-') + 1)), file.Length - 1);
                    }
                }

                // Both headers use the inclusive span, so a span of 800-999 gives a Content-Length
                // of 200.
                Response.AppendHeader("Content-Range", "bytes " + startBytes.ToString() + "-" + lastChunk.ToString() + "/" + file.Length.ToString());
                Response.AppendHeader("Content-Length", (lastChunk - startBytes + 1).ToString());

                // The file dependency lets ASP.NET derive the ETag and Last-Modified headers from
                // the file itself.
                Response.AddFileDependency(filePath);
                Response.Cache.SetCacheability(HttpCacheability.Public);
                Response.Cache.SetETagFromFileDependencies();
                Response.Cache.SetLastModifiedFromFileDependencies();

                // Set the content-disposition header to the name of the file being returned
                Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(Request.ContentEncoding.GetBytes(file.Name)));

                //每次读取10000个字节的方式输出数据流，这样可以减少服务器资源耗用     
                iStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Setting Position makes the first read begin at the requested start offset.
                iStream.Position = startBytes;
                dataLengthToRead = lastChunk - startBytes + 1;


                while (dataLengthToRead > 0)
                {
                    // Check to see if the client is still connected
                    if (Response.IsClientConnected == true)
                    {
                        // Read the data in buffer 
                        int lengthRead;
                        if (dataLengthToRead > 10000)
                        {
                            lengthRead = 10000;
                        }
                        else
                        {
                            lengthRead = (int)dataLengthToRead;
                        }

                        // Read may return fewer bytes than requested, so only lengthRead bytes are
                        // written and taken off the remaining count.
                        lengthRead = iStream.Read(buffer, 0, lengthRead);

                        // Write the data to the current output stream.
                        Response.OutputStream.Write(buffer, 0, lengthRead);

                        // Flush the data to the HTML output.
                        Response.Flush();
                        buffer = new Byte[10000];
                        dataLengthToRead = dataLengthToRead - lengthRead;
                    }
                    else
                    {
                        // A disconnected client ends the loop at once, and the rest of the file is
                        // not read.
                        dataLengthToRead = -1;
                    }
                } 


            }
            catch (Exception ex)
            {
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                if (iStream != null)
                {
                    //关闭文件
                    iStream.Close();
                }
            }
        }
}
}
