/*
 * Runs SQL text against a SQL Server database through static helpers, each of which opens a fresh
 * connection. The connection string is built and cached on first use from four nodes under
 * BaseConfig in /xml/dbconfig.config. That file is reached through the current HTTP context, so
 * the first call has to come during a web request. ExecuteNonQuery and ExecuteScalar dispose their
 * connection before returning, while ExecuteReader returns an open reader whose connection closes
 * only when that reader is closed. A SqlException closes the connection and is then thrown again
 * to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Web;

namespace Lorvobex.CMS
{
    // 对象SqlHelper Connection字符串
    public class LorvobexSqlHelper
    {
        /// <summary>
        /// Null until connectionString is first read; after that the same string is reused for the
        /// life of the process.
        /// </summary>
        private static string connString = null;
        /// <summary>
        /// Each of the four DbcRead calls loads the config file again, but only on this first
        /// build, since the result is then stored in connString and never rebuilt.
        /// </summary>
        private static string connectionString { get { return connString ?? (connString = "Data Source=" + DbcRead("DbHostIP") + ";User ID=" + DbcRead("DbUsername") + ";Password=" + DbcRead("DbPassword") + ";Initial Catalog=" + DbcRead("DbName") + ";Pooling=true;"); } }
        public LorvobexSqlHelper()
        {

        }

        public static int ExecuteNonQuery(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                try
                {
                    connection.Open();
                    int rows = cmd.ExecuteNonQuery();
                    return rows;
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    connection.Close();
                    throw e;
                }
            }
        }

        /// <summary>
        /// A null cmdParms array runs the text with no parameters; otherwise any parameter whose
        /// Value is null is switched to DBNull.Value before being added, because ADO.NET treats a
        /// null Value as a parameter that was not supplied.
        /// </summary>
        public static int ExecuteNonQuery(string SQLString, params SqlParameter[] cmdParms)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                try
                {
                    if (cmdParms != null)
                    {
                        foreach (SqlParameter parm in cmdParms)
                        {
                            if (parm.Value == null)
                            {
                                parm.Value = DBNull.Value;
                            }
                            cmd.Parameters.Add(parm);
                        }
                    }
                    connection.Open();
                    int rows = cmd.ExecuteNonQuery();
                    // Detaching the parameters lets the caller's SqlParameter objects be added to
                    // another command afterwards, since a parameter can belong to only one
                    // collection at a time.
                    cmd.Parameters.Clear();
                    return rows;
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    connection.Close();
                    throw e;
                }
            }
        }

        /// <summary>
        /// The connection is not in a using block because CommandBehavior.CloseConnection ties its
        /// lifetime to the returned reader, so the caller must close the reader to release it.
        /// </summary>
        public static SqlDataReader ExecuteReader(string strSQL)
        {
            SqlConnection connection = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand(strSQL, connection);
            try
            {
                connection.Open();
                SqlDataReader myReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return myReader;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                connection.Close();
                throw e;
            }
        }

        public static object ExecuteScalar(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                try
                {
                    connection.Open();
                    object obj = cmd.ExecuteScalar();
                    // A query with no rows (null) and a SQL NULL (DBNull) both come back as null,
                    // so callers need to test only one case.
                    if ((Object.Equals(obj, null)) || (Object.Equals(obj, System.DBNull.Value)))
                    {
                        return null;
                    }
                    else
                    {
                        return obj;
                    }
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    connection.Close();
                    throw e;
                }
            }
        }

        //获取数据库配置
        private static string DbcRead(string nodeName)
        {
            // Reads the inner text of BaseConfig/nodeName; on any failure it writes the error
            // message to the response and ends it, and the empty default is all that is left if
            // execution goes on.
            string result = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(HttpContext.Current.Server.MapPath("/xml/dbconfig.config"));
                result = doc.SelectSingleNode("BaseConfig").SelectSingleNode(nodeName).InnerText;  //获取节点
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("DataBase Connection Read:<br/>" + ex.Message.ToString());
                HttpContext.Current.Response.End();
            }
            return result;
        }

    }
}
