/*
 * Supports an ASP.NET admin area. It tracks failed logins per user name and client IP, records a
 * successful login in cookies and database tables, and issues and checks a random per-session
 * token. It also builds HTML fragments for the admin, backup, theme and template pages. Most
 * methods reach the request through HttpContext.Current and run SQL through LorvobexSqlHelper with
 * the shared connection string; on an exception they write a short code and the message, then end
 * the response. Themes travel as XML packages: ThemeCreate base64-encodes every file of a theme
 * folder, and ThemeRelease writes them back under /theme/<id>/.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.Caching;
using System.Web.UI;
using System.IO;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
namespace Lorvobex.Group{public class LorvobexSystem{public LorvobexSystem(){}

private static SqlParameter[] UserParams(string mUserName,params SqlParameter[] mMore)
{SqlParameter[] xParams=new SqlParameter[2+mMore.Length];
xParams[0]=new SqlParameter("@UserName",(object)mUserName??"");
xParams[1]=new SqlParameter("@LoginIP",(object)LorvobexFunction.GetClientIP()??"");
mMore.CopyTo(xParams,2);
return xParams;}

public static int LoginFailNum(string mUserName)
{int returnID=0;
try{
string mySql="select * from [Lorvobex_UFails] where [UserName]=@UserName and [LoginIP]=@LoginIP";
// The fail row is keyed on the pair of user name and client IP, so the same user from two
// addresses has two separate counts.
SqlDataReader dr=LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString,CommandType.Text,mySql,UserParams(mUserName));
if(dr.Read()){
// If the value TimeDiffer returns for now against the stored LoginTime exceeds 6900, only the
// stored time is refreshed and 0 is returned. The stored FailNum is left as it is.
int xFmt=LorvobexFunction.TimeDiffer(System.DateTime.Now,(System.DateTime)dr["LoginTime"]);
if(xFmt>6900){
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_UFails] set [LoginTime]=@LoginTime where [UserName]=@UserName and [LoginIP]=@LoginIP",UserParams(mUserName,new SqlParameter("@LoginTime",DateTime.Now)));
}else{
returnID=Convert.ToInt32(dr["FailNum"].ToString());
}}else{
// This is the first attempt for this name and IP pair, so a row starting at FailNum 0 is created
// and the method returns 0.
string mySql1="insert into [Lorvobex_UFails]([UserName],[LoginIP],[LoginTime],[FailNum])  values(@UserName,@LoginIP,@LoginTime,0)";
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,mySql1,UserParams(mUserName,new SqlParameter("@LoginTime",DateTime.Now)));
}
dr.Close();dr.Dispose();
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_A01"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return returnID;
}

/// <summary>
/// Writes mFailNum+1 rather than incrementing in SQL, so the caller should pass the count
/// LoginFailNum just returned; for example, 2 is stored as 3. If no row exists for the pair, the
/// update changes nothing.
/// </summary>
public static void LoginFailAdd(string mUserName,int mFailNum)
{
try{
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_UFails] set [FailNum]=@FailNum where [UserName]=@UserName and [LoginIP]=@LoginIP",UserParams(mUserName,new SqlParameter("@FailNum",mFailNum+1)));
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_A02"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
}

/// <summary>
/// Runs four steps in order, each in its own try: the identity cookie, the remember-me cookie, the
/// user's last IP and time, and the online list together with the fail-count reset. A failure in
/// any step ends the response with Sys_A03, so the later steps do not run.
/// </summary>
public static void LoginSuccess(int mUserID,string mUserName,bool isRem)
{
try{
System.Web.HttpCookie tUserCookie=new System.Web.HttpCookie("tUser");
tUserCookie["tUserID"]=LorvobexFunction.OutputText(mUserID.ToString());
tUserCookie["tUserName"]=LorvobexFunction.OutputText(mUserName);
// Stores the current session ID next to the user ID and name. The whole tUser cookie expires after
// one day.
tUserCookie["tSessionID"]=HttpContext.Current.Session.SessionID.ToString();
tUserCookie.Expires=DateTime.Now.AddDays(1);
HttpContext.Current.Response.Cookies.Add(tUserCookie);}catch(Exception ex){HttpContext.Current.Response.Write("Sys_A03"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}

try{
// When remember-me is checked, the name is kept for 365 days. Otherwise the existing cookie is
// given an expiry of now, which tells the browser to discard it.
if(isRem){HttpCookie cookies1=new HttpCookie("remUserName");
cookies1.Value=LorvobexFunction.OutputText(mUserName);
cookies1.Expires=DateTime.Now.AddDays(365);
HttpContext.Current.Response.Cookies.Add(cookies1);}else{HttpContext.Current.Response.Cookies["remUserName"].Expires=DateTime.Now.AddDays(0);}
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_A03"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}

try{
//更新用户属性
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_Users] set [LoginIP]=@LoginIP,[LoginTime]=@LoginTime where [UserName]=@UserName",UserParams(mUserName,new SqlParameter("@LoginTime",DateTime.Now)));
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_A03"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}

try{
//在线列表
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"delete from [Lorvobex_UOnlines] where [UserName]=@UserName",UserParams(mUserName));
// After the new online row is written, FailNum for this name and IP is set back to 0, so a later
// LoginFailNum starts again from zero.
string mySql="insert into [Lorvobex_UOnlines]([UserName],[OSessionID],[LoginIP],[LoginTime],[UpdateTime])  values(@UserName,@OSessionID,@LoginIP,@LoginTime,@UpdateTime)";
//在线列表
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,mySql,UserParams(mUserName,new SqlParameter("@OSessionID",HttpContext.Current.Session.SessionID.ToString()),new SqlParameter("@LoginTime",DateTime.Now),new SqlParameter("@UpdateTime",DateTime.Now)));
//清空FailNum[FailNum]
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_UFails] set [FailNum]=0  where [UserName]=@UserName and [LoginIP]=@LoginIP",UserParams(mUserName));
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_A03"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
}

/// <summary>
/// Turns 16 random bytes into hex. BitConverter gives "AB-CD-…", and removing the dashes and
/// lowercasing leaves 32 characters. The value is kept in the SecurityID cookie for one day and
/// returned so the caller can pass it as ?id=, which security_main compares against the cookie. The
/// result is empty only if an exception occurred.
/// </summary>
public static string LoginSecurityID()
{String mID="";
try{
byte[] xBytes=new byte[16];
using(RNGCryptoServiceProvider xSec=new RNGCryptoServiceProvider()){xSec.GetBytes(xBytes);}
mID=BitConverter.ToString(xBytes).Replace("-","");
mID=mID.ToLower();
HttpCookie cookies=new HttpCookie("SecurityID");
cookies.Value=mID;
cookies.Expires=DateTime.Now.AddDays(1);
HttpContext.Current.Response.Cookies.Add(cookies);
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_A04"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return mID;}

/// <summary>
/// Lets the request continue only when the id parameter exists, both the tUser and SecurityID
/// cookies exist, id equals the cookie value, and id is 32 characters long. Any failed check, or
/// any exception, writes an alert script that redirects to Default.aspx and ends the response.
/// </summary>
public static void security_main()
{
try{if(HttpContext.Current.Request["id"]==null){HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");HttpContext.Current.Response.End();}
else{
if(HttpContext.Current.Request.Cookies["tUser"]==null){HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");HttpContext.Current.Response.End();}
if(HttpContext.Current.Request.Cookies["SecurityID"]==null){HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");HttpContext.Current.Response.End();}
String xSecI=HttpContext.Current.Request["id"].ToString();
// String.Compare is case-sensitive, so an id in upper case does not match the lowercase token from
// LoginSecurityID.
if(String.Compare(xSecI,HttpContext.Current.Request.Cookies["SecurityID"].Value.ToString())!=0){HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");HttpContext.Current.Response.End();}
if(xSecI.Length!=32){HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");HttpContext.Current.Response.End();}
}
}catch{HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");HttpContext.Current.Response.End();}}

/// <summary>
/// Checks only that both cookies exist, without comparing an id. The redirect goes one folder up,
/// to ../Default.aspx.
/// </summary>
public static void security_ifrm()
{
try{if(HttpContext.Current.Request.Cookies["tUser"]==null){HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='../Default.aspx';</script>");HttpContext.Current.Response.End();}
if(HttpContext.Current.Request.Cookies["SecurityID"]==null){HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='../Default.aspx';</script>");HttpContext.Current.Response.End();}
}catch{HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='../Default.aspx';</script>");HttpContext.Current.Response.End();}}

/// <summary>
/// Builds the administrator table ordered by AdminID. Rows with IsSystem equal to 1 are shown
/// disabled, with plain-text action labels. Every other row gets delete and password-reset links
/// that call tRedirect with ?delID= or ?defaultID= and the AdminID.
/// </summary>
public static String AdminData()
{
String returnStr="";
try{
returnStr+="<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
returnStr+="<tr>";
returnStr+="<td class=\"t_title\" >登录邮箱</td>";
returnStr+="<td class=\"t_title\" >最后登录IP</td>";
returnStr+="<td class=\"t_title\" >最后登录时间</td>";
returnStr+="<td class=\"t_title\" >操作</td>";
returnStr+="</tr>";
String mySql="SELECT  * FROM [Qwx_Admin]  ORDER BY [AdminID]";
SqlDataReader dr=LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString,CommandType.Text,mySql,null);
while(dr.Read()){
if(Convert.ToInt32(dr["IsSystem"].ToString())==1){
returnStr+="<tr  onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\">";
returnStr+="<td class=\"t_row\" disabled=\"disabled\" >"+dr["AdminName"]+"</td>";
returnStr+="<td class=\"t_row\" disabled=\"disabled\" >"+dr["LoginIP"]+"</td>";
returnStr+="<td class=\"t_row\" disabled=\"disabled\" >"+dr["LoginTime"]+"</td>";
returnStr+="<td class=\"t_row\" >\n";
//删除
returnStr+="<span  disabled=\"disabled\">[删除]</span>&nbsp;&nbsp;\n";
returnStr+="<span  disabled=\"disabled\">[初始密码]</span>\n";
returnStr+="</td>\n";
returnStr+="</tr>";
}else{
returnStr+="<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >";
returnStr+="<td class=\"t_row\" >"+dr["AdminName"]+"</td>";
returnStr+="<td class=\"t_row\" >"+dr["LoginIP"]+"</td>";
returnStr+="<td class=\"t_row\" >"+dr["LoginTime"]+"</td>";
returnStr+="<td class=\"t_row\" onClick=\"javascript:td_chkRow(this,'"+dr["AdminID"].ToString()+"');\">\n";
//删除
returnStr+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delID="+dr["AdminID"].ToString()+"');return false;\" title=\"删除后无法恢复\">删除</a>]&nbsp;&nbsp;\n";
//密码初始化
returnStr+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?defaultID="+dr["AdminID"].ToString()+"');return false;\" title=\"初始密码为123456\" >初始密码</a>]\n";
returnStr+="</td>\n";
returnStr+="</tr>";}}dr.Close();dr.Dispose();
returnStr+="</table>";
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_C01"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return returnStr;
}

/// <summary>
/// Allows one backup per day. If Qwx_Databases already has a row named with today's yyyy-MM-dd, it
/// returns false and takes no backup. Otherwise it inserts that row and then runs BACKUP DATABASE
/// to /backup/yyyyMMdd.bak, mapped to a physical path.
/// </summary>
public static Boolean DatabaseBackup()
{Boolean returnID=true;
try{LorvobexFunction.FolderCreat("/backup/");
// The database name comes from the BaseConfig.DbName entry of /xml/dbconfig.config, and /backup/
// is created first if needed.
String mDBName=LorvobexFunction.XMLRead("/xml/dbconfig.config","BaseConfig.DbName").ToString();
String mPath="/backup/";
String mDBPath=mPath+System.DateTime.Now.ToString("yyyyMMdd")+".bak";
String mySql="use master backup database ["+mDBName+"] to disk='"+HttpContext.Current.Server.MapPath(mDBPath)+"'";
SqlDataReader dr=LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"select * from [Qwx_Databases] where [DbName]='"+System.DateTime.Now.ToString("yyyy-MM-dd")+"'",null);
if(dr.Read()){returnID=false;}else{LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"insert into [Qwx_Databases](DbName,DbPath,AddTime) values('"+System.DateTime.Now.ToString("yyyy-MM-dd")+"','"+mDBPath+"','"+System.DateTime.Now+"')",null);
// The record is inserted before the backup command runs, so a failed backup still leaves today's
// row, and a second attempt that day returns false. ClearAllPools empties all SqlClient connection
// pools before the backup.
SqlConnection.ClearAllPools();LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,mySql,null);}
dr.Close();dr.Dispose();
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_D01"+"<br/>"+ex.Message);HttpContext.Current.Response.End();returnID=false;}
return returnID;
}

/// <summary>
/// Lists backups with the highest DbID first. Each row has a delete link (?delID=) and a download
/// link that passes the stored virtual DbPath to /common/LoadFile.aspx.
/// </summary>
public static String DatabaseData()
{String returnStr="";
try{
returnStr+="<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">\n";
returnStr+="<tr>\n";
returnStr+="<td class=\"s_title\" >文件名</td>\n";
returnStr+="<td class=\"s_title\" >创建日期</td>\n";
returnStr+="<td class=\"s_title\">操作</td>\n";
returnStr+="</tr>\n";
SqlDataReader dr=LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"select * from [Qwx_Databases] order by [DbID] DESC",null);
while(dr.Read()){
returnStr+="<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >\n";
returnStr+="<td class=\"s_row\">"+dr["DbName"].ToString()+"</td>\n";
// AddTime is parsed from its string form and printed with the "G" format, which is the current
// culture's short date plus long time.
returnStr+="<td class=\"s_row\" >"+string.Format("{0:G}",Convert.ToDateTime(dr["AddTime"].ToString()))+"</td>\n";
returnStr+="<td class=\"s_row\" >\n";
//删除
returnStr+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?delID="+dr["DbID"].ToString()+"');return false;\" >删除</a>";
//下载
returnStr+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('/common/LoadFile.aspx?filePath="+dr["DbPath"].ToString()+"');return false;\" >下载</a>";
returnStr+="</td>\n";
returnStr+="</tr>\n";
}
dr.Close();dr.Dispose();
returnStr+="</table>\n";
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_D02"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return returnStr;
}

/// <summary>
/// Deletes the backup file only when a record exists, then deletes the record by DbID either way.
/// Because mDbID is an Int32, the concatenated SQL can only contain a number.
/// </summary>
public static void DatabaseDel(Int32 mDbID)
{
try{SqlDataReader dr=LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"select * from [Qwx_Databases] where [DbID]="+mDbID,null);
if(dr.Read()){LorvobexFunction.FileDelete(dr["DbPath"].ToString());}
dr.Close();dr.Dispose();
LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"delete from [Qwx_Databases]  where [DbID]="+mDbID,null);
}catch(Exception ex){HttpContext.Current.Response.Write("Sys_D03"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
}

/// <summary>
/// Takes a virtual path and writes the content as UTF-8, overwriting any existing file. The folder
/// is everything before the last "/", so "/temp/a.gzt" creates "/temp" if it is missing. The folder
/// step sits outside the try, so its errors reach the caller.
/// </summary>
public static void FileCreate(string mFileContent,string mFilePath)
{
String mFolder=mFilePath.Substring(0,mFilePath.LastIndexOf("/"));
if(!Directory.Exists(HttpContext.Current.Server.MapPath(mFolder)))
{Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mFolder));}
try{StreamWriter mySw=null;
mySw=new StreamWriter(HttpContext.Current.Server.MapPath(mFilePath),false,System.Text.Encoding.GetEncoding("utf-8"));
mySw.Write(mFileContent);
mySw.Flush();
mySw.Close();
}catch(Exception ex){HttpContext.Current.Response.Write("T04"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
}

/// <summary>
/// Takes a physical path and returns every file under it once. All .txt files come first, then
/// every other file whose FullName is not already in the list.
/// </summary>
public static System.IO.FileInfo[] GetFilelist(string filePath)
{DirectoryInfo folder=new DirectoryInfo(filePath);
System.IO.FileInfo[] dirInfo=folder.GetFiles("*.txt",SearchOption.AllDirectories);
AddNewArray<System.IO.FileInfo>(ref dirInfo,Array.FindAll(folder.GetFiles("*.*",SearchOption.AllDirectories),f=>!Array.Exists(dirInfo,t=>t.FullName==f.FullName)));
return dirInfo;}

/// <summary>
/// Replaces A with a new array holding A's items followed by B's. ref lets the caller's variable
/// see the larger array, for example lengths 2 and 3 giving 5.
/// </summary>
static void AddNewArray<T>(ref T[] A,T[] B)
{
T[] tempT=(T[])A.Clone();
A=new T[tempT.GetLength(0)+B.GetLength(0)];
for(int i=0;i<tempT.GetLength(0);i++){A[i]=tempT[i];}
for(int j=0;j<B.GetLength(0);j++){A[j+tempT.GetLength(0)]=B[j];}}

/// <summary>
/// Reads a whole file, given by physical path, into a buffer sized from its length and returns it
/// as base64. A file longer than Int32.MaxValue bytes makes Convert.ToInt32 throw.
/// </summary>
public static string FileToBinary(string FilePath)
{FileStream fs=new FileStream(FilePath,FileMode.Open,FileAccess.Read);
int l=Convert.ToInt32(fs.Length);
byte[] myData=new byte[l];
BinaryReader br=new BinaryReader(fs);
int i;
for(i=0;i<l;i++){br.Read(myData,0,l);}
string returnStr=Convert.ToBase64String(myData);
br.Close();
fs.Close();
return returnStr;
}

/// <summary>
/// Is the counterpart of FileToBinary and takes a virtual path. It creates the folder before the
/// last "/", decodes the base64 text, and overwrites any existing file through FileMode.Create.
/// </summary>
public static void BinaryToFile(String path,String Binary)
{
string mFolder=path.Substring(0,path.LastIndexOf("/"));
if(!Directory.Exists(HttpContext.Current.Server.MapPath(mFolder)))
{Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mFolder));}
path=HttpContext.Current.Server.MapPath(path);
FileStream fs=new FileStream(path,FileMode.Create,FileAccess.Write);   
BinaryWriter br=new BinaryWriter(fs);  
br.Write(Convert.FromBase64String(Binary));  
br.Close();   
fs.Close(); 
}

/// <summary>
/// Renders one block per subfolder of /theme/, using the name, website and author from that
/// folder's theme.xml. The block whose "/theme/&lt;folder&gt;/" path equals ThemePath in
/// /xml/webconfig.config is marked enabled and gets export and edit links. The others get delete
/// and enable links. A folder without theme.xml throws, and the catch ends the response with T01.
/// </summary>
public static String ThemeList()
{String returnStr="";
try{
string mBaseDir="/theme/"; 
String ThemePath=LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.ThemePath");
DirectoryInfo myDir=new DirectoryInfo(HttpContext.Current.Server.MapPath(mBaseDir));
System.IO.FileInfo[] myFiles=myDir.GetFiles();
DirectoryInfo[] myDirectory=myDir.GetDirectories();
foreach(DirectoryInfo d in myDirectory) 
{ 
  string mDir=mBaseDir+d.Name.ToString()+"/";
  XmlDocument xDoc=new XmlDocument();
  // Setting XmlResolver to null stops the document from resolving external DTDs or entities while
  // it loads.
  xDoc.XmlResolver=null;
  xDoc.Load(HttpContext.Current.Server.MapPath(mDir+"theme.xml"));
  System.Xml.XmlNodeList xNodeList=xDoc.SelectNodes("/qtheme");
  System.Xml.XmlNode xNode=xNodeList[0];
  // This is an exact string match, so ThemePath must carry the same leading and trailing slashes,
  // as in "/theme/abc/".
  if(String.Compare(mDir,ThemePath)==0){   
  returnStr+="<div class=\"themeb\">\r\n";
  returnStr+="<img src=\""+mDir+"screenshot.png\"  />\r\n";
  returnStr+="<h3>"+xNode["name"].InnerText.ToString()+"</h3>\r\n";
  returnStr+="<div class=\"author\">作者：<a href=\""+xNode["website"].InnerText.ToString()+"\" target=\"_blank\">"+xNode["author"].InnerText.ToString()+"</a></div>\r\n";
  returnStr+="<div class=\"links\">\r\n";
  returnStr+="<ul>\r\n";
  returnStr+="<li><span>&radic;已启用</span></li>\r\n";
  returnStr+="<li><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?export=true');\" >导出主题</a></li>\r\n";
  returnStr+="<li><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('ThemeInfo.aspx?tPath="+mDir+"');\" >编辑信息</a></li>\r\n";
  returnStr+="<li class=\"lastli\"><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateShow.aspx?tPath="+mDir+"');\" >编辑模板</a></li>\r\n";
  returnStr+="</ul>\r\n";
  returnStr+="</div>\r\n";
  returnStr+="</div>\r\n";
  }else{
  returnStr+="<div class=\"themeb\">\r\n";
  returnStr+="<img src=\""+mDir+"screenshot.png\"  />\r\n";
  returnStr+="<h3>"+xNode["name"].InnerText.ToString()+"</h3>\r\n";
  returnStr+="<div class=\"author\">作者：<a href=\""+xNode["website"].InnerText.ToString()+"\" target=\"_blank\">"+xNode["author"].InnerText.ToString()+"</a></div>\r\n";
  returnStr+="<div class=\"links\">\r\n";
  returnStr+="<ul>\r\n";
  returnStr+="<li><a  href=\"javascript:igoto();\" onclick=\"javascript:itip( '确认删除吗','?delThemePath="+mDir+"');\" class=\"del\">删除</a></li>\r\n";
  returnStr+="<li class=\"lastli\"><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?qThemePath="+mDir+"');\">启用</a></li>\r\n";
  returnStr+="</ul>\r\n";
  returnStr+="</div>\r\n";
  returnStr+="</div>\r\n";  
  }
}
}catch(Exception ex){HttpContext.Current.Response.Write("T01"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return returnStr;}

/// <summary>
/// Packages a theme. It writes an XML themefile containing the id from qtheme.id, plus one tfile
/// per file holding the relative path and the base64 content. The package is written to
/// /temp/gzt_down_&lt;32 hex&gt;.gzt, and the method returns that virtual path.
/// </summary>
public static String ThemeCreate(String mThemePath)
{String returnStr="";
try{
String ThemeID=LorvobexFunction.XMLRead(mThemePath+"theme.xml","qtheme.id");
String strFile="";
System.IO.FileInfo[] myFiles=GetFilelist(HttpContext.Current.Server.MapPath(mThemePath));
strFile+="<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
strFile+="<themefile>\r\n";
strFile+="<id>"+ThemeID+"</id>\r\n";
foreach(System.IO.FileInfo f in myFiles) 
{ 
  String myF=f.FullName.ToString();
  myF=myF.Replace("\\","/");
  // Cuts everything up to the last "/<id>/", which expects the theme folder to be named after its
  // id. For example, ".../theme/abc/css/a.css" with id "abc" starts after index+2+3 and gives
  // "css/a.css".
  myF=myF.Substring(myF.LastIndexOf("/"+ThemeID+"/")+2+ThemeID.Length,myF.Length-myF.LastIndexOf("/"+ThemeID+"/")-2-ThemeID.Length);
  strFile+="<tfile>\r\n";
  strFile+="<tpath>"+myF+"</tpath>\r\n";
  strFile+="<tcontent>"+FileToBinary(HttpContext.Current.Server.MapPath(mThemePath+myF))+"</tcontent>\r\n";
  strFile+="</tfile>\r\n";
}
strFile+="</themefile>\r\n";
String mFile="/temp/gzt_down_";
mFile=mFile+Guid.NewGuid().ToString().Replace("-","")+".gzt";
// Clearing /temp/ removes earlier packages before FileCreate recreates the folder and writes this
// one.
LorvobexFunction.FolderDelete("/temp/");
FileCreate(strFile,mFile);
returnStr=mFile;}catch(Exception ex){HttpContext.Current.Response.Write("T02"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return returnStr;
}

/// <summary>
/// Unpacks a package made by ThemeCreate into /theme/&lt;id&gt;/. The id folder must lie inside
/// /theme/ and must not contain /theme/ itself. Each tpath must resolve inside the theme's folder
/// before it is written. The first failing check throws, files already written stay in place, and
/// true is returned only when every file is written.
/// </summary>
public static Boolean ThemeRelease(String mPackPath)
{Boolean returnID=false;
try{XmlDocument xDoc=new XmlDocument();
xDoc.XmlResolver=null;
xDoc.Load(HttpContext.Current.Server.MapPath(mPackPath));
// The id is read again through XMLRead on the same virtual path, separately from the already
// loaded xDoc.
String ThemeFileID=LorvobexFunction.XMLRead(mPackPath,"themefile.id");
//主题文件只能写在/theme/下该主题自己的目录中
if(!LorvobexFunction.IsInFolder("/theme/"+ThemeFileID+"/","/theme/")||LorvobexFunction.IsInFolder("/theme/","/theme/"+ThemeFileID+"/")){throw new Exception("主题编号错误");}
System.Xml.XmlNodeList xNodeList=xDoc.SelectNodes("/themefile/tfile");
foreach(System.Xml.XmlNode xNode in xNodeList){  
  if(!LorvobexFunction.IsInFolder("/theme/"+ThemeFileID+"/"+xNode["tpath"].InnerText,"/theme/"+ThemeFileID+"/")){throw new Exception("主题文件路径错误");}
  BinaryToFile("/theme/"+ThemeFileID+"/"+xNode["tpath"].InnerText,xNode["tcontent"].InnerText.ToString());
}returnID=true;}catch(Exception ex){HttpContext.Current.Response.Write("T03"+"<br/>"+ex.Message);HttpContext.Current.Response.End();returnID=false;}
return returnID;}

/// <summary>
/// myDir is a virtual folder that should end in "/", because file names are appended to it
/// directly. The method lists its top-level *.html files and then the CSS rows from GetCss for all
/// subfolders. Each edit link opens TemplateModify.aspx with the file's virtual path.
/// </summary>
public static String TemplateList(String myDir)
{
String returnStr="";
try{
DirectoryInfo theFloder=new DirectoryInfo(HttpContext.Current.Server.MapPath(myDir));  
System.IO.FileInfo[] myFiles=theFloder.GetFiles("*.html");
returnStr+="<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">\r\n";
returnStr+="<tr>";
returnStr+="<td class=\"s_title\" >文件名称</td>";
returnStr+="<td class=\"s_title\" >文件大小</td>";
returnStr+="<td class=\"s_title\" >修改时间</td>";
returnStr+="<td class=\"s_title\" >操作</td>";
returnStr+="</tr>\r\n";
foreach(System.IO.FileInfo f in myFiles) 
{ 
  returnStr+="<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
  returnStr+="<td class=\"s_row\"><img src=\"../skin/html.gif\" width=\"16\" height=\"16\" align=\"absmiddle\" />&nbsp;<a href=\""+myDir+f.Name.ToString()+"\" target=\"_blank\">"+myDir+f.Name.ToString()+"</a></td>\n";
  returnStr+="<td class=\"s_row\">"+LorvobexFunction.FeileSizeFormat(Convert.ToDouble(f.Length.ToString()))+"</td>\n";
  returnStr+="<td class=\"s_row\">"+f.LastWriteTime+"</td>\n";
  returnStr+="<td class=\"s_row\" >";
  returnStr+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateModify.aspx?tPath="+myDir+f.Name.ToString()+"');return false;\" >编辑</a>";
  returnStr+="</td>";
  returnStr+="</tr>\r\n";
  
}
returnStr+=GetCss("",theFloder,myDir);
returnStr+="</table>\r\n";

}catch(Exception ex){HttpContext.Current.Response.Write("T04"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return returnStr;
}

/// <summary>
/// Recurses depth first, so CSS rows from subfolders come before the folder's own files. The
/// virtual folder is cut from the first occurrence of mDir in the physical path. For example,
/// "D:/site/theme/abc/css" with mDir "/theme/abc/" gives "/theme/abc/css/".
/// </summary>
private static String GetCss(String returnStr,DirectoryInfo mFolder,String mDir)
{
foreach(DirectoryInfo d in mFolder.GetDirectories()) 
{ 
  returnStr+=GetCss("",d,mDir);
}
foreach(System.IO.FileInfo f in mFolder.GetFiles("*.css")) 
{ 
  String mDirTmp=mFolder.FullName.ToString().Replace("\\","/");
  mDirTmp=mDirTmp.Substring(mDirTmp.IndexOf(mDir),mDirTmp.Length-mDirTmp.IndexOf(mDir))+"/";
  returnStr+="<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
  returnStr+="<td class=\"s_row\"><img src=\"../skin/css.gif\" width=\"16\" height=\"16\" align=\"absmiddle\" />&nbsp;<a href=\""+mDirTmp+f.Name.ToString()+"\" target=\"_blank\">"+mDirTmp+f.Name.ToString()+"</a></td>\n";
  returnStr+="<td class=\"s_row\">"+LorvobexFunction.FeileSizeFormat(Convert.ToDouble(f.Length.ToString()))+"</td>\n";
  returnStr+="<td class=\"s_row\">"+f.LastWriteTime+"</td>\n";
  returnStr+="<td class=\"s_row\" >";
  returnStr+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateModify.aspx?tPath="+mDirTmp+f.Name.ToString()+"');return false;\" >编辑</a>";
  returnStr+="</td>";
  returnStr+="</tr>\r\n";
}
return returnStr;}

/// <summary>
/// Returns the whole template, given by virtual path, as UTF-8 text. On failure it writes T05 and
/// ends the response.
/// </summary>
public static String TemplateRead(String TemplatePath)
{
String returnStr="";
try{
StreamReader sr=null;
sr=new StreamReader(HttpContext.Current.Server.MapPath(TemplatePath),System.Text.Encoding.GetEncoding("utf-8"));
returnStr=sr.ReadToEnd();
sr.Close();	
}catch(Exception ex){HttpContext.Current.Response.Write("T05"+"<br/>"+ex.Message);HttpContext.Current.Response.End();}
return returnStr;}

}}
