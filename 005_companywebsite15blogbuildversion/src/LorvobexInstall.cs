/*
 * Static helpers shared by the installer pages: file and folder permission checks, running SQL
 * script files, reading the client address, transforming the admin password, rewriting user text
 * and streaming a progress page. SetupCheck and SetupCheckStr need no database. ExecuteSql needs
 * the connection string that step3 puts in Session. The progress methods write straight to the
 * current response and must run in order: beginProgress, any number of setProgress calls, then
 * finishProgress. Several helpers catch their own exceptions, write a short code with the message,
 * and end the response.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Text;
using System.Web;

namespace Lorvobex.Blog.Install
{
    public class LorvobexInstall
    {
        public LorvobexInstall()
        {
        }

        /// <summary>
        /// 检查文件状态，检查写入和删除权限
        /// </summary>
        /// <param name="filename">文件名称</param>
        private static bool FileCheck(string filename)
        {
            // Returns true when the mapped file exists and can be both read and opened for append.
            // A path containing systemfile.aspx is deleted instead and reports true. Any IO or
            // permission exception yields false, but a MapPath failure here happens before the
            // try.
            filename = System.Web.HttpContext.Current.Server.MapPath(filename);
            bool bresult;

            try
            {
                // A missing file must give false here, since the append below would otherwise
                // create it and report success.
                if (filename.IndexOf("systemfile.aspx") == -1 && !File.Exists(filename))
                {
                    return false;
                }

                if (filename.IndexOf("systemfile.aspx") != -1)
                {
                    // File.Delete does not throw for a missing file in an existing folder, so this
                    // branch returns true unless deletion itself is refused.
                    File.Delete(filename);
                    return true;
                }

                // Reading the whole file proves read access; only the read matters, not the text.
                StreamReader strm0 = new StreamReader(filename);
                string testdata = strm0.ReadToEnd();
                strm0.Close();

                //以追加方式打开只验证写入权限，不改写文件（改写 Web.config 会使站点重启）
                StreamWriter strm = new StreamWriter(filename, true);
                strm.Close();

                bresult = true;
            }
            catch
            {
                bresult = false;
            }

            return bresult;
        }

        /// <summary>
        /// 检查文夹件，检查写入和删除权限
        /// </summary>
        /// <param name="foldername">目录名称</param>
        private static bool FolderCheck(string foldername)
        {

            // Proves create and delete rights by making a.txt in the folder and removing it,
            // returning true only when both succeed. A missing folder or denied access throws and
            // gives false.
            string path = System.Web.HttpContext.Current.Server.MapPath(foldername);
            try
            {
                // FileMode.Create makes or truncates the file, and closing it here keeps an open
                // handle from blocking the File.Delete below.
                using (FileStream fs = new FileStream(path + "/a.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Close();
                }

                if (File.Exists(path + "/a.txt"))
                {
                    File.Delete(path + "/a.txt");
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

        /// <summary>
        /// 安装前环境检查
        /// </summary>
        public static bool SetupCheck()
        {
            // bresult starts false and any failed check sets it true, so true means at least one
            // of the seven checks failed. For example, if only /upfile/ lacks rights, the result
            // is still true. Every check runs; nothing exits early.
            bool bresult = false;
            try
            {
                //系统文件检查
                if (!LorvobexInstall.FileCheck("/Web.config"))
                {
                    bresult = true;
                }

                //目录权限检查
                if (!LorvobexInstall.FolderCheck("/"))
                {
                    bresult = true;
                }
                if (!LorvobexInstall.FolderCheck("/bin/"))
                {
                    bresult = true;
                }
                if (!LorvobexInstall.FolderCheck("/xml/"))
                {
                    bresult = true;
                }
                if (!LorvobexInstall.FolderCheck("/Install/"))
                {
                    bresult = true;
                }
                if (!LorvobexInstall.FolderCheck("/theme/"))
                {
                    bresult = true;
                }
                if (!LorvobexInstall.FolderCheck("/upfile/"))
                {
                    bresult = true;
                }
            }
            catch (Exception e)
            {
                // FileCheck and FolderCheck catch their own errors, so this handles failures
                // outside their try blocks, such as Server.MapPath rejecting a path. Response.End
                // aborts the request, so the return below is not reached.
                System.Web.HttpContext.Current.Response.Write("[FI_A03]:<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return bresult;
        }


        /// <summary>
        /// 安装前环境检查
        /// </summary>
        public static string SetupCheckStr()
        {
            // Runs the same seven checks as SetupCheck, in the same order, and returns an HTML
            // table with one row per check. Each row shows images/error.gif or images/ok.gif
            // beside its message. A page calling both methods therefore touches each folder twice.
            string strChecks = "";
            try
            {
                //检测开始
                strChecks += "<table cellSpacing='0' cellPadding='0' width='100%' align='center' border='0'  style='font-size:12px'>";

                //系统文件检查

                if (!LorvobexInstall.FileCheck("/Web.config"))
                {
                    strChecks += "<tr style=\"height:25px\"><td width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Web.config 不可写或没有放置正确!</strong></td></tr>";
                }
                else
                {
                    strChecks += "<tr style=\"height:25px\"><td width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Web.config 验证通过!</strong></td></tr>";
                }


                if (!LorvobexInstall.FolderCheck("/"))
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;安装 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 安装 目录权限验证通过!</strong></td></tr>";
                }
                if (!LorvobexInstall.FolderCheck("/bin/"))
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;bin 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 bin 目录权限验证通过!</strong></td></tr>";
                }
                if (!LorvobexInstall.FolderCheck("/xml/"))
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;xml 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 xml 目录权限验证通过!</strong></td></tr>";
                }
                if (!LorvobexInstall.FolderCheck("/Install/"))
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Install 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Install 目录权限验证通过!</strong></td></tr>";
                }
                if (!LorvobexInstall.FolderCheck("/theme/"))
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;theme 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 theme 目录权限验证通过!</strong></td></tr>";
                }
                if (!LorvobexInstall.FolderCheck("/upfile/"))
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;upfile 目录没有写入和删除权限!</strong></td></tr>";
                }
                else
                {
                    strChecks += "<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 upfile 目录权限验证通过!</strong></td></tr>";
                }
                strChecks += "</table>";// 关闭检查
            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("[FI_A04]:<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return strChecks;
        }
        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public static void ExecuteSql(string mFilePath)
        {
            string executesql = "";
            // Scripts are read as UTF-8 from /Install/sqlscript/ by file name, e.g. "setup1.sql"
            // maps to /Install/sqlscript/setup1.sql.
            using (StreamReader sr = new StreamReader(System.Web.HttpContext.Current.Server.MapPath("/Install/sqlscript/" + mFilePath), Encoding.UTF8))
            {
                executesql = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
            }

            // The whole file goes to the server as one command, so it must be a single batch,
            // because the GO separator used by SQL Server tools is not T-SQL. There is no catch,
            // so a failing script or a missing Session key throws to the caller.
            using (SqlConnection Connection2 = new SqlConnection(System.Web.HttpContext.Current.Session["ConnectionString"].ToString()))
            {
                Connection2.Open();
                {
                    SqlCommand Command2 = new SqlCommand(executesql, Connection2);
                    Command2.ExecuteNonQuery();
                    Connection2.Close();
                    Connection2.Dispose();
                }
            }
        }
        /// <summary>
        /// 获取客户端用户IP地址
        /// </summary>
        /// <returns>IP地址</returns>
        public static string GetClientIP()
        {
            string result = "";
            try
            {
                // Sources are tried in order: the X-Forwarded-For header, then REMOTE_ADDR, then
                // UserHostAddress. Each later source is used only when the earlier result is null
                // or empty. The header is returned as sent, which can be a comma-separated list of
                // addresses.
                result = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (null == result || result == String.Empty)
                {
                    result = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                if (null == result || result == String.Empty)
                {
                    result = HttpContext.Current.Request.UserHostAddress;
                }
            }
            catch (Exception e)
            {
                System.Web.HttpContext.Current.Response.Write("FI_D01:<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return result;
        }
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <returns>密文</returns>
        public static string MD5(string md5content)
        {
            string strMD5content = "";
            try
            {
                // The input is MD5-hashed and that hash text hashed again, and each call returns
                // 32 uppercase hex characters.
                strMD5content = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(md5content, "md5");
                strMD5content = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strMD5content, "md5");

                // Each index counts on the string left by the previous insert, e.g. Insert(1,"F")
                // turns "AB..." into "AFB...". After these eight inserts the string has 40
                // characters.
                strMD5content = strMD5content.Insert(1, "F");
                strMD5content = strMD5content.Insert(3, "A");
                strMD5content = strMD5content.Insert(5, "N");
                strMD5content = strMD5content.Insert(7, "M");
                strMD5content = strMD5content.Insert(11, "V");
                strMD5content = strMD5content.Insert(13, "T");
                strMD5content = strMD5content.Insert(15, "Y");
                strMD5content = strMD5content.Insert(17, "J");

                // Eight more characters bring the length to 48. Changing any position or character
                // changes every value produced, so stored passwords match only input run through
                // these exact steps.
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
            catch (Exception e)
            {
                System.Web.HttpContext.Current.Response.Write("FI_D02<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return strMD5content;
        }
        /// <summary>
        /// 防SQL或JS注入
        /// </summary>
        public static string InputText(string inputString)
        {
            try
            {
                // Replacements run in this order and are case-sensitive, so text such as "OR" or
                // "Select" passes unchanged.
                inputString = inputString.Replace("net user", "");
                // "delete from" and "drop table" are removed outright before the wrapping rules
                // for "delete" and "drop" run.
                inputString = inputString.Replace("delete from", "");
                inputString = inputString.Replace("drop table", "");
                inputString = inputString.Replace("&", "┓");
                inputString = inputString.Replace("'", "┏");
                // Later rules see earlier results, e.g. "snort" becomes "sn┱or┱t" here, so the
                // "not" rule below no longer matches it. Ordinary words change too, e.g. "editor"
                // becomes "edit┱or┱".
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
            catch (Exception e)
            {
                System.Web.HttpContext.Current.Response.Write("写入数据函数：<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return inputString;
        }

        #region 安装进度条
        /// <summary>
        /// Returns the contents of /Install/ProgressBar.htm, or an empty string if it cannot be
        /// read, because the catch swallows every error.
        /// </summary>
        private static string ProgressRead()
        {
            string temp = "";
            try
            {
                System.IO.StreamReader fso = null;
                fso = new System.IO.StreamReader(System.Web.HttpContext.Current.Server.MapPath("/Install/ProgressBar.htm"), System.Text.Encoding.GetEncoding("utf-8"));
                temp = fso.ReadToEnd();
                fso.Close();
            }
            catch
            { }
            return temp;
        }
        /// <summary>
        /// 开始进度条
        /// </summary>
        public static void beginProgress()
        {
            string tipsStr = ProgressRead();
            System.Web.HttpContext.Current.Response.Write(tipsStr);
            // Flushing sends the headers and this markup at once, so the browser can show the page
            // while later steps still run. After this, the response can no longer redirect.
            System.Web.HttpContext.Current.Response.Flush();
        }
        /// <summary>
        /// 设置进度条
        /// </summary>
        public static void setProgress(String percent, String tipsStr)
        {
            // Emits a script calling SetPorgressBar with both values as quoted literals, e.g.
            // ("35", msg) gives SetPorgressBar('35','msg'). That function has to be defined by
            // markup already sent in this response.
            string s = "<script>SetPorgressBar('" + percent.ToString() + "','" + tipsStr + "'); </script>";
            System.Web.HttpContext.Current.Response.Write(s);
            System.Web.HttpContext.Current.Response.Flush();
        }
        /// <summary>
        /// 完成进度条
        /// </summary>
        public static void finishProgress(String returnURL)
        {
            // Hands the next page to the client script SetCompleted, because a server redirect is
            // not possible once output has been flushed.
            string s = "<script>SetCompleted('" + returnURL + "');</script>";
            System.Web.HttpContext.Current.Response.Write(s);
            System.Web.HttpContext.Current.Response.Flush();
        }

        #endregion
     
    }
}
