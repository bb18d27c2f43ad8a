/*
 * Upgrades a running ASP.NET site in place and wraps ADO.NET command execution against a SQL
 * Server database whose connection settings come from an XML file. The upgrade page checks a
 * password taken from an XML config, then calls the upgrade helpers in a fixed order: GetPackFile
 * finds a package, PackDown fetches it if it came from the remote list, PackRelease writes its
 * embedded files, UpDataDb runs its two SQL scripts through the SQL helper, and XmlUpdate records
 * the new version. The steps share no in-memory state; they hand work to each other through the
 * /temp folder and the /xml config files. Progress is streamed to the browser by flushing small
 * script blocks while the steps run.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Net;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
 
namespace Lorvobex
{
       #region Fanmv的内部AntoSQL-SqlHelper
       /// <summary>
       /// Fanmv内部存储过程调用
       /// </summary>
       public class LorvobexSqlHelper
       {
              //Database connstring
              public static readonly string DbConnectionString = "Data Source="+DBRead("DbHostIP")+";User ID="+DBRead("DbUsername")+";Password="+DBRead("DbPassword")+";Initial Catalog="+DBRead("DbName")+";Pooling=true;";
              // Hashtable to store cached parameters
              private static Hashtable parmCache = Hashtable.Synchronized(new Hashtable());
              /// <summary>
              /// 执行非查询型SQL
              /// </summary>
              /// <param name="connectionString">连接字串</param>
              /// <param name="cmdType">SQL类型（存储过程、SQL文）</param>
              /// <param name="cmdText">SQL语句</param>
              /// <param name="commandParameters">传入参数</param>
              /// <returns>返回值</returns>
              public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
              {
                     // The connection opens inside PrepareCommand and closes when the using block
                     // ends, which happens only after the row count has been read.
                     SqlCommand cmd = new SqlCommand();
                     using (SqlConnection conn = new SqlConnection(connectionString))
                     {
                            // The new connection is still Closed, so PrepareCommand opens it; the
                            // null transaction leaves cmd.Transaction unset.
                            PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                            // For Text commands ADO.NET returns the rows affected, summed across
                            // the statements of a batch, or -1 when no statement affects rows.
                            int val = cmd.ExecuteNonQuery();
                            // A SqlParameter can belong to only one command's collection at a
                            // time, so detaching them lets the caller reuse the same array in a
                            // later command without an ArgumentException.
                            cmd.Parameters.Clear();
                            return val;
                     }
              }
 
              /// <summary>
              /// 执行非查询型SQL
              /// </summary>
              /// <param name="connection">连接</param>
              /// <param name="cmdType">命令类型（存储过程、SQL文）</param>
              /// <param name="cmdText">SQL语句</param>
              /// <param name="commandParameters">传入参数</param>
              /// <returns>返回值</returns>
              public static int ExecuteNonQuery(SqlConnection connection, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
              {
                     // The caller owns this connection: it is opened here if needed but left open
                     // after return, so the caller must close it.
                     SqlCommand cmd = new SqlCommand();
                     PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
                     int val = cmd.ExecuteNonQuery();
                     cmd.Parameters.Clear();
                     return val;
              }
 
              /// <summary>
              /// 执行非查询型SQL
              /// </summary>
              /// <param name="trans">事务</param>
              /// <param name="cmdType">命令类型（存储过程、SQL文）</param>
              /// <param name="cmdText">SQL语句</param>
              /// <param name="commandParameters">传入参数</param>
              /// <returns>返回值</returns>
              public static int ExecuteNonQuery(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
              {
                     // The command runs on the transaction's own connection, as SqlCommand
                     // requires for a pending local transaction; commit or rollback stays with the
                     // caller.
                     SqlCommand cmd = new SqlCommand();
                     PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, commandParameters);
                     int val = cmd.ExecuteNonQuery();
                     cmd.Parameters.Clear();
                     return val;
              }
 
              /// <summary>
              /// 返回DataReader
              /// </summary>
              /// <param name="connectionString">连接字符串</param>
              /// <param name="cmdType">命令类型（存储过程、SQL文）</param>
              /// <param name="cmdText">SQL语句</param>
              /// <param name="commandParameters">传入参数</param>
              /// <returns>SqlDataReader</returns>
              public static SqlDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
              {
                     SqlCommand cmd = new SqlCommand();
                     // The connection is not in a using block because the returned reader still
                     // needs it; CommandBehavior.CloseConnection closes it when the reader is
                     // closed.
                     SqlConnection conn = new SqlConnection(connectionString);
                     // we use a try/catch here because if the method throws an exception we want to // close the connection throw code, because no datareader will exist, hence the // commandBehaviour.CloseConnection will not work
                     try
                     {
                            PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                            // The caller must close or dispose the reader, which in turn closes
                            // the connection.
                            SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                            cmd.Parameters.Clear();
                            return rdr;
                     }
                     catch
                     {
                            conn.Close();
                            // A bare throw rethrows the original exception with its stack trace
                            // intact.
                            throw;
                     }
              }
 
              /// <summary>
              /// 执行ScalarSQL
              /// </summary>
              /// <param name="connectionString">连接字符串</param>
              /// <param name="cmdType">命令类型（存储过程、SQL文）</param>
              /// <param name="cmdText">SQL语句</param>
              /// <param name="commandParameters">传入参数</param>
              /// <returns>返回值</returns>
              public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
              {
                     SqlCommand cmd = new SqlCommand();
 
                     using (SqlConnection conn = new SqlConnection(connectionString))
                     {
                            PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                            // ExecuteScalar gives the first column of the first row, null when
                            // there are no rows, and DBNull.Value when that value is SQL NULL.
                            object val = cmd.ExecuteScalar();
                            cmd.Parameters.Clear();
                            return val;
                     }
              }
 
              /// <summary>
              /// 执行ScalarSQL
              /// </summary>
              /// <param name="connection">连接</param>
              /// <param name="cmdType">命令类型（存储过程、SQL文）</param>
              /// <param name="cmdText">SQL语句</param>
              /// <param name="commandParameters">传入参数</param>
              /// <returns>返回值</returns>
              public static object ExecuteScalar(SqlConnection connection, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
              {
                     SqlCommand cmd = new SqlCommand();
 
                     // As with the connection overload of ExecuteNonQuery, the connection stays
                     // open after the call.
                     PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
                     object val = cmd.ExecuteScalar();
                     cmd.Parameters.Clear();
                     return val;
              }
 
              /// <summary>
              /// 参数缓存
              /// </summary>
              /// <param name="cacheKey"></param>
              /// <param name="commandParameters"></param>
              public static void CacheParameters(string cacheKey, params SqlParameter[] commandParameters)
              {
                     // Indexer assignment replaces any array already stored under the same key
                     // instead of throwing; the array is kept by reference, so later changes to
                     // its elements are seen by every reader of the cache.
                     parmCache[cacheKey] = commandParameters;
              }
 
              /// <summary>
              /// 获得缓存参数
              /// </summary>
              /// <param name="cacheKey"></param>
              /// <returns></returns>
              public static SqlParameter[] GetCachedParameters(string cacheKey)
              {
                     // The Hashtable indexer returns null for an unknown key, so a missing entry
                     // yields null rather than an exception.
                     SqlParameter[] cachedParms = (SqlParameter[])parmCache[cacheKey];
 
                     if (cachedParms == null)
                            return null;
 
                     // Each caller gets fresh clones, so it can set values and attach them to a
                     // command without touching the cached templates or hitting the one-collection
                     // rule; a cached array of three parameters yields a new array of three
                     // copies.
                     SqlParameter[] clonedParms = new SqlParameter[cachedParms.Length];
 
                     for (int i = 0, j = cachedParms.Length; i < j; i++)
                            clonedParms[i] = (SqlParameter)((ICloneable)cachedParms[i]).Clone();
 
                     return clonedParms;
              }
 
              /// <summary>
              /// 为执行命令准备参数
              /// </summary>
              /// <param name="cmd">SqlCommand 命令</param>
              /// <param name="conn">已经存在的数据库连接</param>
              /// <param name="trans">数据库事物处理</param>
              /// <param name="cmdType">SqlCommand 命令类型 (存储过程, T-SQL语句, 等等。)</param>
              /// <param name="cmdText">存储过程名或T-SQL语句</param>
              /// <param name="cmdParms">和命令相关联的SqlParmeter参数集合，如果没有参数为'null'</param>
              private static void PrepareCommand(SqlCommand cmd, SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
              {
 
                     // Only a connection that is not yet open is opened, which lets the
                     // connection-based overloads reuse one already open connection across several
                     // calls.
                     if (conn.State != ConnectionState.Open)
                            conn.Open();
 
                     cmd.Connection = conn;
                     cmd.CommandText = cmdText;
 
                     if (trans != null)
                            cmd.Transaction = trans;
 
                     cmd.CommandType = cmdType;
 
                     // A null array adds nothing, and a params call with no parameters passes an
                     // empty array, so the loop does nothing either way.
                     if (cmdParms != null)
                     {
                            foreach (SqlParameter parm in cmdParms)
                                   cmd.Parameters.Add(parm);
                     }
              }
 
              
              /// <summary>
              /// 读取DB引擎配置内容
              /// </summary>
              /// <param name="nodeName">XML节点名称</param>
              /// <returns></returns>
              private static string DBRead(string nodeName)
              {
                     // On failure the message is written and Response.End stops the request, so
                     // the empty default is returned only if End comes back.
                     string XmlValue = "";
                     try
                     {
                            // DbConnectionString calls this once for each of its four parts when
                            // the class is first used, and each call loads the file again.
                            XmlDocument xmldoc = new XmlDocument();

                            // MapPath needs HttpContext.Current, so the first use of
                            // LorvobexSqlHelper, which runs the field initializer, must happen
                            // during a request; the leading slash maps from the site root.
                            xmldoc.Load(HttpContext.Current.Server.MapPath("/xml/dbconfig.config"));
 
                            // The file must have a root element BaseConfig with a child for each
                            // requested name; a missing node makes SelectSingleNode return null
                            // and the chained call throws, which lands in the catch.
                            XmlValue = xmldoc.SelectSingleNode("BaseConfig").SelectSingleNode(nodeName).InnerText;
                     }
                     catch (Exception errmsg)
                     {
                            HttpContext.Current.Response.Write("DataBase Connection Read:<br/>" + errmsg.Message);
                            HttpContext.Current.Response.End();
                     }
                     return XmlValue;
              }
 
       }
       #endregion
}
namespace Lorvobex.Upgrade
{
 
       #region Fanmv升级函数库定义
       /// <summary>
       /// Fanmv的升级函数库
       /// </summary>
       public class LorvobexUpgrade
       {
              #region 获取升级包文件名
              /// <summary>
              /// 获取升级包文件名
              /// </summary>
              /// <param name="cPV">当前产品版本</param>
              /// <returns>升级包文件名</returns>
              public static string GetPackFile(string cPV)
              {
                     // The result has the form source|name: "1|name" for a file found in /temp,
                     // "0|name.tpack" for an entry in the remote list, and "" when neither search
                     // finds a match.
                     string PackFile = "";
                     // 先在本地查找
                     try
                     {
                            // Any failure here, such as a missing /temp folder, is swallowed and
                            // the remote search below runs instead.
                            DirectoryInfo cPath = new DirectoryInfo(HttpContext.Current.Server.MapPath("/temp/"));
 
                            FileInfo[] dir = cPath.GetFiles("*.tpack");
 
                            // The loop has no break, so when several files match, PackFile holds
                            // the last one enumerated.
                            foreach (FileInfo file in dir)
                            {
                                   // 找到第一个匹配的文件名
                                   if (file.Name.IndexOf(cPV.Replace(".", "")) == 0)  //注：第二个参数必须为0
                                   {
                                          // Example: cPV "abc_1.2" is compared as "abc_12", so a
                                          // file named "abc_12_13.tpack" matches and the result is
                                          // "1|abc_12_13.tpack".
                                          PackFile = "1|" + file.Name;  //代表本地找到
                                   }
                            }
                     }
                     catch
                     {
                     }
                     // 如果本地找不到，那么进行联网搜索
                     try
                     {
                            // The remote list is fetched only when the local search found nothing.
                            if (String.Compare(PackFile, "") == 0)
                            {
                                   //读取指定升级包目录下的升级包清单文本到数组$List里
                                   string List = GetWebContent("http://updates.example/UpdatePack/pack_list.txt");   //联网获得在线升级包列表
                                   // GetWebContent ends every line with '|', so splitting recovers
                                   // the lines plus a trailing empty item; that item, and the
                                   // single empty item left after a failed fetch, never match a
                                   // non-empty cPV because IndexOf returns -1.
                                   string[] RemoteList = List.Split('|');
 
                                   foreach (string item in RemoteList)
                                   {
                                          // Remote entries keep their dots when compared, unlike
                                          // the local file names above.
                                          if (item.IndexOf(cPV) == 0) //注：第二个参数必须为0
                                          {
                                                 // Example: entry "abc_1.2_1.3" becomes
                                                 // "0|abc_12_13.tpack", the name PackDown later
                                                 // fetches and saves into /temp; as above, the last
                                                 // match wins.
                                                 PackFile = "0|" + item.Replace(".", "") + ".tpack";  //代表网络找到
                                          }
                                   }
                            }
                     }
                     catch
                     {
                     }
                     return PackFile;
              }
              #endregion
              
              #region 获取Web页面内容
              /// <summary>
              /// 获取Web页面内容
              /// </summary>
              /// <param name="webUrl"></param>
              /// <returns></returns>
              public static string GetWebContent(string webUrl)
              {
                     // Any failure, network or otherwise, leaves the result as an empty string.
                     string pageContent = "";
                     try
                     {
                            //创建Web访问对象
                            WebRequest myWebRequest = WebRequest.Create(webUrl);
                            WebResponse myWebResponse = myWebRequest.GetResponse();
                            // The text is decoded with Encoding.Default, which on the .NET
                            // Framework is the machine's ANSI code page.
                            Stream ReceiveStream = myWebResponse.GetResponseStream();
                            //读取内容
                            StreamReader sr = new StreamReader(ReceiveStream, System.Text.Encoding.Default);
                            System.Text.StringBuilder strContent = new System.Text.StringBuilder();
                            //逐行返回
                            string rLine;
                            // ReadLine strips line terminators, so a body of "a", newline, "b"
                            // becomes "a|b|".
                            while ((rLine = sr.ReadLine()) != null)
                            {
                                   strContent.Append(rLine);
                                   strContent.Append("|");
                            }
                            myWebResponse.Close();
                            pageContent = strContent.ToString();
                     }
                     catch
                     {
                     }
                     return pageContent;
              }
              #endregion
              
              #region 升级包下载
              /// <summary>
              /// 升级包下载
              /// </summary>
              /// <param name="FileUrl">远程文件地址</param>
              /// <returns>整数值1为成功，0为失败</returns>
              public static int PackDown(string FileUrl)
              {
                     // The result is 1 only when the whole body has been copied to disk; every
                     // failure path leaves 0.
                     int DwoResult = 0;
                     // The name is cut from the last '/' with the slash kept, so a URL ending in
                     // "/abc_12_13.tpack" maps to "/temp/abc_12_13.tpack", the folder GetPackFile
                     // and PackRelease read; a URL without '/' makes Substring throw and the outer
                     // catch returns 0.
                     try
                     {
                            // 获取文件名
                            string DownFile = FileUrl.Substring(FileUrl.LastIndexOf("/"), FileUrl.Length - FileUrl.LastIndexOf("/"));
                            //从url地址中获取文件名称
                            DownFile = HttpContext.Current.Server.MapPath("/temp" + DownFile);
                            // 临时目录不存在则创建临时目录
                            if (!File.Exists(HttpContext.Current.Server.MapPath("/temp/")))
                            {
                                   // Directory.CreateDirectory does not throw when the folder
                                   // already exists.
                                   Directory.CreateDirectory(HttpContext.Current.Server.MapPath("/temp/"));
                            }
                            HttpWebRequest webRe = (HttpWebRequest)HttpWebRequest.Create(FileUrl);
                            // Both streams are declared outside the try so the finally block can
                            // close whichever one was opened.
                            FileStream afsNew = null;
                            Stream rsStream = null;
 
                            try
                            {
                                   // An HTTP error status makes GetResponse throw a WebException,
                                   // which the inner catch swallows, leaving the result at 0.
                                   rsStream = webRe.GetResponse().GetResponseStream();
                                   // File.Create overwrites any earlier file of the same name, so
                                   // a download that is run again replaces the old package.
                                   afsNew = File.Create(DownFile);
 
                                   if (afsNew != null)
                                   {
                                          int nBufferSize = 65536;  // 每次下载字节数
                                          byte[] byReceived = new byte[nBufferSize];  // 临时字串
 
                                          int iActual = 0;
                                          // Read returns how many bytes it actually filled,
                                          // possibly fewer than the buffer and 0 at the end; a
                                          // 150000-byte body arrives as 65536, 65536 and 18928
                                          // bytes, and only those counts are written.
                                          while ((iActual = rsStream.Read(byReceived, 0, nBufferSize)) > 0)  // 读取第一批次
                                          {
                                                 afsNew.Write(byReceived, 0, iActual);
                                          }
                                          // The streams are closed here and again in finally;
                                          // closing a stream that is already closed has no effect.
                                          afsNew.Flush();
                                          afsNew.Close();
                                          rsStream.Close();
                                          // Set only after the copy loop ends, so a failure
                                          // partway leaves a partial file in /temp and a result of
                                          // 0.
                                          DwoResult = 1;
                                   }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                   // Runs on failure too, releasing the file handle so a later
                                   // attempt can recreate the file.
                                   if (afsNew != null)
                                   {
                                          afsNew.Close();
                                   }
                                   if (rsStream != null)
                                   {
                                          rsStream.Close();
                                   }
                            }
                     }
                     catch
                     {
                     }
                     return DwoResult;
              }
              #endregion
              
              #region 升级包释放
              /// <summary>
              /// 升级包释放
              /// </summary>
              /// <param name="mPackPath">升级包路径</param>
              /// <returns></returns>
              public static bool PackRelease(string mPackPath)
              {
                     // True only when every file listed in the package has been written.
                     bool ParResult = false;
 
                     try
                     {
                            XmlDocument xmldocP = new XmlDocument();
 
 
                            // mPackPath is a virtual path such as "/temp/abc_12_13.tpack"; the
                            // package is an XML document.
                            xmldocP.Load(HttpContext.Current.Server.MapPath(mPackPath));
 
                            // Each tfile under the packfile root must have a tpath and a tcontent
                            // child; the same root also holds the pid, fid and tid read by
                            // Button1_Click.
                            XmlNodeList xnlP = xmldocP.SelectNodes("/packfile/tfile");
                            // Files are written in document order with "/" put in front of tpath,
                            // so "bin/x.dll" lands under the site root; a failure on one entry
                            // leaves the earlier files written and skips the rest.
                            foreach (XmlNode newP in xnlP)
                            {
                                   //释放文件信息
                                   BinaryToFile("/" + newP["tpath"].InnerText, newP["tcontent"].InnerText);
                            } 
 
                            ParResult = true;
                     }
                     catch(Exception errmsg)
                     {
                            // Response.End stops the request here, so the caller's false branch
                            // runs only if End comes back.
                            HttpContext.Current.Response.Write("释放升级包" + errmsg.Message);
                            HttpContext.Current.Response.End();
                     }
 
                     return ParResult;
              }
              #endregion
              
              #region 二进制文件写入
              ///<summary> 
              /// 从指定的字符创中创建一个文件
              ///</summary>
 
              public static void BinaryToFile(string path, string Binary)
              {
                     // 如果目录不存在则创建目录
                     string mPath = path.Substring(0, path.LastIndexOf("/"));
                     // mPath is everything before the last '/', so "/bin/sub/x.dll" gives
                     // "/bin/sub"; CreateDirectory also creates any missing parent folders.
                     if (!Directory.Exists(HttpContext.Current.Server.MapPath(mPath)))
                     {
                            Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mPath));
                     }
                     // From here on path is a physical path, while mPath above stays virtual.
                     path = HttpContext.Current.Server.MapPath(path);
                     // 转码
                     FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
                     BinaryWriter bw = new BinaryWriter(fs);
                     // FileMode.Create has already emptied or created the file, so invalid base64
                     // throws a FormatException after the target exists but before any bytes are
                     // written; the exception reaches PackRelease's catch.
                     bw.Write(Convert.FromBase64String(Binary));
                     // Closing the writer flushes its buffered bytes to the file.
                     bw.Close();
                     fs.Close();
              }
              #endregion
              
              #region 升级数据库
              /// <summary>
              /// 升级数据库
              /// </summary>
              /// <param name="mPackFile"></param>
              /// <returns></returns>
              public static bool UpDataDb(string mPackFile)
              {
                     // Example: "abc_12_13.tpack" loses its extension, so the scripts read are
                     // "/temp/abc_12_13_s.sql" and then "/temp/abc_12_13_d.sql".
                     bool UpdResult = false;
 
                     try
                     {
                            // 获取数据文件完整名称的索引
                            mPackFile = mPackFile.Replace(".tpack", "");
                            string SqlCodeS = "";
                            string SqlCodeD = "";
                            //注：为确保数据库升级代码的安全执行，升级sql必须在headsql已可用的情况下传入
                            try
                            {
                                   // SqlCodeRead returns "" for a missing file, so a package
                                   // without one of the scripts simply skips it.
                                   SqlCodeS = LorvobexUpgrade.SqlCodeRead("/temp/" + mPackFile + "_s.sql");
                                   if (String.Compare(SqlCodeS, "") != 0)
                                          LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SqlCodeS);
 
                                   // The _d script runs only after the _s script has succeeded; if
                                   // _s throws, _d never runs and the result stays false.
                                   SqlCodeD = LorvobexUpgrade.SqlCodeRead("/temp/" + mPackFile + "_d.sql");
                                   // Each script goes to the server as one Text batch, so it must
                                   // not contain batch separators such as GO, which are client
                                   // tool commands and not T-SQL.
                                   if (String.Compare(SqlCodeD, "") != 0)
                                          LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SqlCodeD);
                                   // Reached only when both scripts ran without error; the inner
                                   // catch turns any SQL failure into false.
                                   UpdResult = true;
                            }
                            catch
                            {
                            }
                     }
                     catch (Exception errmsg)
                     {
                            // Only errors outside the inner try reach here, such as a null
                            // mPackFile.
                            HttpContext.Current.Response.Write("释放升级包" + errmsg.Message);
                            HttpContext.Current.Response.End();
                     }
 
                     return UpdResult;
 
              }
              #endregion 数据库升级
              
              #region 读取SQLCODE文本
              /// <summary>
              /// 读取SQLCODE文本
              /// </summary>
              /// <param name="SqlCodePath">SQL文件路径</param>
              /// <returns>SQLCODE</returns>
              public static string SqlCodeRead(string SqlCodePath)
              {
                     // Any failure, including a missing file, leaves the result as an empty
                     // string.
                     string readSqlcode = "";
                     try
                     {
                            // StreamReader detects a byte order mark by default, so a UTF-8 BOM at
                            // the start of the script is not passed on as text.
                            StreamReader _streamReader = null;

                            // 设置流读取器
                            _streamReader = new StreamReader(HttpContext.Current.Server.MapPath(SqlCodePath), System.Text.Encoding.GetEncoding("utf-8"));
 
                            // 读取sqlcode
                            readSqlcode = _streamReader.ReadToEnd();
 
                            // On an exception the reader is never closed here.
                            _streamReader.Close();
                     }
                     catch
                     {
                     }
                     return readSqlcode;
              }
              #endregion
              
              #region 读取XML节点的值
              /// <summary>
              /// 从xml文件中读取节点值
              /// </summary>
              /// <param name="filePath">xml文件路径</param>
              /// <param name="nodeName">节点名称</param>
              /// <returns></returns>
              public static string XmlRead(string filePath, string nodeName)
              {
                     string XmlValue = "";
                     try
                     {
                            // "ucf.upassword" splits into the root element "ucf" and its child
                            // "upassword"; only the first two segments are used, and a name
                            // without a dot throws IndexOutOfRangeException into the catch.
                            string[] xmlNa = nodeName.Split('.');
                            string xmlNodeName = xmlNa[0];
                            string xmlNodeKey = xmlNa[1];
                            XmlDocument xmldoc = new XmlDocument();

                            xmldoc.Load(HttpContext.Current.Server.MapPath(filePath));
 
                            // Called on the document, a bare name matches only the root element,
                            // so the first segment must be the root's name, for example "packfile"
                            // for an upgrade package.
                            XmlValue = xmldoc.SelectSingleNode(xmlNodeName).SelectSingleNode(xmlNodeKey).InnerText;
                     }
                     catch (Exception errmsg)
                     {
                            // A read failure writes the message and ends the whole response rather
                            // than returning an error to the caller.
                            HttpContext.Current.Response.Write("读取XML出错<br/>" + errmsg.Message);
                            HttpContext.Current.Response.End();
                     }
                     return XmlValue;
              }
              #endregion
              
              #region 更新XML节点的值
              /// <summary>
              /// 更新XML节点的值
              /// </summary>
              /// <param name="filePath">XML文件路径</param>
              /// <param name="nodeName">XML节点名称</param>
              /// <param name="nodeValue">XML节点新值</param>
              public static void XmlUpdate(string filePath, string nodeName, string nodeValue)
              {
                     try
                     {
                            // The dotted name is split the same way as in XmlRead, so
                            // "ucf.cversion" addresses the cversion child of the ucf root.
                            string[] xmlNa = nodeName.Split('.');
                            string xmlNodeName = xmlNa[0];
                            string xmlNodeKey = xmlNa[1];
                            XmlDocument xmldoc = new XmlDocument();

                            xmldoc.Load(HttpContext.Current.Server.MapPath(filePath));
                            // Setting InnerText replaces all of the node's existing children with
                            // a single text node.
                            xmldoc.SelectSingleNode(xmlNodeName).SelectSingleNode(xmlNodeKey).InnerText = nodeValue;
                            // The whole document is rewritten to the same file, which needs write
                            // access to it; Button1_Click uses this to store the new version after
                            // a successful upgrade.
                            xmldoc.Save(HttpContext.Current.Server.MapPath(filePath));
                     }
                     catch (Exception errmsg)
                     {
                            HttpContext.Current.Response.Write("保存XML出错<br/>" + errmsg.Message);
                            HttpContext.Current.Response.End();
                     }
 
              }
              #endregion
       }
       #endregion
}
namespace Lorvobex.Upgrade
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    /// <summary>
    /// IRequiresSessionState gives the page read and write access to session state.
    /// </summary>
    public class Upgrade : System.Web.UI.Page, IRequiresSessionState {
        
           /// <summary>
           /// The cast throws if the configured profile object is not a DefaultProfile.
           /// </summary>
           protected DefaultProfile Profile {
                  get {
                         return (DefaultProfile)this.Context.Profile;
                  }
           }
            
           /// <summary>
           /// The new modifier hides the inherited ApplicationInstance and returns the current
           /// context's application object.
           /// </summary>
           protected new global::System.Web.HttpApplication ApplicationInstance {
                  get {
                         return this.Context.ApplicationInstance;
                  }
           }
            
           /// <summary>
           /// ASP.NET binds these protected fields to the controls in the page markup with the same
           /// IDs.
           /// </summary>
           protected global::System.Web.UI.WebControls.TextBox upass;
            
           protected global::System.Web.UI.HtmlControls.HtmlTableCell up_show;
            
           protected global::System.Web.UI.WebControls.Button Button1;
            
           protected global::System.Web.UI.HtmlControls.HtmlForm form1;
           protected void Page_Load(object sender, EventArgs e) {
                     
              } 

              //开始升级

              protected void Button1_Click(object sender, EventArgs e)
              {
                     // String.Compare returns 0 only for equal text; the comparison is
                     // case-sensitive and culture-aware.
                     string upassword = upass.Text;
                     string psd = LorvobexUpgrade.XmlRead("/xml/upgrade.config", "ucf.upassword");
                     if (String.Compare(upassword, psd) == 0)
                     {
                            // The controls are hidden so that the page rendered after the upgrade
                            // no longer offers the form.
                            upass.Visible = false;
                            Button1.Visible = false;
                            // bar_init must run before any bar_set, because it writes the
                            // SetPorgressBar function that the later script blocks call.
                            bar_init();

                            string cproduct;
                            string cversion;
                            string CProPackName;
                            string ccpacknum;

                            //获取当前产品内部代码
                            cproduct = LorvobexUpgrade.XmlRead("/xml/upgrade.config", "ucf.cproduct");
                            //获取当前产品版本
                            cversion = LorvobexUpgrade.XmlRead("/xml/upgrade.config", "ucf.cversion");

                            // Example: product "abc" and version "1.2" give "abc_1.2", which
                            // GetPackFile compares as the "abc_12" prefix for local files.
                            CProPackName = cproduct + "_" + cversion;
                            
                            //获取当前可升级的更新包文件名(首先从本地temp目录中查找，如果没有则进行外部搜索)
                            bar_set("正获取升级相关信息......");
 
                            ccpacknum = LorvobexUpgrade.GetPackFile(CProPackName);
                            // An empty result means neither the local folder nor the remote list
                            // held a package for this version.
                            if (String.Compare(ccpacknum, "") != 0)
                            {
                                   //判断升级包的来源
                                   int PackResoucre = 0;
                                   string PackFileName = "";
                                   try
                                   {
                                          // "1|abc_12_13.tpack" gives source 1 and name
                                          // "abc_12_13.tpack"; a malformed value leaves the
                                          // defaults 0 and "".
                                          PackResoucre = Convert.ToInt32(ccpacknum.Split('|')[0]);
                                          PackFileName = ccpacknum.Split('|')[1];
                                   }
                                   catch
                                   {
                                   }
                                   // 如果是外联获取的更新包，那么下载
                                   if (PackResoucre == 0)
                                   {
                                          //下载升级包到本地/temp目录下
                                          bar_set("正进行联网下载升级包......");
                                          // A successful download changes the source to 1, so the
                                          // same local branch below processes the file just saved
                                          // to /temp.
                                          if (LorvobexUpgrade.PackDown("http://updates.example/UpdatePack/" + PackFileName) == 1)
                                          {
                                                 PackResoucre = 1;
                                          }
                                          else
                                          {
                                                 bar_set("升级包下载失败！");
                                                 upass.Visible = false;
                                                 Button1.Visible = false;
                                          }
                                   }
                                   // 检查升级包
                                   // 只有在Resource值为1时才进行后续操作
                                   if (PackResoucre == 1)
                                   {
                                          bar_set("正检查升级包信息......");
                                          // These three reads load the package XML that
                                          // PackRelease later loads again; a read failure ends the
                                          // response through XmlRead.
                                          string mpid = LorvobexUpgrade.XmlRead("/temp/" + PackFileName, "packfile.pid");      //升级包信息内的产品代码
                                          string mfid = LorvobexUpgrade.XmlRead("/temp/" + PackFileName, "packfile.fid");      //升级包信息内的当前版本
                                          string mtid = LorvobexUpgrade.XmlRead("/temp/" + PackFileName, "packfile.tid");      //升级包信息内的新版本
                                          // The non-short-circuit & always evaluates both
                                          // comparisons but gives the same result as &&; the
                                          // package must be built for the current product and the
                                          // current version, otherwise the flow stops after the
                                          // last progress message.
                                          if ((String.Compare(mpid, cproduct) == 0) & (String.Compare(mfid, cversion) == 0))
                                          {
                                                 bar_set("正在释放升级包......");
                                                 // 释放升级包
                                                 if (LorvobexUpgrade.PackRelease("/temp/" + PackFileName))
                                                 {
                                                        // By this point the package files are already
                                                        // written, so a later database failure leaves the
                                                        // new files in place.
                                                        bar_set("正在升级数据库......");
                                                        // 升级数据库
                                                        if (LorvobexUpgrade.UpDataDb(PackFileName))
                                                        {
                                                               // 更新当前信息
                                                               bar_set("正在更新升级后的信息......");
                                                               // The stored version advances only after the
                                                               // database step succeeds, so a failure leaves
                                                               // cversion unchanged.
                                                               LorvobexUpgrade.XmlUpdate("/xml/upgrade.config", "ucf.cversion", mtid);
                                                               bar_set("已成功升级到：<font color=\"#ff0000\">" + mtid + "</font>");
                                                        }
                                                        else
                                                        {
                                                               bar_set("数据库升级失败！");
                                                        }
                                                        // The form is hidden once release has succeeded,
                                                        // whether or not the database step did.
                                                        upass.Visible = false;
                                                        Button1.Visible = false;
                                                 }
 
                                          }
                                   }
 
                            }
                            else
                            {
                                   // This text is rendered with the page, after the progress
                                   // document that bar_init has already sent.
                                   up_show.InnerHtml = "没有可升级的更新包！";
                                   upass.Visible = false;
                                   Button1.Visible = false;
                                   return;
                            }
                     }
                     else
                     {
                            // A wrong password produces only a browser alert and a redirect to the
                            // site root; nothing in the upgrade runs.
                            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，升级认证失败！\\n');window.location.href='/';</script>");
                     }
              }
              
              
              //升级页面_初始化
              private void bar_init()
              {
                     // Builds a complete HTML document whose showNotice div holds the current
                     // progress text.
                     string bar_html = "";
                     bar_html += "<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
                     bar_html += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
                     bar_html += "<head>";
                     bar_html += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />";
                     bar_html += "<title>the upgrade progress</title>";
                     bar_html += "<script type=\"text/javascript\">";
                     // SetPorgressBar assigns innerHTML, so the markup that Button1_Click passes
                     // for the success message is rendered rather than shown as text.
                     bar_html += "function SetPorgressBar(tips){document.getElementById(\"showNotice\").innerHTML = tips;}";
                     bar_html += "</script>";
                     bar_html += "</head>";
                     bar_html += "<body>";
                     bar_html += "<div id=\"showNotice\" style=\"width:339px;height:30px;color:#000000; margin:auto;margin-top:139px;\">wait...</div>";
                     bar_html += "</body>";
                     bar_html += "</html>";
                     Response.Write(bar_html);
                     // Flushing sends the document at once, so the browser shows it while the slow
                     // download, release and database steps are still running.
                     Response.Flush();
              }


              //升级页面_进度调整
              private void bar_set(string tipsStr)
              {

                     // Each call appends a script block that replaces the text in showNotice; the
                     // message is placed inside a single-quoted JavaScript string.
                     Response.Write("<script>SetPorgressBar('" + tipsStr + "'); </script>");
                     Response.Flush();
              }
       }
}
