/*
 * Shared helpers the install pages call: file and folder permission checks, SQL script execution,
 * client IP lookup, password hashing, input rewriting and a streamed progress bar. SetupCheck and
 * SetupCheckStr run the same six checks in the same order, one returning a flag and the other an
 * HTML table, and each call repeats the checks on disk. ExecuteSql reads
 * Session["ConnectionString"], so it works only after step3 has stored it. The progress methods
 * write straight to the current response and flush, so they belong in the order beginProgress, any
 * number of setProgress calls, then finishProgress.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.IO;
using System.Data.SqlClient;

namespace Lorvobex.Group.Install
{
    /// <summary>
    /// Summary description for LorvobexInstall
    /// </summary>
    public class LorvobexInstall
    {
        #region FC_Setup安装程序

        #region FileCheck()目录验证
        /// <summary>
        /// A path containing qingwuxu_file.aspx is deleted and counts as passing; any other file
        /// must exist and open for both reading and appending.
        /// </summary>
        private static bool FileCheck(string filename)
        {
            filename = HttpContext.Current.Server.MapPath(filename);
            bool checkfile = true;
            try
            {
                if (filename.IndexOf("qingwuxu_file.aspx") == -1 && !File.Exists(filename))
                {
                    return false;
                }
                else if (filename.IndexOf("qingwuxu_file.aspx") != -1)
                {
                    File.Delete(filename); return true;
                }
                // Reading the whole file proves read access; the content is discarded.
                StreamReader sr = new StreamReader(filename); string content = sr.ReadToEnd(); sr.Close();
                //以追加方式打开只验证写入权限，不改写文件（改写 Web.config 会使站点重启）
                StreamWriter swf = new StreamWriter(filename, true); swf.Close();
            }
            catch
            {
                // Any I/O or permission error becomes false instead of propagating.
                checkfile = false;
            }
            return checkfile;
        }
        #endregion

        #region FolderCheck()文件验证
        /// <summary>
        /// Proves write and delete rights by creating qingwuxu_file.txt in the folder and deleting
        /// it; true only when both steps succeed.
        /// </summary>
        private static bool FolderCheck(string foldername)
        {
            string path = HttpContext.Current.Server.MapPath(foldername);
            try
            {
                // FileMode.Create overwrites a leftover file of that name from an earlier check.
                using (FileStream f = new FileStream(path + "/qingwuxu_file.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    f.Close();
                }
                if (File.Exists(path + "/qingwuxu_file.txt"))
                {
                    File.Delete(path + "/qingwuxu_file.txt");
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region SetupCheck()
        /// <summary>
        /// 安装权限检查
        /// </summary>
        /// <returns></returns>
        public static bool SetupCheck()
        {
            // result starts false and becomes true when any check fails, so true means at least
            // one problem; every check runs even after a failure.
            bool result = false;
            try
            {
                //目录验证步骤
                if (!FileCheck("/Web.config"))
                {
                    result = true;
                }
                if (!FolderCheck("/"))
                {
                    result = true;
                }
                if (!FolderCheck("/bin/"))
                {
                    result = true;
                }
                if (!FolderCheck("/xml/"))
                {
                    result = true;
                }
                if (!FolderCheck("/Install/"))
                {
                    result = true;
                }
                if (!FolderCheck("/theme/"))
                {
                    result = true;
                }
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("[FI_A03]:<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return result;
        }
        #endregion

        #region SetupCheckStr()
        /// <summary>
        /// Builds one table row per check, error.gif with a failure message or ok.gif with a pass
        /// message; the image paths resolve relative to the requesting page.
        /// </summary>
        public static string SetupCheckStr()
        {
            string result = "";
            try
            {
                result += "<table cellSpacing='0' cellPadding='0' width='100%' align='center' border='0'  style='font-size:12px'>";
                if (!FileCheck("/Web.config"))
                {
                    result += "<tr style=\"height:25px\"><td width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Web.config 不可写或没有放置正确!</strong></td></tr>";
                }
                else
                {
                    result += "<tr style=\"height:25px\"><td width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Web.config 验证通过!</strong></td></tr>";
                }
                if (!FolderCheck("/"))
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;安装 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 安装 目录权限验证通过!</strong></td></tr>";
                }
                if (!FolderCheck("/bin/"))
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;bin 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 bin 目录权限验证通过!</strong></td></tr>";
                }
                if (!FolderCheck("/xml/"))
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;xml 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 xml 目录权限验证通过!</strong></td></tr>";
                }
                if (!FolderCheck("/Install/"))
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Install 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Install 目录权限验证通过!</strong></td></tr>";
                }
                if (!FolderCheck("/theme/"))
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Template 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    result += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Template 目录权限验证通过!</strong></td></tr>";
                }
                result += "</table>";
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("[FI_A04]:<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return result;
        }
        #endregion
        
        #region Instal_ExecuteSql() 执行SQL脚本
        /// <summary>
        /// 执行SQL脚本
        /// </summary>
        /// <param name="mFilePath">SQL脚本文件名 如 setup1.sql</param>
        public static void ExecuteSql(string mFilePath)
        {
            try
            {
                string strSql = ""; //SQL语句
                // The whole script is read as UTF-8 and sent as one command, so it must work as a
                // single batch; a GO line is a client-tool separator that SqlCommand does not
                // understand.
                using (StreamReader sr = new StreamReader(HttpContext.Current.Server.MapPath("/Install/sqlscript/" + mFilePath), System.Text.Encoding.UTF8))
                {
                    strSql = sr.ReadToEnd();
                    sr.Close();
                    sr.Dispose();
                }
                // A missing session value throws here and lands in the catch below.
                using (SqlConnection sqlCon = new SqlConnection(HttpContext.Current.Session["ConnectionString"].ToString()))
                {
                    sqlCon.Open();
                    using (SqlCommand sqlCom = new SqlCommand(strSql, sqlCon))
                    {
                        sqlCom.ExecuteNonQuery();
                        sqlCon.Close(); sqlCon.Dispose();
                    }
                }
            }
            catch (Exception myerr)
            {
                // Ending the response means that in step4 the later scripts and finishProgress
                // never run, and the bar stops where it was.
                HttpContext.Current.Response.Write("[FI_A05]:<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region GetClientIp()
        /// <summary>
        /// 获得ip
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP()
        {
            string tempAddr = "";
            try
            {
                // Tries X-Forwarded-For, then REMOTE_ADDR, then UserHostAddress; the header can
                // hold a comma-separated list and is returned unchanged.
                tempAddr = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (tempAddr == null || tempAddr == string.Empty)
                {
                    tempAddr = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                if (tempAddr == null || tempAddr == string.Empty)
                {
                    tempAddr = System.Web.HttpContext.Current.Request.UserHostAddress;
                }
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("FI_D01:<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return tempAddr;
        }
        #endregion

        #region MD5()
        /// <summary>
        /// 二次MD5函数，计算出来48位字符串
        /// </summary>
        /// <param name="md5content">需md5的内容</param>
        /// <returns></returns>
        public static string MD5(string md5content)
        {
            string strMD5content = "";
            try
            {
                // HashPasswordForStoringInConfigFile returns 32 uppercase hex characters, and the
                // second pass hashes that text.
                strMD5content = FormsAuthentication.HashPasswordForStoringInConfigFile(md5content, "md5");
                strMD5content = FormsAuthentication.HashPasswordForStoringInConfigFile(strMD5content, "md5");
                // Sixteen fixed characters go in at positions that count earlier inserts, giving
                // 48 characters; a digest starting ABCD becomes AFBCD, then AFBACD.
                strMD5content = strMD5content.Insert(1, "F");
                strMD5content = strMD5content.Insert(3, "A");
                strMD5content = strMD5content.Insert(5, "N");
                strMD5content = strMD5content.Insert(7, "M");
                strMD5content = strMD5content.Insert(11, "V");
                strMD5content = strMD5content.Insert(13, "T");
                strMD5content = strMD5content.Insert(15, "Y");
                strMD5content = strMD5content.Insert(17, "J");
                strMD5content = strMD5content.Insert(1, "1");
                strMD5content = strMD5content.Insert(7, "5");
                strMD5content = strMD5content.Insert(15, "Y");
                strMD5content = strMD5content.Insert(21, "J");
                strMD5content = strMD5content.Insert(23, "5");
                strMD5content = strMD5content.Insert(25, "2");
                strMD5content = strMD5content.Insert(27, "T");
                strMD5content = strMD5content.Insert(29, "1");
                strMD5content = strMD5content.ToUpper();
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("FI_D02<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return strMD5content;
        }
        #endregion

        #region InputText
        /// <summary>
        /// 写入数据函数
        /// </summary>
        /// <param name="inputString">数据字符串</param>
        /// <returns></returns>
        public static string InputText(string inputString)
        {
            try
            {
                // These three phrases are removed before the word wrapping below, so they never
                // appear wrapped.
                inputString = inputString.Replace("net user", "");
                inputString = inputString.Replace("delete from", "");
                inputString = inputString.Replace("drop table", "");

                // Matching is case-sensitive, so "OR" stays untouched while "or" inside any word
                // is wrapped, as in "Gordon" becoming "G┱or┱don"; null input throws and ends the
                // response.
                inputString = inputString.Replace("&", "┓");
                inputString = inputString.Replace("'", "┏");
                inputString = inputString.Replace("or", "┱or┱");
                inputString = inputString.Replace("and", "┱and┱");
                inputString = inputString.Replace("not", "┱not┱");
                inputString = inputString.Replace("select", "┱select┱");
                inputString = inputString.Replace("insert", "┱insert┱");
                inputString = inputString.Replace("char", "┱char┱");
                inputString = inputString.Replace("mid", "┱mid┱");
                inputString = inputString.Replace("delete", "┱delete┱");
                inputString = inputString.Replace("drop", "┱drop┱");
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("写入数据函数：<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return inputString;
        }
        #endregion

        #endregion

        #region FP_ProgressBar
        #region ProgressRead
        /// <summary>
        /// 进度条
        /// </summary>
        /// <returns></returns>
        static string ProgressRead()
        {
            // Returns the HTML of /Install/ProgressBar.htm, or an empty string when it cannot be
            // read, since the empty catch swallows the error.
            string result = "";
            try
            {
                StreamReader myFile = null;
                //读取网站Html内容
                myFile = new StreamReader(HttpContext.Current.Server.MapPath("/Install/ProgressBar.htm"), System.Text.Encoding.GetEncoding("utf-8"));
                //读取完毕

                result = myFile.ReadToEnd();
                myFile.Close();
            }
            catch
            {
            }
            return result;
        }
        #endregion
        #region beginProgress 进度条-开始
        /// <summary>
        /// 进度条-开始
        /// </summary>
        public static void beginProgress()
        {
            string progressStr = ProgressRead();
            HttpContext.Current.Response.Write(progressStr);
            // Flushing sends the page now, so the browser shows it while the long install keeps
            // running.
            HttpContext.Current.Response.Flush();
        }
        #endregion
        #region setProgress 进度条-进度
        /// <summary>
        /// 进度条-进度 
        /// </summary>
        /// <param name="percent">进度条（0-100整数）和进度（xx.x% 或xx.xx% （x.x / x整数））</param>
        /// <param name="tipsStr"></param>
        public static void setProgress(string percent, string tipsStr)
        {
            // percent is meant as 0–100 text; both values go into a call to SetPorgressBar, and
            // each call is flushed so the bar moves during the request.
            string Jsstr = "<script>SetPorgressBar('" + percent.ToString() + "','" + tipsStr + "'); </script>";
            HttpContext.Current.Response.Write(Jsstr);
            HttpContext.Current.Response.Flush();
        }
        #endregion
        #region finishProgress 进度条-完成
        /// <summary>
        /// 进度条-完成
        /// </summary>
        /// <param name="returnURL">返回URL</param>
        public static void finishProgress(string returnURL)
        {
            // Writes a SetCompleted call carrying the target URL; the page's script, not the
            // server, performs the move.
            string Jsstr = "<script>SetCompleted('" + returnURL + "');</script>";
            HttpContext.Current.Response.Write(Jsstr);
            HttpContext.Current.Response.Flush();
        }
        #endregion

        #endregion
    }
}
