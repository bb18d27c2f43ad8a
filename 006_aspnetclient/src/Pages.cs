using System;
using System.Web.Security;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using Lorvobex.CMS;

#if NET40
using System.Linq;
#endif
namespace Lorvobex.CMS
{
	//CMS SEARCH
    public class search : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string wdStr = "";
            int pnInt = 1;
            if (Request["wd"] != null)
            {
                wdStr = LorvobexFunction.InputText(LorvobexFunction.HTMLRemove(Request["wd"].ToString()));
            }
            if (Request["pn"] != null)
            {
                pnInt = Convert.ToInt32(Request["pn"].ToString());
            }
            Response.Write(LorvobexHtml.Search(wdStr, pnInt));
        }
    }
	/////////////////////////////////////////////////////////////////////////
	
	
	
    public class common_sysUpdate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (System.Web.HttpContext.Current.Request["id"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            if (Request.Cookies["tAdmin"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Online] set [UpdateTime]='" + DateTime.Now + "'  where  [AdminName]='" + LorvobexFunction.InputText(Request.Cookies["tAdmin"]["AdminName"].ToString()) + "' and  [OSessionID]='" + Request.Cookies["tAdmin"]["SessionID"].ToString().Replace("'", "''") + "'");
            }
            
        }
    }
	
	

	
	
	
	
	
    public class common_sysOnlines : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (System.Web.HttpContext.Current.Request["id"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            if (System.Web.HttpContext.Current.Request.Cookies["tAdmin"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            if (System.Web.HttpContext.Current.Request.Cookies["SecurityID"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            if (string.Compare(Session.SessionID.ToString(), Request.Cookies["tAdmin"]["SessionID"].ToString()) != 0)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            SqlDataReader Lorvobex_Online_Reader = LorvobexSqlHelper.ExecuteReader("SELECT * FROM [Lorvobex_Online] where [AdminName]='" + LorvobexFunction.InputText(Request.Cookies["tAdmin"]["AdminName"].ToString()) + "' and [OSessionID]='" + Request.Cookies["tAdmin"]["SessionID"].ToString() + "'");
            if (!Lorvobex_Online_Reader.Read())
            {//安全验证
                Lorvobex_Online_Reader.Close();
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            else
            {//安全验证
                int TimeAmount = Math.Abs(LorvobexFunction.TimeDiffer(DateTime.Now,(DateTime)Lorvobex_Online_Reader["UpdateTime"] ));
                if (TimeAmount > 3000)
                {
                    Lorvobex_Online_Reader.Close();
                    System.Web.HttpContext.Current.Response.Write("security error");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
            Lorvobex_Online_Reader.Close();
            Lorvobex_Online_Reader.Dispose();
            System.Web.HttpContext.Current.Response.Write("succeed");
            System.Web.HttpContext.Current.Response.End();
           
        }
    }
	
	
	
	
	
	
	
    /// <summary>
    /// 超大文件下载
    /// </summary>
    public class common_LoadFile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            string[] aryEx=new string[8];
            aryEx[0] = ".rar";
            aryEx[1] = ".doc";
            aryEx[2] = ".docx";
            aryEx[3] = ".zip";
            aryEx[4] = ".gif";
            aryEx[5] = ".png";
            aryEx[6] = ".jpg";
            aryEx[7] = ".bak";
            string serverPath = Server.MapPath(Request["filePath"].ToString());
            string ex = serverPath.Substring(serverPath.LastIndexOf("."), serverPath.Length - serverPath.LastIndexOf("."));
            if (Array.IndexOf(aryEx, ex) >= 0 && LorvobexFunction.IsInFolder(Request["filePath"].ToString(), "/"))
            {
                Server.ScriptTimeout = 30000000;
                Stream myFile = null;
                byte[] buffer = new byte[10000];
                FileInfo fileInfo = new FileInfo(serverPath);
                try
                {
                    Response.ClearContent();
                    Response.ClearHeaders();
                    long startBytes = 0;
                    long endBytes = fileInfo.Length - 1;
                    if (Request.Headers["Range"] != null)
                    {
                        Response.StatusCode = 206;
                        string range = Request.Headers["Range"].Replace("bytes=", "");
                        if (!range.StartsWith("-"))
                        {
                            startBytes = long.Parse(range.Substring(0, range.IndexOf('-')));
                        }
                        else
                        {
                            startBytes = Math.Max(0, fileInfo.Length - long.Parse(range.Substring(1)));
                        }
                        if (!range.EndsWith("-") && !range.StartsWith("-"))
                        {
                            endBytes = Math.Min(long.Parse(range.Substring(range.IndexOf('-') + 1)), fileInfo.Length - 1);
                        }
                    }
                    Response.AppendHeader("Content-Range", "bytes " + startBytes.ToString() + "-" + endBytes.ToString() + "/" + fileInfo.Length.ToString());
                    Response.AppendHeader("Content-Length", (endBytes - startBytes + 1).ToString());
                    Response.AddFileDependency(serverPath);
                    Response.Cache.SetCacheability(HttpCacheability.Public);
                    Response.Cache.SetETagFromFileDependencies();
                    Response.Cache.SetLastModifiedFromFileDependencies();
                    Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(Request.ContentEncoding.GetBytes(fileInfo.Name)));
                    myFile = new FileStream(serverPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    myFile.Position = startBytes;
                    long bytesToRead = endBytes - startBytes + 1;
                    while (bytesToRead > 0)
                    {
                        if (Response.IsClientConnected)
                        {
                            int readSize;
                            if (bytesToRead > 10000)
                            {
                                readSize = 10000;
                            }
                            else
                            {
                                readSize = (int)bytesToRead;
                            }
                            readSize = myFile.Read(buffer, 0, readSize);
                            Response.OutputStream.Write(buffer, 0, readSize);
                            Response.Flush();
                            buffer = new byte[10000];
                            bytesToRead -= readSize;
                        }
                        else
                        {
                            bytesToRead = -1;
                        }
                    }
                }
                catch (Exception ex0)
                {
                    Response.Write("Error : " + ex0.Message);
                }
                finally
                {
                    if (myFile != null)
                    {
                        myFile.Close();
                    }
                }
            }
            else
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
        }
    }
	
	
	
	
	
	
    public class common_ViewCount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            int id = LorvobexFunction.RequestIsNumber("ID");
            int Amount = (int)LorvobexSqlHelper.ExecuteScalar("select [ViewCount] from [Lorvobex_Info] where [InfoID]=" + id + "");
            if (Request["tj"] != null)
            {
                Amount++;
                Response.Write("document.write(\"" + Amount + "\");");
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Info] set [ViewCount]=" + Amount + " where [InfoID]=" + id + "");
            }
            else
            {
                Response.Write("document.write(\"" + Amount + "\");");
            }

        }
    }
	
	
	
	
	
    public class common_sysUrl : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (System.Web.HttpContext.Current.Request["id"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            if (System.Web.HttpContext.Current.Request.Cookies["tAdmin"] == null)
            {
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            try
            {
                string sUrl = Request["sUrl"].ToString();
                if (System.Web.HttpContext.Current.Request.Cookies["SecurityID"] != null)
                {
                    string sAdminFile = "main.aspx?id=" + Request.Cookies["SecurityID"].Value.ToString() + "";
                    if (sUrl.LastIndexOf(sAdminFile) < 1)
                    {//安全验证
                        System.Web.HttpContext.Current.Response.Write("security error");
                        System.Web.HttpContext.Current.Response.End();
                    }
                }
                else
                {//安全验证
                    System.Web.HttpContext.Current.Response.Write("security error");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
            catch
            {//安全验证
                System.Web.HttpContext.Current.Response.Write("security error");
                System.Web.HttpContext.Current.Response.End();
            }
            //执行操作
            System.Web.HttpContext.Current.Response.Write("succeed");
            System.Web.HttpContext.Current.Response.End();
           
        }
    }
	
		
	
    public class admin_System_AdminAdd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox AdminName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label1;
        protected TextBox AdminPass1;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox AdminPass2;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected CompareValidator CompareValidator1;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
        }
        //添加帐号
        protected void Button1_Click(object sender, EventArgs e)
        {
            string adminName = LorvobexFunction.InputText(AdminName.Text.ToString());
            string adminPassword = LorvobexFunction.MD5(AdminPass1.Text.ToString());
            if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Admin] where [AdminName]='" + adminName + "'") > 0)
            {
                Label1.Text = "登录邮箱已经存在，你重新输入!";
                return;
            }
            string insert ="insert into [Lorvobex_Admin]([IsSystem],[AdminName],[AdminPass],[LoginIP],[LoginTime]) values(0,'" + adminName + "','" + adminPassword + "','" + LorvobexFunction.GetClientIP() + "','" + DateTime.Now + "')";
            LorvobexSqlHelper.ExecuteNonQuery(insert);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加后台帐号\"操作成功！\\n');window.location.href='AdminShow.aspx';</script>");
        }
    }
    public class admin_System_AdminModifyPwd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox oldAdminPass;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label1;
        protected TextBox AdminPass1;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox AdminPass2;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected CompareValidator CompareValidator1;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
        }
        //修改密码
        protected void Button1_Click(object sender, EventArgs e)
        {
            string oldadminPassword = LorvobexFunction.MD5(oldAdminPass.Text.ToString());
            string adminPassword = LorvobexFunction.MD5(AdminPass1.Text.ToString());
            if (Request.Cookies["tAdmin"] != null)
            {
                SqlDataReader sqlReader = LorvobexSqlHelper.ExecuteReader("SELECT * FROM [Lorvobex_Admin] WHERE [AdminName]='" + LorvobexFunction.InputText(Request.Cookies["tAdmin"]["AdminName"].ToString()).Replace("'", "''") + "'");
                if (!sqlReader.Read())
                {//安全验证
                    Label1.Text = "security error";
                }
                else
                {
                    if (string.Compare(sqlReader["AdminPass"].ToString(), oldadminPassword) != 0)
                    {
                        Label1.Text = "您的旧密码不正确!";
                    }
                    else
                    {
                        LorvobexSqlHelper.ExecuteNonQuery("UPDATE [Lorvobex_Admin] set [AdminPass]='" + adminPassword + "' where [AdminName]='" + LorvobexFunction.InputText(Request.Cookies["tAdmin"]["AdminName"].ToString()).Replace("'", "''") + "'");
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改密码\"操作成功！\\n');window.location.href='../mainHome.aspx';</script>");
                    }
                }
                sqlReader.Close();
                sqlReader.Dispose();
            }
        }
    }
    public class admin_System_SConfig : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox SiteName;
        protected TextBox SiteUrl;
        protected TextBox SiteKey;
        protected TextBox SiteDes;
        protected HtmlGenericControl sIndexTemplate;
        protected HtmlGenericControl sSearchTemplate;
        protected TextBox DirInfo;
        protected TextBox ModelInfo;
        protected TextBox ModelPage;
        protected TextBox ModelColumn;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            if (!Page.IsPostBack)
            {
                string UrlStr = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.ToString().Replace("/System/SConfig.aspx", "");
                UrlStr = UrlStr.Substring(0, UrlStr.LastIndexOf("/"));
                string siteUrlStr = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteUrl"));
                if (string.Compare(siteUrlStr, "") == 0)
                {
                    SiteUrl.Text = UrlStr;
                }
                else
                {
                    if (siteUrlStr.IndexOf(UrlStr) > -1)
                    {
                        SiteUrl.Text = siteUrlStr;
                    }
                    else
                    {
                        SiteUrl.Text = UrlStr;
                    }
                }
                SiteName.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteName"));
                SiteKey.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteKey"));
                SiteDes.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteDes"));
                DirInfo.Text = LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.DirInfo");
                sIndexTemplate.InnerHtml = LorvobexInfo.TemplateDrop("IndexTemplate", LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.IndexTemplate"));
                sSearchTemplate.InnerHtml = LorvobexInfo.TemplateDrop("SearchTemplate", LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SearchTemplate"));
                ModelInfo.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelInfo"));
                ModelPage.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPage"));
                ModelColumn.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelColumn"));
            }
        }
        /// <summary>
        /// 更新
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            string siteUrlStr = LorvobexFunction.InputText(SiteUrl.Text.ToString());
            string siteNameStr = LorvobexFunction.InputText(SiteName.Text.ToString());
            string siteKeyStr = LorvobexFunction.InputText(SiteKey.Text.ToString()); 
            string siteDesStr = LorvobexFunction.InputText(SiteDes.Text.ToString());
            siteKeyStr = siteKeyStr.Replace("，", ",").Replace("、", ",");
            siteKeyStr = LorvobexFunction.stringCut(LorvobexFunction.HTMLRemove(siteKeyStr), 100);
            siteDesStr = LorvobexFunction.stringCut(LorvobexFunction.HTMLRemove(siteDesStr), 200);
            string siteDirInfoStr = LorvobexFunction.FileNameFilter(DirInfo.Text.ToString());
            string IndexTemplate = Request["IndexTemplate"].ToString();
            string SearchTemplate = Request["SearchTemplate"].ToString();
            string modelinfo = LorvobexFunction.InputText(ModelInfo.Text.ToString());
            string modelpage = LorvobexFunction.InputText(ModelPage.Text.ToString());
            string modelcolumn = LorvobexFunction.InputText(ModelColumn.Text.ToString());
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteUrl", siteUrlStr);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteName", siteNameStr);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteKey", siteKeyStr);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteDes", siteDesStr);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.DirInfo", siteDirInfoStr);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.IndexTemplate", IndexTemplate);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SearchTemplate", SearchTemplate);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ModelInfo", modelinfo);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ModelPage", modelpage);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ModelColumn", modelcolumn);
            LorvobexHtml.UpBuild();
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站设置更新成功！\\n');window.location.href='SConfig.aspx';</script>");
        }
    }
    public class admin_System_SDatabase : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlGenericControl show_content;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            show_content.InnerHtml =LorvobexSystem.DatabaseData();
            if (Request["backup"] != null)
            {
                if (LorvobexSystem.DatabaseBackup())
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"创建数据库备份\"操作成功！\\n');window.location.href='SDatabase.aspx';</script>");
                }
                else
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，\"创建数据库备份\"操作失败！\\n已经存在有相同日期的备份(按天计算)，请先删除备份后在尝试备份！\\n');window.location.href='SDatabase.aspx';</script>");
                }
            }
            if (Request["delID"] != null)
            {
                LorvobexSystem.DatabaseDel(Convert.ToInt32(Request["delID"].ToString()));
                Response.Redirect("SDatabase.aspx");
            }
        }
    }
    public class admin_System_AdminShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlGenericControl show_content;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            show_content.InnerHtml =LorvobexSystem.AdminData();
            if (Request["delID"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery("delete from [Lorvobex_Admin] where [AdminID]=" + Convert.ToInt32(Request["delID"].ToString()) + "");
                Response.Redirect("AdminShow.aspx");
            }
            if (Request["PwdID"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery("update  [Lorvobex_Admin] set [AdminPass]='" + LorvobexFunction.MD5("123456") + "'  where [AdminID]=" + Convert.ToInt32(Request["PwdID"].ToString()) + "");
                Response.Write("<script language='javascript'>alert('所操作帐号密码初始化为\"123456\"成功！');window.location.href='AdminShow.aspx';</script>");
            }
        }
    }
}
