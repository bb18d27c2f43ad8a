/*
 * Reads the SQL Server address, database, user and password from the form, builds a pooled
 * connection string and proves it by opening a connection. Only if that works are the four values
 * written into /xml/dbconfig.config. The connection string is then kept in Session for step4 and
 * LorvobexInstall.ExecuteSql, and the site base URL is stored before moving on. Otherwise the
 * browser gets an alert and returns to this page.
 */
using System;
using System.Data.SqlClient;
using System.Xml;

namespace Lorvobex.Blog.Install
{
    public partial class Install_step3 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void Button1_Click(object sender, EventArgs e)
        {

            string DBname = SqlName.Text.ToString().Trim();
            string DBusername = SqlUsername.Text.ToString().Trim();
            // The password alone is not trimmed, so leading or trailing spaces stay part of it.
            string DBuserpass = SqlPassword.Text.ToString();
            string DBip = SqlIP.Text.ToString().Trim();

            SqlConnectionStringBuilder DBbuilder = new SqlConnectionStringBuilder();
            DBbuilder.DataSource = DBip;
            DBbuilder.UserID = DBusername;
            DBbuilder.Password = DBuserpass;
            DBbuilder.InitialCatalog = DBname;
            DBbuilder.Pooling = true;
            string DBconnectionString = DBbuilder.ConnectionString;

            if (CheckConnection(DBconnectionString))
            {
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbName", DBname);
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbUsername", DBusername);
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbPassword", DBuserpass);
                myUpdate("/xml/dbconfig.config", "BaseConfig.DbHostIP", DBip);
                // step4 and LorvobexInstall.ExecuteSql read this key, and step4 refuses to run
                // without it.
                Session["ConnectionString"] = DBconnectionString;

                string SiteUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.ToString().Replace("/Install/step3.aspx", "");
                myUpdate("/xml/webconfig.config", "configuration.SiteUrl", SiteUrl);

                Response.Redirect("step4.aspx");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('数据库连接失败');window.location.href='step3.aspx';</script>");
            }
        }

        /// <summary>
        /// Returns true only if a connection opens; any exception, including one for a malformed
        /// string, yields false.
        /// </summary>
        private static bool CheckConnection(string Db_ConnectString)
        {
            try
            {
                SqlConnection conn1 = new SqlConnection(Db_ConnectString);
                conn1.Open();
                conn1.Close();
                conn1.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static void myUpdate(string xmlPath, string nodeName, string nodeValue)
        {
            try
            {

                // nodeName has the form "Root.Child", e.g. "BaseConfig.DbName" selects DbName
                // under the BaseConfig root. A name without a dot, a missing node or a file error
                // is reported and ends the response, so later updates and the redirect do not run.
                // Each call loads and saves the whole file.
                string[] sNode = nodeName.Split('.');
                string FirstNodeName = sNode[0].ToString();
                string SecondNodeName = sNode[1].ToString();
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(System.Web.HttpContext.Current.Server.MapPath(xmlPath));
                xmlDoc.SelectSingleNode(FirstNodeName).SelectSingleNode(SecondNodeName).InnerText = nodeValue;
                xmlDoc.Save(System.Web.HttpContext.Current.Server.MapPath(xmlPath));
            }
            catch (Exception e)
            {
                System.Web.HttpContext.Current.Response.Write("myUpdate<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }
        }
    }
}
