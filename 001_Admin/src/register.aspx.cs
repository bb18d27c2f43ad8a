/*
 * Serves the member sign-up page. It always writes the registration form, and when the request
 * carries act=save it validates the email, password and nickname, rejects duplicates and inserts a
 * Lorvobex_Users row. It then either reports that approval is pending or signs the new member in.
 * A return URL is worked out first and carried through every alert redirect. The sign-in branch
 * sets the fUser cookie and the fUserID/fUserType session values that topic_add checks to decide
 * whether someone is logged in.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Lorvobex.Group
{
    public partial class register : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //返回页面
            string sReturnUrl="/";
            // Later sources win: the referrer's path and query replace the default "/", and an
            // explicit backurl parameter replaces the referrer.
            if (Request.UrlReferrer != null)
            {
                sReturnUrl = Request.UrlReferrer.PathAndQuery;
            }
            if (Request["backurl"] != null)
            {
                sReturnUrl = Request["backurl"].ToString();
            }
            // Any return target that points at an account page, is not site-relative, or begins
            // with "//" or "/\" falls back to "/". For example, backurl=//host/x and
            // backurl=/login.aspx both become "/".
            if (sReturnUrl.IndexOf("register.") > -1 | sReturnUrl.IndexOf("login.") > -1 | sReturnUrl.IndexOf("active.") > -1 | sReturnUrl.IndexOf("setpass.") > -1 | sReturnUrl.IndexOf("password.") > -1 | sReturnUrl.IndexOf("profile.") > -1 | !sReturnUrl.StartsWith("/") | sReturnUrl.StartsWith("//") | sReturnUrl.StartsWith("/\\"))
            {
                sReturnUrl = "/";
            }
            // The form is written on every request, so on a save the alert script below is
            // appended after the form HTML.
            Response.Write(LorvobexHtml.out_register(sReturnUrl));
            //写入数据
            if (Request["act"] != null && String.Compare(Request["act"].ToString(), "save") == 0)
            {
                //审核方式
                int RegM = 0;
                // A RegM config value of zero makes accounts usable at once. Any positive value
                // inserts the account with IsLocked=1, and the exact value is read again after the
                // insert to choose how it gets unlocked.
                if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.RegM")) > 0)
                {
                    RegM = 1;
                }
                //会员类型
                int iUserType = 0;//普通
                string iUserName = "";
                string iUserPass1 = "";
                string iNickName = "";
                if (Request["iUserName"] != null)
                {
                    iUserName = Request["iUserName"].ToString();
                }
                if (Request["iUserPass1"] != null)
                {
                    iUserPass1 = Request["iUserPass1"].ToString();
                }
                if (Request["iNickName"] != null)
                {
                    iNickName = Request["iNickName"].ToString();
                }
                //昵称截取24字节
                iNickName = LorvobexFunction.stringCutDb(iNickName, 24);
                // The nickname was already cut to 24 bytes, so its check can only fail on the
                // short end or on the format. Each failed check writes an alert that reloads the
                // register page with the same backurl, and Response.End stops the request there.
                if (LorvobexFunction.IsEmail(iUserName) == false)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入正确的邮箱格式！\\n');window.location.href='register." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(sReturnUrl) + "';</script>");
                    Response.End();
                }
                if (LorvobexFunction.IsPass(iUserPass1) == false)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入6～20字节正确的密码格式！\\n');window.location.href='register." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(sReturnUrl) + "';</script>");
                    Response.End();
                }
                if (LorvobexFunction.IsNickName(iNickName) == false)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入4～24字节正确的昵称格式！\\n');window.location.href='register." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(sReturnUrl) + "';</script>");
                    Response.End();
                }
                //格式处理
                iUserName = LorvobexFunction.InputText(iUserName);
                // The plain password is replaced here by the MD5 helper's output, after IsPass has
                // checked it, so the validation must stay above this line.
                iUserPass1 = LorvobexFunction.MD5(iUserPass1);
                iNickName = LorvobexFunction.InputText(iNickName);
                //检查邮箱
                if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Users] where [UserName]=@UserName", new SqlParameter[] { new SqlParameter("@UserName", iUserName) }) > 0)
                {
                    // The duplicate lookups use the InputText-processed values, which are the same
                    // values the insert stores. These branches return instead of calling End,
                    // which still leaves Page_Load without inserting.
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，邮箱已注册过！\\n');window.location.href='register." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(sReturnUrl) + "';</script>");
                    return;
                }
                //检查昵称
                if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Users] where [NickName]=@NickName", new SqlParameter[] { new SqlParameter("@NickName", iNickName) }) > 0)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，昵称已存在！\\n');window.location.href='register." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(sReturnUrl) + "';</script>");
                    return;
                }
                //未存在则写入数据库
                string strSQL = "insert into [Lorvobex_Users]([IsLocked],[UserType],[UserName],[UserPass],[NickName],[UserFace],[UserSign],[AddTime],[LoginIP],[LoginTime],[ViewCount],[TopicCount],[PostCount],[GroupCount],[IsExpert]) values(" + RegM + "," + iUserType + ",@UserName,@UserPass,@NickName,'','','" + DateTime.Now + "',@LoginIP,'" + DateTime.Now + "',0,0,0,0,0)";
                // The user-supplied fields and the client IP go in as parameters, and a null IP is
                // stored as an empty string.
                SqlParameter[] regParams = new SqlParameter[]
                {
                    new SqlParameter("@UserName", iUserName),
                    new SqlParameter("@UserPass", iUserPass1),
                    new SqlParameter("@NickName", iNickName),
                    new SqlParameter("@LoginIP", (object)LorvobexFunction.GetClientIP() ?? "")
                };
                //执行添加命令
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSQL, regParams);
                //读取自动ID
                int iUserID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID] from [Lorvobex_Users] where [UserName]=@UserName", new SqlParameter[] { new SqlParameter("@UserName", iUserName) });
                //需要审核
                if (RegM == 1)
                {
                    // The UserID was read back by UserName, and the earlier duplicate check keeps
                    // that to one row. A config value of 1 leaves unlocking to an administrator.
                    // Any other positive value calls SvcSend with the new ID and tells the member
                    // to activate from their mailbox.
                    if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.RegM")) == 1)//后台审核
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n帐号注册完成，管理员审核后即可使用！\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(sReturnUrl) + "';</script>");
                        Response.End();
                    }
                    else//邮箱验证
                    {
                        LorvobexGroup.SvcSend(iUserID, 0);
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n帐号注册完成，请登录邮箱激活！\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(sReturnUrl) + "';</script>");
                        Response.End();
                    }
                }
                else
                {
                    //存入COOKIE
                    HttpCookie oCookie = new HttpCookie("fUser");
                    // The cookie and the session must be set together, because topic_add needs
                    // both the fUser cookie and Session["fUserID"]. NickName is URL-encoded here
                    // and decoded there. The cookie lasts one day.
                    oCookie["UserID"] = Convert.ToString(iUserID);
                    oCookie["UserType"] = "0";
                    oCookie["UserName"] = iUserName;
                    oCookie["NickName"] = Server.UrlEncode(iNickName);
                    oCookie["UserFace"] = "";
                    oCookie.Expires = DateTime.Now.AddDays(1);
                    HttpContext.Current.Response.Cookies.Add(oCookie);
                    Session["fUserID"] = iUserID;
                    Session["fUserType"] = iUserType;
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，新注册会员成功！\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(sReturnUrl) + "';</script>");
                }
            }
        }
    }
}
