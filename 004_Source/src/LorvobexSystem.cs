/*
 * Static helpers for the admin side of an ASP.NET blog. They track failed logins per user name and
 * client IP in Lorvobex_UFails, issue login cookies, and issue a per-login GUID that is kept in
 * both a cookie and session state and checked on later requests. They also render HTML fragments
 * for the user, theme and template lists, and pack or unpack themes. The login methods work as a
 * sequence: LoginFailNum reads the current count, LoginFailAdd stores count plus one after a
 * failed attempt, and LoginSuccess resets it to 0. Theme export turns a folder into XML with each
 * file as Base64 (ThemeCreate, GetFilelist, FileToBinary), and ThemeRelease with BinaryToFile
 * reverses it.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Data;
using System.Web;
using System.Xml;
using System.IO;

namespace Lorvobex.Blog
{
	/// <summary>
	/// Holds no instance state. Most members read the request, response, session and cookies
	/// through HttpContext.Current, so they need a live web request. On error they write a short
	/// code such as Sys_A01 with the exception message and end the response.
	/// </summary>
	public class LorvobexSystem
	{
		public LorvobexSystem()
		{
		}
		#region security function
		//统计用户登录失败次数
		public static int LoginFailNum(string mUserName)
		{
			// Returns the stored failure count for this user name and client IP, or 0. A missing
			// row is inserted with FailNum 0. If the row's LoginTime differs from now by more than
			// 6900 (in the unit LorvobexFunction.TimeDiffer uses), only LoginTime is refreshed and
			// 0 is returned. Example: a stored FailNum of 3 with a difference of 7000 returns 0,
			// and LoginFailAdd(name, 0) would then store 1.
			int FailNum=0;
			try
			{
				// A null name or IP becomes "", so each parameter always has a value. Rows are
				// keyed by both, so the same account from another IP has its own counter.
				SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_UFails] where [UserName]=@UserName and [LoginIP]=@LoginIP", new SqlParameter[]{new SqlParameter("@UserName",mUserName ?? ""),new SqlParameter("@LoginIP",LorvobexFunction.GetClientIP() ?? "")});
				if (dr.Read())
				{
					// The cast needs LoginTime to hold a DateTime; a DBNull throws and is reported
					// as Sys_A01.
					int timeDiffer=LorvobexFunction.TimeDiffer(DateTime.Now,(DateTime)dr["LoginTime"]);
					if(timeDiffer>6900)
					{
						LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_UFails] set [LoginTime]='"+DateTime.Now+"' where [UserName]=@UserName and [LoginIP]=@LoginIP", new SqlParameter[]{new SqlParameter("@UserName",mUserName ?? ""),new SqlParameter("@LoginIP",LorvobexFunction.GetClientIP() ?? "")});
					}
					else
					{
						// Within the window the stored count is returned unchanged; going through
						// ToString means a DBNull value throws.
						FailNum=Convert.ToInt32(dr["FailNum"].ToString());
					}
				}
				else
				{
					string SqlString="insert into [Lorvobex_UFails]([UserName],[LoginIP],[LoginTime],[FailNum])  values(@UserName,@LoginIP,'"+DateTime.Now+"',0)";
					LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SqlString, new SqlParameter[]{new SqlParameter("@UserName",mUserName ?? ""),new SqlParameter("@LoginIP",LorvobexFunction.GetClientIP() ?? "")});					
				}
				dr.Close();
				dr.Dispose();
			}
			catch (Exception ex)
			{
				// Response.End normally aborts the request thread, so after an error the return
				// below is not reached.
				HttpContext.Current.Response.Write("Sys_A01<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}	
			return FailNum;		
		}
		//登录失败记录
		public static void LoginFailAdd(string mUserName,int mFailNum)
		{
			try
			{
				// Stores the caller's count plus one instead of incrementing in SQL, so the caller
				// must pass the value LoginFailNum just returned; passing 2 stores 3. If no row
				// matches the name and IP, nothing changes.
				string SqlString="update [Lorvobex_UFails] set [FailNum]="+(mFailNum+1)+" where [UserName]=@UserName and [LoginIP]=@LoginIP";
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SqlString, new SqlParameter[]{new SqlParameter("@UserName",mUserName ?? ""),new SqlParameter("@LoginIP",LorvobexFunction.GetClientIP() ?? "")});
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("Sys_A02<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
		}		
		//登录成功
		public static void LoginSuccess(int mUserID,string mUserName,bool isRem)
		{
			try
			{
				// The user type is read from Lorvobex_Users by ID. A null or non-int result makes
				// the cast throw, which ends the response with Sys_A03 before any cookie is set.
				int mUserType=(int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT [UserType] FROM [Lorvobex_Users] where [UserID]="+mUserID);			
				// The one-day tUser cookie carries ID, type and name as subkeys, each passed
				// through LorvobexFunction.OutputText. security_main and security_ifrm check only
				// that this cookie exists.
				HttpCookie HC = new HttpCookie("tUser");
				HC["tUserID"] = LorvobexFunction.OutputText(mUserID.ToString());
				HC["tUserType"]=LorvobexFunction.OutputText(mUserType.ToString());
				HC["tUserName"] = LorvobexFunction.OutputText(mUserName);
				HC.Expires = DateTime.Now.AddDays(1);
				HttpContext.Current.Response.Cookies.Add(HC);
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("Sys_A03<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			try
			{
				//记住用户名cookie
				if(isRem)
				{
					// The remembered name lasts 365 days. When isRem is false, the existing
					// remUserName cookie is instead sent back with Expires set to now, so the
					// browser drops it.
					HttpCookie HC = new HttpCookie("remUserName");
					HC.Value = LorvobexFunction.OutputText(mUserName);
					HC.Expires = DateTime.Now.AddDays(365);
					HttpContext.Current.Response.Cookies.Add(HC);
				}
				else
				{
					HttpContext.Current.Response.Cookies["remUserName"].Expires =DateTime.Now.AddDays(0);
				}
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("Sys_A03<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			//登录日志
			try
			{
				// Login IP and time are written to the user row matched by name, not by mUserID.
				string SqlString="update [Lorvobex_Users] set [LoginIP]=@LoginIP,[LoginTime]='"+DateTime.Now+"' where [UserName]=@UserName";
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SqlString, new SqlParameter[]{new SqlParameter("@UserName",mUserName ?? ""),new SqlParameter("@LoginIP",LorvobexFunction.GetClientIP() ?? "")});
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("Sys_A03<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			try
			{
				// Zeroes this name-and-IP counter so the next LoginFailNum returns 0. Each of the
				// four steps has its own try block, but an error in any of them ends the response,
				// so the later steps do not run.
				string SqlString="update [Lorvobex_UFails] set [FailNum]=0  where [UserName]=@UserName and [LoginIP]=@LoginIP";
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SqlString, new SqlParameter[]{new SqlParameter("@UserName",mUserName ?? ""),new SqlParameter("@LoginIP",LorvobexFunction.GetClientIP() ?? "")});
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("Sys_A03<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
		}
		//GUID
		public static string LoginGUID()
		{
			// Produces a random 32-character lowercase hex token: the 36-character GUID text
			// without its four hyphens. It is sent in a one-day tGUID cookie and stored in
			// Session["tGUID"]. Calling this again replaces both copies, so tokens from earlier
			// calls stop matching.
			string aGUID="";
			try
			{
				Guid myGuid = Guid.NewGuid();
				aGUID=myGuid.ToString().Replace("-","").ToLower();
				
				HttpCookie HC = new HttpCookie("tGUID");
				HC.Value=aGUID;
				HC.Expires = DateTime.Now.AddDays(1);
				HttpContext.Current.Response.Cookies.Add(HC);
				//服务器端保存，用于后台校验
				HttpContext.Current.Session["tGUID"]=aGUID;
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Sys_A04<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return aGUID;
		}
		#endregion
		#region function

		public static void security_main()
		{
			try
			{
				// Page guard. The request must carry an id value (Request[] searches query string,
				// form, cookies and server variables) plus tUser and tGUID cookies, and id must
				// equal Session["tGUID"]. Any failed check writes a script that alerts and
				// redirects to Default.aspx, then ends the response.
				if(HttpContext.Current.Request["id"]==null)
				{
					HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
					HttpContext.Current.Response.End();
					return;
				}
				// These two checks have no return of their own and rely on Response.End stopping
				// the request.
				if(HttpContext.Current.Request.Cookies["tUser"]==null)
				{
					HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
					HttpContext.Current.Response.End();
				}
				if(HttpContext.Current.Request.Cookies["tGUID"]==null)
				{
					HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
					HttpContext.Current.Response.End();
				}
				string id=HttpContext.Current.Request["id"].ToString();
				// Compares id with the session copy written by LoginGUID. A missing session value,
				// for example after the session expires, fails the check. string.Compare here is
				// case-sensitive.
				if(HttpContext.Current.Session["tGUID"]==null||string.Compare(id,HttpContext.Current.Session["tGUID"].ToString())!=0)
				{
					HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
					HttpContext.Current.Response.End();
					return;
				}
			}
			catch
			{
				HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
				HttpContext.Current.Response.End();
			}		
		}
		public static void security_ifrm()
		{
			try
			{
				// Guard for pages shown in an iframe: the script reloads the parent page and
				// points the frame at ../Default.aspx. Instead of an id value, the tGUID cookie
				// value itself must match Session["tGUID"].
				if(HttpContext.Current.Request.Cookies["tUser"]==null)
				{
					HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");parent.location.reload();window.location.href='../Default.aspx';</script>");
					HttpContext.Current.Response.End();
				}
				if(HttpContext.Current.Request.Cookies["tGUID"]==null||HttpContext.Current.Session["tGUID"]==null||string.Compare(HttpContext.Current.Request.Cookies["tGUID"].Value,HttpContext.Current.Session["tGUID"].ToString())!=0)
				{
					HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");parent.location.reload();window.location.href='../Default.aspx';</script>");
					HttpContext.Current.Response.End();
				}
			}
			catch
			{
				HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");parent.location.reload();window.location.href='../Default.aspx';</script>");
				HttpContext.Current.Response.End();
			}
		}
		#endregion
		#region	User function

		public static string UserList(int currentPage)
		{
			// Builds one page of the user table as HTML, 15 rows per page, followed by the pager
			// from LorvobexFunction.PageShow.
			string data="";
			int pageSize=15;
			try
			{	
				// Ceiling division: 31 users gives (31+14)/15 = 3 pages, and 0 users gives 0
				// pages.
				int pageCount=((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Users]")+pageSize-1)/pageSize;				
				string SqlString="";
				// Pages by exclusion: take the first 15 UserIDs not among the first
				// 15*(currentPage-1) in ID order. Page 1 excludes TOP 0, and page 3 excludes the
				// first 30, returning users 31 to 45. currentPage must be 1 or more, since a
				// negative TOP is rejected by SQL Server and reported as D01.
				SqlString ="SELECT TOP " + pageSize + " * FROM [Lorvobex_Users] ";
				SqlString = SqlString + "WHERE [UserID] NOT IN ";
				SqlString = SqlString + "(SELECT TOP " + pageSize * (currentPage - 1) + " [UserID] FROM [Lorvobex_Users] ORDER BY [UserID]) ";
				SqlString = SqlString + "ORDER BY  [UserID]";
				data+="<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
				data+="<tr>";
				data+="<td class=\"stitle\">类型</td>";	
				data+="<td class=\"stitle\">帐号</td>";	
				data+="<td class=\"stitle\">昵称</td>";	
				data+="<td class=\"stitle\">登录IP</td>";	
				data+="<td class=\"stitle\">登录时间</td>";	
				data+="<td class=\"stitle\">操作</td>";	
				data+="</tr>\r\n";
				SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SqlString);
				while(dr.Read())
				{	
					data+="<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
					// UserType 9, 8 and 7 each get their own label; any other value keeps the
					// default label.
					string userType="未知";
					if(Convert.ToInt32(dr["UserType"].ToString())==9)
					{
						userType="系统";
					}
					if(Convert.ToInt32(dr["UserType"].ToString())==8)
					{
						userType="管理";
					}	
					if(Convert.ToInt32(dr["UserType"].ToString())==7)
					{
						userType="作者";
					}									
					data+="<td class=\"srow\" >"+userType+"</td>";
					// An IsLocked or IsExpert value of 1 prefixes the account name with a colored
					// one-character marker.
					string isLocked="";
					if(Convert.ToInt32(dr["IsLocked"].ToString())==1)
					{
						isLocked+="<font color=\"#ff9900\">锁</font>";
					}
					string IsExpert="";
					if(Convert.ToInt32(dr["IsExpert"].ToString())==1)
					{
						IsExpert+="<font color=\"#ff0000\">达</font>";
					}					
					data+="<td class=\"srow\" >"+IsExpert+isLocked+LorvobexFunction.OutputText(dr["UserName"].ToString())+"</td>";
					// With an empty VisitUrl the nickname is plain text; otherwise it links to
					// that URL in a new window.
					if(string.Compare(dr["VisitUrl"].ToString(),"")==0)
					{
						data+="<td class=\"srow\" >"+LorvobexFunction.OutputText(dr["NickName"].ToString())+"</td>";
					}
					else
					{
						data+="<td class=\"srow\" ><a href=\""+dr["VisitUrl"].ToString()+"\" target=\"_blank\">"+LorvobexFunction.OutputText(dr["NickName"].ToString())+"</a></td>";
					}
					data+="<td class=\"srow\" >"+dr["LoginIP"]+"</td>";
					data+="<td class=\"srow\" >"+Convert.ToDateTime(dr["LoginTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss")+"</td>";
					data+="<td class=\"srow\" >";
					// Each action link carries Page=currentPage so the page number travels with
					// the action, alongside the row's UserID.
					data+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('../Post/generate.aspx?create=user&uid="+dr["UserID"].ToString()+"');return false;\" >生成</a>";
					// The expert link toggles: an expert row offers IsExpert=0 and any other row
					// offers IsExpert=1. The lock link below works the same way with IsLocked.
					if(Convert.ToInt32(dr["IsExpert"].ToString())==1)
					{
						data+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page="+currentPage+"&UserID="+dr["UserID"].ToString()+"&IsExpert=0');return false;\" >取消</a>";
					}
					else
					{
						data+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page="+currentPage+"&UserID="+dr["UserID"].ToString()+"&IsExpert=1');return false;\" >达人</a>";
					}
					// Rows with UserType 9 get grey, non-clickable edit, lock and delete labels,
					// so this list offers no actions on them beyond generate and expert.
					if(Convert.ToInt32(dr["UserType"].ToString())==9)
					{
						data+="<font  color=\"#999999\">编辑</font>";
						data+="<font  color=\"#999999\">锁定</font>";
						data+="<font  color=\"#999999\">删除</font>";
					}
					else
					{
						data+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('UserEdit.aspx?Page="+currentPage+"&UserID="+dr["UserID"].ToString()+"');return false;\" >编辑</a>";
						if(Convert.ToInt32(dr["IsLocked"].ToString())==1)
						{
							data+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page="+currentPage+"&UserID="+dr["UserID"].ToString()+"&IsLocked=0');return false;\" >取消</a>";
						}
						else
						{
							data+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page="+currentPage+"&UserID="+dr["UserID"].ToString()+"&IsLocked=1');return false;\" >锁定</a>";
						}							
						// Delete goes through itip with a confirmation text before requesting
						// delID.
						data+="<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该用户吗？','?Page="+currentPage+"&delID="+dr["UserID"].ToString()+"');return false;\" >删除</a>";
					}
					data+="</td>";
					data+="</tr>\r\n";
				}
				dr.Close();
				dr.Dispose();
				data+="<tr>";
				// colspan 6 matches the six header cells.
				data+="<td colspan=\"6\" class=\"spage\">";
				data+=LorvobexFunction.PageShow("?", pageCount, currentPage);
				data+="</td>";
				data+="</tr>\r\n";
				data+="</table>\r\n";
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("D01<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}		
			return data;
		}
		#endregion

		#region ThemeConfig
		public static string ThemeList()
		{
			// Renders a card for each subfolder of /theme/, reading name, website and author from
			// the ftheme root of its theme.xml. The folder whose path equals ThemePath in
			// /xml/webconfig.config is marked active, with export and edit links; every other
			// folder gets delete and activate links.
			string result="";
			try
			{
				string themePathOld=LorvobexFunction.XMLRead("/xml/webconfig.config","configuration.ThemePath");
				string folderPath="/theme/";
				DirectoryInfo dirInfo = new DirectoryInfo(HttpContext.Current.Server.MapPath(folderPath));
				FileInfo[] fileInfoArry=dirInfo.GetFiles();
				DirectoryInfo[] dirInfoArry=dirInfo.GetDirectories();
				foreach(DirectoryInfo DIR in dirInfoArry)
				{
					string tPath=folderPath+DIR.Name.ToString()+"/";
					XmlDocument XmlDoc= new XmlDocument(); 
					// With no resolver, the loader does not fetch external DTDs or entities
					// referenced by theme.xml.
					XmlDoc.XmlResolver=null;
					// A subfolder without theme.xml, or a theme.xml lacking name, website or
					// author, throws, and the whole list is replaced by the T01 error.
					XmlDoc.Load(HttpContext.Current.Server.MapPath(tPath+"theme.xml"));
					XmlNodeList xnlist=XmlDoc.SelectNodes("/ftheme");
					XmlNode xn=xnlist[0];
					// The comparison is exact and case-sensitive, so ThemePath must be stored in
					// the same form as tPath, for example /theme/abc/.
					if(string.Compare(tPath,themePathOld)==0)
					{
						result+="<div class=\"themeb\">\r\n";
						result+="<img src=\""+tPath+"screenshot.png\"  />\r\n";
						result+="<h3>"+xn["name"].InnerText.ToString()+"</h3>\r\n";
						result+="<div class=\"author\">作者：<a href=\""+xn["website"].InnerText.ToString()+"\" target=\"_blank\">"+xn["author"].InnerText.ToString()+"</a></div>\r\n";
						result+="<div class=\"links\">\r\n";	
						result+="<ul>\r\n";
						result+="<li><span>&radic;已启用</span></li>\r\n";
						result+="<li><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?export=true');return false;\" >导出主题</a></li>\r\n";
						result+="<li><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('ThemeInfo.aspx?tPath="+tPath+"');return false;\" >编辑信息</a></li>\r\n";
						result+="<li class=\"lastli\"><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateShow.aspx?tPath="+tPath+"');return false;\" >编辑模板</a></li>\r\n";	
						result+="</ul>\r\n";						
						result+="</div>\r\n";
						result+="</div>\r\n";
					}
					else
					{
						result+="<div class=\"themeb\">\r\n";
						result+="<img src=\""+tPath+"screenshot.png\"  />\r\n";
						result+="<h3>"+xn["name"].InnerText.ToString()+"</h3>\r\n";
						result+="<div class=\"author\">作者：<a href=\""+xn["website"].InnerText.ToString()+"\" target=\"_blank\">"+xn["author"].InnerText.ToString()+"</a></div>\r\n";
						result+="<div class=\"links\">\r\n";	
						result+="<ul>\r\n";
						result+="<li><a  href=\"javascript:igoto();\" onclick=\"javascript:itip( '确认删除吗','?delThemePath="+tPath+"');return false;\" class=\"del\">删除</a></li>\r\n";
						result+="<li class=\"lastli\"><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?qThemePath="+tPath+"');return false;\">启用</a></li>\r\n";	
						result+="</ul>\r\n";						
						result+="</div>\r\n";
						result+="</div>\r\n";
					}
				}
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("T01<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return result;
		}
		#endregion

		#region Template

		public static string TemplateList(string myDir)
		{
			// Lists the .html files directly inside myDir, then adds rows for every .css file in
			// myDir and its subfolders via GetCss. myDir must be a virtual path ending in '/',
			// because file names are appended to it directly.
			string data="";
			try
			{
				DirectoryInfo diFolder = new DirectoryInfo(HttpContext.Current.Server.MapPath(myDir));
				FileInfo[] fileInfo =diFolder.GetFiles("*.html");
				data+="<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">\r\n";
				data+="<tr>";
				data+="<td class=\"stitle\" >文件名称</td>";	
				data+="<td class=\"stitle\" >文件大小</td>";	
				data+="<td class=\"stitle\" >修改时间</td>";	
				data+="<td class=\"stitle\" >操作</td>";	
				data+="</tr>\r\n";
				foreach (FileInfo FI in fileInfo)
				{
					data+="<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
					data+="<td class=\"srow\"><img src=\"../skin/html.gif\" width=\"16\" height=\"16\" align=\"absmiddle\" />&nbsp;<a href=\""+myDir+FI.Name.ToString()+"\" target=\"_blank\">"+myDir+FI.Name.ToString()+"</a></td>\n";
					data+="<td class=\"srow\">"+LorvobexFunction.FeileSizeFormat(Convert.ToDouble(FI.Length.ToString()))+"</td>\n";
					data+="<td class=\"srow\">"+FI.LastWriteTime.ToString()+"</td>\n";
					data+="<td class=\"srow\" >";
				    data+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateEdit.aspx?tPath="+myDir+FI.Name.ToString()+"');return false;\" >编辑</a>";
					data+="</td>";
					data+="</tr>\r\n";
				}
				data+=GetCss("",diFolder,myDir);
				data+="</table>\r\n";
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("T02<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return data;
		}
		private static string GetCss(string returnStr,DirectoryInfo mFolder,string mDir)
		{
			// Depth-first: each subfolder's rows come before the current folder's own .css rows.
			// Every level starts from "" and appends its children's results.
			foreach (DirectoryInfo itemFolder in mFolder.GetDirectories())
			{
				returnStr+=GetCss("",itemFolder,mDir);
			}
			FileInfo[] fileInfo =mFolder.GetFiles("*.css");
			foreach (FileInfo FI in fileInfo)
			{
				string tmpPath=mFolder.FullName.ToString().Replace("\\","/");
				// Turns the physical folder into a web path by dropping everything before the
				// first occurrence of mDir. Example: D:/site/theme/abc/css with mDir /theme/abc/
				// gives /theme/abc/css/. If mDir does not occur, IndexOf is -1 and Substring
				// throws.
				tmpPath=tmpPath.Substring(tmpPath.IndexOf(mDir), tmpPath.Length-tmpPath.IndexOf(mDir))+"/";
				returnStr+="<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
				returnStr+="<td class=\"srow\"><img src=\"../skin/css.gif\" width=\"16\" height=\"16\" align=\"absmiddle\" />&nbsp;<a href=\""+tmpPath+FI.Name.ToString()+"\" target=\"_blank\">"+tmpPath+FI.Name.ToString()+"</a></td>\n";
				returnStr+="<td class=\"srow\">"+LorvobexFunction.FeileSizeFormat(Convert.ToDouble(FI.Length.ToString()))+"</td>\n";
				returnStr+="<td class=\"srow\">"+FI.LastWriteTime.ToString()+"</td>\n";
				returnStr+="<td class=\"srow\" >";
				returnStr+="<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateEdit.aspx?tPath="+tmpPath+FI.Name.ToString()+"');return false;\" >编辑</a>";
				returnStr+="</td>";
				returnStr+="</tr>\r\n";
			}
			return returnStr;
		}
		public static string TemplateRead(string TemplatePath)
		{
			// Reads the whole file at the virtual path as UTF-8 text and returns "" after
			// reporting T03 on error.
			string ResultStr="";
			try
			{
				StreamReader sr=null;
				sr=new StreamReader(HttpContext.Current.Server.MapPath(TemplatePath),Encoding.GetEncoding("utf-8"));
				ResultStr=sr.ReadToEnd();
				sr.Close();
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("T03<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return ResultStr;
		}
		public static void FileCreate(string mFileContent, string mFilePath)
		{
			// mFilePath must contain a '/'. The part before the last '/' is the folder, created if
			// missing. With no '/', LastIndexOf is -1 and Substring throws outside the try block.
			string dictoryStr=mFilePath.Substring(0, mFilePath.LastIndexOf("/"));
			if (!Directory.Exists(HttpContext.Current.Server.MapPath(dictoryStr)))
			{
				Directory.CreateDirectory(HttpContext.Current.Server.MapPath(dictoryStr));
			}
			try
			{				
				StreamWriter sw = null;
				// append false overwrites any existing file.
				sw = new StreamWriter(HttpContext.Current.Server.MapPath(mFilePath), false,Encoding.GetEncoding("utf-8"));
				sw.Write(mFileContent);
				sw.Flush();
				sw.Close();								
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("T04<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
		}
		public static string ThemeCreate(string mThemePath)
		{
			// Packs a theme folder (virtual path such as /theme/abc/) into one XML text: the id
			// from theme.xml, then one tfile per file with its relative path and Base64 content.
			// The text is written to /temp/ and the package's virtual path is returned, or "" on
			// error.
			string ResultStr="";
			try
			{
				string themeID=LorvobexFunction.XMLRead(mThemePath+"theme.xml","ftheme.id");
				string FContent="";
				FileInfo[] fileList=GetFilelist(HttpContext.Current.Server.MapPath(mThemePath));
				FContent+="<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
				FContent+="<themefile>\r\n";
				FContent+="<id>"+themeID+"</id>\r\n";
				foreach (FileInfo file in fileList)
				{
					string path=file.FullName.ToString();
					path=path.Replace("\\","/");
					// Keeps only the part after "/<id>/". For /site/theme/abc/css/a.css with id
					// abc, the offset past "/abc/" is 2+3, leaving css/a.css. The theme's folder
					// name therefore has to equal its id.
					path=path.Substring(path.LastIndexOf("/"+themeID+"/")+2+themeID.Length, path.Length-path.LastIndexOf("/"+themeID+"/")-2-themeID.Length);
					FContent+="<tfile>\r\n";
					FContent+="<tpath>"+path+"</tpath>\r\n";
					// The relative path is mapped again from mThemePath, so each file is reopened
					// by its virtual path.
					FContent+="<tcontent>"+FileToBinary(HttpContext.Current.Server.MapPath(mThemePath+path))+"</tcontent>\r\n";
					FContent+="</tfile>\r\n";
				}
				FContent+="</themefile>\r\n";		
				string pathTemp="/temp/";
				//缓存、EXT类型
				Guid myGuid = Guid.NewGuid();
				// The GUID gives each package a unique 32-hex file name with the .bzt extension.
				string packPath=pathTemp+myGuid.ToString().Replace("-","")+".bzt";
				LorvobexFunction.FolderDelete("/temp/");
				FileCreate(FContent,packPath);
				ResultStr=packPath;
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("T05<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return ResultStr;
		}
		public static bool ThemeRelease(string mPackPath)
		{
			// Unpacks a package into /theme/<id>/, writing each tfile's decoded content to its
			// tpath. Before each write, /theme/<id>/ must be a direct child of /theme/ and the
			// target must lie inside it per LorvobexFunction.IsInFolder. The first entry that
			// fails returns false, leaving files already written in place. Returns true once every
			// entry is written.
			bool ResultB=false;
			try
			{
				XmlDocument XmlDoc= new XmlDocument(); 
				XmlDoc.XmlResolver=null;
				XmlDoc.Load(HttpContext.Current.Server.MapPath(mPackPath));
				// The id is read through LorvobexFunction.XMLRead from the same package file, not
				// from XmlDoc.
				string themePath=LorvobexFunction.XMLRead(mPackPath, "themefile.id");
				XmlNodeList xnlist=XmlDoc.SelectNodes("/themefile/tfile");
				foreach(XmlNode xn in xnlist)
				{
					//文件须在主题目录之内
					if(!ThemeFolder("/theme/"+themePath+"/")||!LorvobexFunction.IsInFolder("/theme/"+themePath+"/"+xn["tpath"].InnerText,"/theme/"+themePath+"/"))
					{
						return false;
					}
					BinaryToFile("/theme/"+themePath+"/"+xn["tpath"].InnerText,xn["tcontent"].InnerText.ToString());
				}
				ResultB=true;
			}
			catch (Exception ex)
			{
				HttpContext.Current.Response.Write("T06<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return ResultB;
		}
		//是否主题目录（/theme/下一级目录）
		public static bool ThemeFolder(string mThemePath)
		{
			// Both paths are made absolute and stripped of a trailing separator, so /theme/abc/
			// passes because its parent is the /theme root. /theme/ itself and /theme/a/b/ have a
			// different parent and return false.
			string root=Path.GetFullPath(HttpContext.Current.Server.MapPath("/theme/")).TrimEnd(Path.DirectorySeparatorChar);
			string folder=Path.GetFullPath(HttpContext.Current.Server.MapPath(mThemePath)).TrimEnd(Path.DirectorySeparatorChar);
			return string.Compare(Path.GetDirectoryName(folder),root)==0;
		}
		#region Function
		public static FileInfo[] GetFilelist(string filePath)
		{
			// Returns the .txt files at any depth first, then every file at any depth. Because *.*
			// also matches .txt, those files appear in both parts.
			DirectoryInfo folder=new DirectoryInfo(filePath);
			FileInfo[] fileArry=folder.GetFiles("*.txt",SearchOption.AllDirectories);
			AddNewArray<FileInfo>(ref fileArry,folder.GetFiles("*.*",SearchOption.AllDirectories));             
			return fileArry;
		}
		/// <summary>
		/// 数组循环迭加
		/// </summary>
		private static void AddNewArray<T>(ref T[] A, T[] B)
		{
			// Replaces A with a new array holding A's items followed by B's. Lengths 2 and 3 give
			// a length-5 array with B at indexes 2 to 4. Neither array may be null.
			T[] C = (T[])A.Clone();
			A = new T[C.GetLength(0) + B.GetLength(0)];    
			for (int i = 0; i < C.GetLength(0); i++)
			{
				A[i] = C[i];		
			}

			for (int i = 0; i < B.GetLength(0); i++)
			{
				A[i + C.GetLength(0)] = B[i];
			}
		}
		public static string FileToBinary(string FilePath)
		{
			//Get File Stream 
			FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
			// Convert.ToInt32 limits the file length to the int range; a larger file throws
			// OverflowException.
			int filelength = Convert.ToInt32(fs.Length);
			byte[] image = new byte[filelength];
			BinaryReader br = new BinaryReader(fs);
			for(int i=0; i < filelength;i++)
			{
				br.Read(image,0,filelength);
			}
			br.Close();
			fs.Close();
			// This Base64 text is what ThemeCreate puts in tcontent and what BinaryToFile decodes.
			string BinaryText = Convert.ToBase64String(image);
			return BinaryText;
		}

		//reads binary data from a string and convert to File 
		public static void BinaryToFile(string path, string Binary)
		{
			// As in FileCreate, the folder before the last '/' is created if missing, and
			// FileMode.Create overwrites an existing file. Invalid Base64 throws with no catch
			// here, so the error reaches ThemeRelease's T06 handler.
			string dictoryStr=path.Substring(0, path.LastIndexOf("/"));
			if (!Directory.Exists(HttpContext.Current.Server.MapPath(dictoryStr)))
			{
				Directory.CreateDirectory(HttpContext.Current.Server.MapPath(dictoryStr));
			}
			path=HttpContext.Current.Server.MapPath(path);
			FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
			BinaryWriter bw = new BinaryWriter(fs);
			bw.Write(Convert.FromBase64String(Binary));
			bw.Close();
			fs.Close();

		}

		#endregion
		#endregion
	}
}
