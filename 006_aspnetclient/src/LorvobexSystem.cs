/*
 * Keeps the admin back end's login bookkeeping, request checks, admin list and daily database
 * backups. Failed logins are counted in Lorvobex_Fails per admin name and client IP: LoginFailNum
 * must run before LoginFailAdd, because only LoginFailNum creates the row that LoginFailAdd
 * updates. LoginSuccess and LoginSecurityID write the session values and cookies that
 * security_main and security_ifrm later compare on each admin request. The two list methods return
 * ready-made HTML tables, and the backup methods keep Lorvobex_Databases in step with the .bak
 * files on disk. Every method except the two checks catches any exception, writes a short code
 * such as Sys_A01 with the message, and ends the response.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web;

namespace Lorvobex.CMS
{
    /// <summary>
    /// 后台系统：登录、安全验证、管理员、数据库备份
    /// </summary>
    public class LorvobexSystem
    {
        /// <summary>
        /// All members are static, so an instance carries no state.
        /// </summary>
        public LorvobexSystem()
        {
        }

        #region 登录
        //登录失败次数
        public static int LoginFailNum(string mAdminName)
        {
            // Stays 0 when the pair has no row yet, when its window has just been reset, or when
            // an error occurs before the read.
            int returnID = 0;
            try
            {
                // Only the select builds its text from these values, so only they get doubled
                // quotes; the update and insert below pass the raw values as parameters.
                string xAdminName = mAdminName.Replace("'", "''");
                string xLoginIP = LorvobexFunction.GetClientIP().Replace("'", "''");
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Fails] where [AdminName]='" + xAdminName + "' and [LoginIP]='" + xLoginIP + "'");
                // Only the first row for this name and IP pair is read.
                if (dr.Read())
                {
                    // Past the 6900 limit, as TimeDiffer measures it, the counter and its time are
                    // reset and 0 is returned. LoginFailAdd never touches LoginTime, so the window
                    // runs from the insert or the last reset, not from the latest failure.
                    if (LorvobexFunction.TimeDiffer(DateTime.Now, (DateTime)dr["LoginTime"]) > 6900)
                    {
                        LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Fails] set [LoginTime]=@LoginTime,[FailNum]=0 where [AdminName]=@AdminName and [LoginIP]=@LoginIP", new SqlParameter("@LoginTime", DateTime.Now), new SqlParameter("@AdminName", mAdminName), new SqlParameter("@LoginIP", LorvobexFunction.GetClientIP()));
                    }
                    else
                    {
                        // Inside the window the stored count is returned, e.g. 3 after three
                        // recorded failures.
                        returnID = Convert.ToInt32(dr["FailNum"].ToString());
                    }
                }
                else
                {
                    // A first attempt from this pair creates the row with FailNum 0, so a later
                    // LoginFailAdd has a row to update.
                    LorvobexSqlHelper.ExecuteNonQuery("insert into [Lorvobex_Fails]([AdminName],[LoginIP],[LoginTime],[FailNum]) values(@AdminName,@LoginIP,@LoginTime,0)", new SqlParameter("@AdminName", mAdminName), new SqlParameter("@LoginIP", LorvobexFunction.GetClientIP()), new SqlParameter("@LoginTime", DateTime.Now));
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Response.End stops the request, so a caller gets no value back after an error
                // here.
                HttpContext.Current.Response.Write("Sys_A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnID;
        }

        //登录失败记录
        public static void LoginFailAdd(string mAdminName, int mFailNum)
        {
            try
            {
                // Writes mFailNum + 1 instead of incrementing in SQL, so the caller passes the
                // count it just read: reading 2 stores 3. With no row for the pair, nothing
                // changes.
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Fails] set [FailNum]=@FailNum where [AdminName]=@AdminName and [LoginIP]=@LoginIP", new SqlParameter("@FailNum", mFailNum + 1), new SqlParameter("@AdminName", mAdminName), new SqlParameter("@LoginIP", LorvobexFunction.GetClientIP()));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        //登录成功
        public static void LoginSuccess(string mAdminName, bool isRem)
        {
            try
            {
                //会话保持同一SessionID
                HttpContext.Current.Session["AdminName"] = mAdminName;
                // security_main and security_ifrm only check that this cookie exists; the name and
                // session ID inside are not compared there.
                HttpCookie tAdminCookie = new HttpCookie("tAdmin");
                tAdminCookie["AdminName"] = LorvobexFunction.OutputText(mAdminName);
                tAdminCookie["SessionID"] = HttpContext.Current.Session.SessionID.ToString();
                // Same one-day lifetime as the SecurityID cookie.
                tAdminCookie.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(tAdminCookie);
                //记住帐号
                if (isRem)
                {
                    HttpCookie remCookie = new HttpCookie("remAdminName");
                    remCookie.Value = LorvobexFunction.OutputText(mAdminName);
                    remCookie.Expires = DateTime.Now.AddDays(365);
                    HttpContext.Current.Response.Cookies.Add(remCookie);
                }
                else
                {
                    // An expiry of now on the response cookie makes the browser drop any
                    // remembered name.
                    HttpContext.Current.Response.Cookies["remAdminName"].Expires = DateTime.Now.AddDays(0);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            // The database bookkeeping has its own block but reports the same code, Sys_A03, as
            // the cookie block.
            try
            {
                //登录记录
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Admin] set [LoginIP]=@LoginIP,[LoginTime]=@LoginTime where [AdminName]=@AdminName", new SqlParameter("@LoginIP", LorvobexFunction.GetClientIP()), new SqlParameter("@LoginTime", DateTime.Now), new SqlParameter("@AdminName", mAdminName));
                //在线列表
                LorvobexSqlHelper.ExecuteNonQuery("delete from [Lorvobex_Online] where [AdminName]=@AdminName", new SqlParameter("@AdminName", mAdminName));
                // The delete just before it removes this name's old rows, so the online list holds
                // one row per admin, carrying the newest session ID.
                LorvobexSqlHelper.ExecuteNonQuery("insert into [Lorvobex_Online]([AdminName],[OSessionID],[LoginIP],[LoginTime],[UpdateTime]) values(@AdminName,@OSessionID,@LoginIP,@LoginTime,@UpdateTime)", new SqlParameter("@AdminName", mAdminName), new SqlParameter("@OSessionID", HttpContext.Current.Session.SessionID.ToString()), new SqlParameter("@LoginIP", LorvobexFunction.GetClientIP()), new SqlParameter("@LoginTime", DateTime.Now), new SqlParameter("@UpdateTime", DateTime.Now));
                //清空失败次数
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Fails] set [FailNum]=0 where [AdminName]=@AdminName and [LoginIP]=@LoginIP", new SqlParameter("@AdminName", mAdminName), new SqlParameter("@LoginIP", LorvobexFunction.GetClientIP()));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        //安全码
        public static string LoginSecurityID()
        {
            // Returned empty when generation or the cookie write fails before the assignment.
            string mID = "";
            try
            {
                // 16 random bytes become 32 lowercase hex characters, the length security_main
                // requires: bytes 0A and FF give "0A-FF", then "0AFF", then "0aff".
                byte[] xBytes = new byte[16];
                using (RNGCryptoServiceProvider xSec = new RNGCryptoServiceProvider()) { xSec.GetBytes(xBytes); }
                mID = BitConverter.ToString(xBytes).Replace("-", "").ToLower();
                HttpCookie cookies = new HttpCookie("SecurityID");
                cookies.Value = mID;
                cookies.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(cookies);
                // The same value goes to the cookie and the session, and both checks compare the
                // two.
                HttpContext.Current.Session["SecurityID"] = mID;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mID;
        }
        #endregion

        #region 安全验证
        //框架页验证
        public static void security_main()
        {
            HttpRequest xRequest = HttpContext.Current.Request;
            // The null tests come first, so the ToString calls after them never run on a missing
            // value. The id value, looked up in the request's combined collections, must match
            // both the cookie and the session and be 32 characters long. A missing session value
            // compares unequal. Any failure shows an alert and sends the browser to Default.aspx
            // relative to the current page.
            if (xRequest["id"] == null || xRequest.Cookies["tAdmin"] == null || xRequest.Cookies["SecurityID"] == null || string.Compare(xRequest["id"].ToString(), xRequest.Cookies["SecurityID"].Value.ToString()) != 0 || xRequest["id"].ToString().Length != 32 || string.Compare(xRequest["id"].ToString(), (string)HttpContext.Current.Session["SecurityID"]) != 0)
            {
                HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
                HttpContext.Current.Response.End();
            }
        }

        //内页验证
        public static void security_ifrm()
        {
            // Inner pages need no id value: only the SecurityID cookie against the session, plus
            // the tAdmin cookie's presence. A failure redirects to the absolute
            // /admin/Default.aspx.
            if (HttpContext.Current.Request.Cookies["tAdmin"] == null || HttpContext.Current.Request.Cookies["SecurityID"] == null || HttpContext.Current.Session["SecurityID"] == null || string.Compare(HttpContext.Current.Request.Cookies["SecurityID"].Value, (string)HttpContext.Current.Session["SecurityID"]) != 0)
            {
                HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='/admin/Default.aspx';</script>");
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 管理员
        //管理员列表
        public static string AdminData()
        {
            // Rows come in AdminID order; the string stays empty if the query fails.
            string returnStr = "";
            try
            {
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\" style=\"width:100%;\">\n";
                returnStr += "<tr><td class=\"stitle\">登录邮箱</td><td class=\"stitle\">最后登录IP</td><td class=\"stitle\">最后登录时间</td><td class=\"stitle\">操作</td></tr>\n";
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Admin] order by [AdminID]");
                while (dr.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\">\n";
                    // Only the name goes through OutputText; the IP and time are written as
                    // stored.
                    returnStr += "<td class=\"srow\">" + LorvobexFunction.OutputText(dr["AdminName"].ToString()) + "</td>\n";
                    returnStr += "<td class=\"srow\">" + dr["LoginIP"].ToString() + "</td>\n";
                    returnStr += "<td class=\"srow\">" + dr["LoginTime"].ToString() + "</td>\n";
                    // Accounts with IsSystem 1 get inactive labels instead of links, so the page
                    // offers no delete or password-reset request for them. Other rows link to
                    // ?delID and ?PwdID with their AdminID.
                    if (Convert.ToInt32(dr["IsSystem"].ToString()) == 1)
                    {
                        returnStr += "<td class=\"srow\"><span disabled=\"disabled\">[删除]</span>&nbsp;&nbsp;<span disabled=\"disabled\">[初始密码]</span></td>\n";
                    }
                    else
                    {
                        returnStr += "<td class=\"srow\"><a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该帐号吗？','?delID=" + dr["AdminID"].ToString() + "');return false;\">删除</a>&nbsp;&nbsp;";
                        returnStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?PwdID=" + dr["AdminID"].ToString() + "');return false;\" title=\"初始密码为123456\">初始密码</a></td>\n";
                    }
                    returnStr += "</tr>\n";
                }
                dr.Close();
                dr.Dispose();
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion

        #region 数据库备份
        //备份数据库（每天一个）
        public static bool DatabaseBackup()
        {
            // False when today's backup is already recorded or when an error occurs.
            bool returnID = true;
            try
            {
                LorvobexFunction.FolderCreat("/backup/");
                // The database name comes from the XML config, not from the open connection.
                string mDBName = LorvobexFunction.XMLRead("/xml/dbconfig.config", "BaseConfig.DbName");
                // A day produces a file named yyyyMMdd.bak and a DbName of yyyy-MM-dd, so both
                // identify the same day in two formats.
                string mDBPath = "/backup/" + DateTime.Now.ToString("yyyyMMdd") + ".bak";
                string mDay = DateTime.Now.ToString("yyyy-MM-dd");
                // At most one backup per day: a row whose DbName is today's yyyy-MM-dd blocks a
                // new one.
                if (LorvobexSqlHelper.ExecuteScalar("select [DbID] from [Lorvobex_Databases] where [DbName]='" + mDay + "'") != null)
                {
                    returnID = false;
                }
                else
                {
                    // The record is inserted before the backup statement runs.
                    LorvobexSqlHelper.ExecuteNonQuery("insert into [Lorvobex_Databases]([DbName],[DbPath],[AddTime]) values('" + mDay + "','" + mDBPath + "','" + DateTime.Now + "')");
                    SqlConnection.ClearAllPools();
                    // The backup runs from master. The virtual path is mapped to a disk path, with
                    // its quotes doubled inside the literal.
                    LorvobexSqlHelper.ExecuteNonQuery("use master backup database [" + mDBName + "] to disk='" + HttpContext.Current.Server.MapPath(mDBPath).Replace("'", "''") + "'");
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
                returnID = false;
            }
            return returnID;
        }

        //备份列表
        public static string DatabaseData()
        {
            // Rows are listed newest first by DbID.
            string returnStr = "";
            try
            {
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\" style=\"width:100%;\">\n";
                returnStr += "<tr><td class=\"stitle\">文件名</td><td class=\"stitle\">创建日期</td><td class=\"stitle\">操作</td></tr>\n";
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Databases] order by [DbID] DESC");
                while (dr.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\">\n";
                    returnStr += "<td class=\"srow\">" + dr["DbName"].ToString() + "</td>\n";
                    // AddTime is parsed from its text and shown in the current culture's general
                    // "G" format.
                    returnStr += "<td class=\"srow\">" + string.Format("{0:G}", Convert.ToDateTime(dr["AddTime"].ToString())) + "</td>\n";
                    returnStr += "<td class=\"srow\"><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?delID=" + dr["DbID"].ToString() + "');return false;\">删除</a>&nbsp;&nbsp;";
                    // The download link passes the stored virtual path (/backup/yyyyMMdd.bak) to
                    // LoadFile.aspx; the delete link sends ?delID back to the page.
                    returnStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('/common/LoadFile.aspx?filePath=" + dr["DbPath"].ToString() + "');return false;\">下载</a></td>\n";
                    returnStr += "</tr>\n";
                }
                dr.Close();
                dr.Dispose();
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_D02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        //删除备份
        public static void DatabaseDel(int mDbID)
        {
            try
            {
                // ExecuteScalar gives null when no row has this id: no file is deleted then, but
                // the delete statement below still runs.
                object mDbPath = LorvobexSqlHelper.ExecuteScalar("select [DbPath] from [Lorvobex_Databases] where [DbID]=" + mDbID);
                if (mDbPath != null)
                {
                    LorvobexFunction.FileDelete(mDbPath.ToString());
                }
                LorvobexSqlHelper.ExecuteNonQuery("delete from [Lorvobex_Databases] where [DbID]=" + mDbID);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_D03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion
    }
}
