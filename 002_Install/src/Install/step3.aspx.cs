/*
 * Collects SQL Server connection details, proves they work by opening a connection, then writes
 * them into the XML config files and passes the connection string to the next step. Button1_Click
 * builds the string with SqlConnectionStringBuilder and calls CheckConnection. Only on success
 * does it call myUpdate four times for /xml/dbconfig.config and once for /xml/webconfig.config.
 * The string is kept in Session under "ConnectionString", which step4 and
 * LorvobexInstall.ExecuteSql read, so this page must complete first in the same session.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Xml;

namespace Lorvobex.Group.Install
{
    public partial class Install_step3 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #region 下一步
        /// <summary>
        /// Button1_Click、下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Button1_Click(object sender, EventArgs e)
        {
            string dbname = SqlName.Text.ToString().Trim();
            string userid = SqlUsername.Text.ToString().Trim();
            // The password is not trimmed, so leading or trailing spaces stay part of it.
            string password = SqlPassword.Text.ToString();
            string host = SqlIP.Text.ToString().Trim();
            // The builder quotes each value, so a semicolon typed into a field stays inside that
            // value instead of starting a new key.
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.DataSource = host;
            csb.UserID = userid;
            csb.Password = password;
            csb.InitialCatalog = dbname;
            csb.Pooling = true;
            string sqlstr = csb.ConnectionString;
            // No config file changes unless a real connection opens; on failure nothing is
            // written.
            if (CheckConnection(sqlstr))
            {
                // Each call reloads and resaves the whole file; if one call fails, myUpdate ends
                // the response and the earlier writes stay in place.
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbName", dbname);
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbUsername", userid);
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbPassword", password);
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbHostIP", host);
                Session["ConnectionString"] = sqlstr;
                //写入ConnectionString连接数据库到Session，用于安装数据库
                string siteurl = HttpContext.Current.Request.Url.AbsoluteUri.ToString().Replace("/Install/step3.aspx", "");
                // The site URL is the request's absolute URI with "/Install/step3.aspx" removed,
                // leaving the scheme, host and any path above the installer.
                myUpdate("/xml/webconfig.config", "configuration.SiteUrl", siteurl);
                Response.Redirect("step4.aspx");
            }
            else
            {
                // The script alerts and reloads step3.aspx, so the values typed in are not kept.
                Response.Write("<script language='javascript'>alert('数据库连接失败');window.location.href='step3.aspx';</script>");
            }
        }
        #endregion

        #region CheckConnection()
        /// <summary>
        /// 检测指定连接字符串的数据库连接是否正常可用
        /// </summary>
        /// <param name="Db_ConnectString">连接字符串</param>
        /// <returns>如连接成功，返回True，否则返回False</returns>
        private static bool CheckConnection(string Db_ConnectString)
        {
            // Opening and closing the connection is the whole test; no query runs, and any
            // exception, from a malformed string or a refused login, yields false.
            try
            {
                SqlConnection con = new SqlConnection(Db_ConnectString);
                con.Open();
                con.Close();
                con.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region myUpdate()
        /// <summary>
        /// nodeName is a two-part path such as "BaseConfig.DbName": the first part is selected from
        /// the document root, the second beneath it, and that node's text is replaced.
        /// </summary>
        private static void myUpdate(string xmlPath, string nodeName, string nodeValue)
        {
            try
            {
                // A name without a dot makes index 1 throw, which the catch turns into a message;
                // parts after the second are ignored.
                string[] NodeNameStrS = nodeName.Split('.');
                string NodeName1 = NodeNameStrS[0].ToString();
                string NodeName2 = NodeNameStrS[1].ToString();
                XmlDocument writexml = new XmlDocument();
                writexml.Load(HttpContext.Current.Server.MapPath(xmlPath));
                // A missing element makes SelectSingleNode return null and the chained call throw,
                // handled by the same catch.
                writexml.SelectSingleNode(NodeName1).SelectSingleNode(NodeName2).InnerText = nodeValue;
                writexml.Save(HttpContext.Current.Server.MapPath(xmlPath));
            }
            catch (Exception myerr)
            {
                // Response.End stops the request here, so the caller's later steps, including the
                // redirect, never run.
                HttpContext.Current.Response.Write("myUpdate<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion 
    }
}
