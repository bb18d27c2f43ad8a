/*
 * Streams a progress display to the browser during one request. beginProgress sends an HTML
 * template, then setProgress and finishProgress send script calls that update it. Each write is
 * flushed at once so the client sees it before the request ends.
 */
using System;
using System.Text;
using System.Web;

namespace Lorvobex
{
    public class LorvobexProgressBar
    {
        /// <summary>执行开始，输出标题，进度条设置为0，状态栏设置为"开始"</summary>
        public static void beginProgress()
        {
            HttpContext.Current.Response.Write(ProgressRead());
            HttpContext.Current.Response.Flush();
        }

        /// <summary>输出进度</summary>
        /// <param name="percent">百分比</param>
        /// <param name="tipsStr">状态信息文本</param>
        public static void setProgress(String percent, String tipsStr)
        {
            // Relies on a SetPorgressBar function already being on the page, so beginProgress must
            // run first; both values are placed inside single-quoted script text.
            String Jsstr = "<script>SetPorgressBar('" + percent + "','" + tipsStr + "'); </script>";
            HttpContext.Current.Response.Write(Jsstr);
            HttpContext.Current.Response.Flush();
        }

        /// <summary>输出处理完成信息</summary>
        /// <param name="returnURL">处理完成后的下一个页面</param>
        public static void finishProgress(String returnURL)
        {
            String Jsstr = "<script>SetCompleted('" + returnURL + "');</script>";
            HttpContext.Current.Response.Write(Jsstr);
            HttpContext.Current.Response.Flush();
        }

        //读HTML
        private static string ProgressRead()
        {
            // An unreadable template yields an empty string, so beginProgress then writes nothing.
            string mStr = "";
            try
            {
                System.IO.StreamReader sr = null;
                sr = new System.IO.StreamReader(HttpContext.Current.Server.MapPath("/common/ProgressBar.htm"), System.Text.Encoding.GetEncoding("utf-8"));
                mStr = sr.ReadToEnd();
                sr.Close();
            }
            catch
            {
            }
            return mStr;
        }
    }
}
