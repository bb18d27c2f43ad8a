/*
 * Code-behind for the site's public pages, one Page subclass per .aspx page, each doing all of its
 * work in Page_Load. Each page first writes the HTML returned by a LorvobexHtml.out_* method. When
 * the request carries act=save or act=login, it then handles the posted form through
 * LorvobexFunction and LorvobexSqlHelper. Results and validation failures are reported by
 * appending a script that shows an alert and sets window.location, usually followed by
 * Response.End so no later step runs. Login state travels between pages as the fUser cookie plus
 * the fUserID and fUserType session values: login sets them, quit clears them, and topic and
 * topic_edit require both. Password reset runs through getpass, which calls LorvobexGroup.SvcSend,
 * and then setpass, which takes the user id from LorvobexGroup.SvcGet.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Group
{
    #region 话题  topic.aspx topic.aspx.cs
    /// <summary>
    /// Shows one topic with a page of its posts and counts the view. On act=save it stores a
    /// comment from the logged-in user and updates the related counters.
    /// </summary>
    public class topic : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        /// <summary>
        /// Typed accessor that casts the context's application instance to ASP.global_asax. Every
        /// page class below repeats this pair of properties unchanged.
        /// </summary>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        /// <summary>
        /// Typed access to the request's profile, cast to DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region 配合气泡，处理发表评论 protected void Page_Load(object sender, System.EventArgs e) 处理发表评论
        /// <summary>
        /// 配合气泡，处理发表评论
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The topic id comes from tid and is 0 when absent. Convert.ToInt32 throws
            // FormatException for non-numeric text such as "abc", so a bad id ends the request
            // with an error instead of falling back to 0.
            int fTopic = 0;
            if (Request["tid"] != null)
            {
                fTopic = System.Convert.ToInt32(Request["tid"].ToString());
            }

            // Page number of the post list, defaulting to 1 and parsed the same way as tid.
            int fPage = 1;
            if (Request["Page"] != null)
            {
                fPage = System.Convert.ToInt32(Request["Page"].ToString());
            }

            // The page HTML is written before any form handling. On a save, the alert script below
            // is therefore appended after the rendered page: the browser shows the page, then the
            // alert, then navigates away.
            Response.Write(LorvobexHtml.out_topic(fTopic, fPage));

            // ViewCount rises on every request to this page, including the request that submits a
            // comment.
            string L_Sql = "update [Lorvobex_Topics] set [ViewCount]=[ViewCount]+1 where [TopicID]=" + fTopic + "";
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, L_Sql);

            if (Request["act"] != null)
            {
                // Only act=save starts comment handling. string.Compare is case-sensitive, so a
                // value like "Save" is ignored.
                if (string.Compare(Request["act"].ToString(), "save") == 0)
                {
                    // Both the fUser cookie and the fUserID session value written by login must be
                    // present. Response.End stops the request here, so nothing below runs for a
                    // visitor who is not logged in.
                    if (Request.Cookies["fUser"] == null || Session["fUserID"] == null)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n发表话题，请先登录！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }

                    // The group id is read from the topic row. It is needed to look up the group's
                    // PostLimit, to fill the post row, and to raise the group counter further
                    // down.
                    int fGID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupID] from [Lorvobex_Topics] where [TopicID]=" + fTopic + "");
                    int fPostLimit = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [PostLimit] from [Lorvobex_Groups] where [GroupID]=" + fGID + "");
                    // A PostLimit of 2 marks new posts with IsAudit=1; the success alert then says
                    // the comment appears after review. Other values leave IsAudit at 0.
                    int fIsAudit = 0;
                    if (fPostLimit == 2)
                    {
                        fIsAudit = 1;
                    }

                    int fParentID = 0;
                    int fUserID = 0;
                    int fUserType = 0;
                    string fNickName = "";
                    // Past the login check, cookie and session are both present. UserID and
                    // UserType come from the session as ints, exactly as login stores them. The
                    // nickname comes from the cookie, which login writes URL-encoded, hence
                    // UrlDecode.
                    if (Request.Cookies["fUser"] != null)
                    {
                        fUserID = (int)Session["fUserID"];
                        fUserType = (int)Session["fUserType"];
                        fNickName = Server.UrlDecode(Request.Cookies["fUser"]["NickName"].ToString());
                    }

                    // A PostLimit of 3 refuses comments from users whose UserType is below 8. For
                    // example, UserType 1 is refused, while UserType 8 or higher may still
                    // comment.
                    if (fPostLimit == 3 && fUserType < 8)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n禁止任何评论！\\n');window.location.href='/topic/" + fTopic + "." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }

                    string fTitle = "";
                    string fContent = "";
                    if (Request["iContent"] != null)
                    {
                        // The posted content goes through XssRemove first and InputText second
                        // before being stored; when iContent is absent it stays empty.
                        fContent = LorvobexFunction.InputText(LorvobexFunction.XssRemove(Request["iContent"].ToString()));
                    }

                    // The length test uses the OutputText form of the content, trimmed. Anything
                    // under 8 characters is refused, so a 5-character reply like "hello" gets the
                    // alert and returns to the topic.
                    if (LorvobexFunction.OutputText(fContent).Trim().Length < 8)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n请填写你要回复的内容！\\n');window.location.href='/topic/" + fTopic + "." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }
                    // Posts have no title field in the form. The title is derived from the content
                    // with HTML removed and cut by stringCutDb to 79.
                    fTitle = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(fContent), 79);

                    // ParentID is always 0 here. The nickname and the address from GetClientIP go
                    // in as the SqlParameters @NickName and @PubIP, and PubTime is the server's
                    // current time.
                    L_Sql = "insert into [Lorvobex_Posts]([IsAudit],[ParentID],[GroupID],[TopicID],[UserID],[NickName],[Title],[Content],[PubIP],[PubTime]) values(" + fIsAudit + "," + fParentID + "," + fGID + "," + fTopic + "," + fUserID + ",@NickName,'" + fTitle + "','" + fContent + "',@PubIP,'" + System.DateTime.Now + "')";
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, L_Sql, new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@NickName", fNickName), new System.Data.SqlClient.SqlParameter("@PubIP", LorvobexFunction.GetClientIP()) });

                    // After the insert, the topic's PostCount and UpdateTime, the group's
                    // PostCount and the user's PostCount each rise by one. This happens even for
                    // posts still awaiting review.
                    L_Sql = "update [Lorvobex_Topics] set [PostCount]=[PostCount]+1,[UpdateTime]='" + System.DateTime.Now + "' where [TopicID]=" + fTopic + "";
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, L_Sql);
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Groups] set [PostCount]=[PostCount]+1 where [GroupID]=" + fGID + "");
                    //增加评论数
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [PostCount]=[PostCount]+1 where [UserID]=" + fUserID + "");//增加评论数
                    // The alert wording follows the same PostLimit 2 test that set IsAudit. Both
                    // variants send the browser back to the topic page.
                    if (fPostLimit == 2)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，评论提交成功，审核通过后才可以正常显示！\\n');window.location.href='/topic/" + fTopic + "." + LorvobexHtml.gRwSuffix + "';</script>");
                    }
                    else
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，评论发表成功！\\n');window.location.href='/topic/" + fTopic + "." + LorvobexHtml.gRwSuffix + "';</script>");
                    }
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region << 发现话题 explore.aspx explore.aspx.cs >>
    public class explore : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region  protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            LorvobexVersion.Copyright();
            Response.Write(LorvobexHtml.out_explore());
        }
        #endregion
        #endregion
    }
    #endregion

    #region << 用户登录登录 login.aspx login.aspx.cs >>
    /// <summary>
    /// Renders the login form. On act=login it checks the e-mail and password, sets the fUser
    /// cookie and the session values, and sends the browser back to a filtered return address.
    /// </summary>
    public class login : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region  protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The return address starts as "/". It becomes the referrer's path and query when
            // there is a referrer, and the backurl parameter overrides both.
            string backurl = "/";
            if (Request.UrlReferrer != null)
            {
                backurl = Request.UrlReferrer.PathAndQuery;
            }

            if (Request["backurl"] != null)
            {
                backurl = Request["backurl"].ToString();
            }

            // Any return address that names the register, login, active, setpass, password or
            // profile pages is reset to "/". So is any address that does not start with "/", or
            // that starts with "//" or "/\", which browsers treat as pointing at another host. An
            // absolute address fails the leading-slash test. The single | operators evaluate every
            // test, which does not change the outcome.
            if (backurl.IndexOf("register.") > -1 | backurl.IndexOf("login.") > -1
                | backurl.IndexOf("active.") > -1 | backurl.IndexOf("setpass.") > -1
                | backurl.IndexOf("password.") > -1 | backurl.IndexOf("profile.") > -1
                | !backurl.StartsWith("/") | backurl.StartsWith("//") | backurl.StartsWith("/\\"))
            {
                backurl = "/";
            }

            Response.Write(LorvobexHtml.out_login(backurl));

            if (Request["act"] != null)
            {
                if (string.Compare(Request["act"].ToString(), "login") == 0)
                {
                    string fIndent = "";
                    string fUserPass = "";
                    if (Request["iUserName"] != null)
                    {
                        fIndent = Request["iUserName"].ToString();
                    }
                    if (Request["iUserPass"] != null)
                    {
                        fUserPass = Request["iUserPass"].ToString();
                    }

                    // The login name must pass IsEmail and the password must pass IsPass; the
                    // alert asks for 6 to 20 bytes. Either failure sends the browser to the
                    // register page with backurl URL-encoded in the query, and Response.End stops
                    // the request.
                    if (LorvobexFunction.IsEmail(fIndent) == false)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入正确的邮箱格式！\\n');window.location.href='register." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(backurl) + "';</script>");
                        Response.End();
                    }
                    if (LorvobexFunction.IsPass(fUserPass) == false)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入6～20字节正确的密码格式！\\n');window.location.href='register." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(backurl) + "';</script>");
                        Response.End();
                    }
                    // The password is compared in its LorvobexFunction.MD5 form, which is also the
                    // form setpass writes to UserPass.
                    fUserPass = LorvobexFunction.MD5(fUserPass);
                    // Accounts are matched by UserName equal to the submitted e-mail after
                    // InputText.
                    string L_Sql = "select * from [Lorvobex_Users]  where [UserName]='" + LorvobexFunction.InputText(fIndent) + "'";

                    using (System.Data.SqlClient.SqlDataReader L_DataReader = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, L_Sql))
                    {
                        // An unknown account and a wrong password produce the same alert and both
                        // return to the login page with backurl kept in the query.
                        if (L_DataReader.Read())
                        {
                            // A locked account (IsLocked = 1) is refused before the password is
                            // checked. The browser returns to backurl, which is
                            // JavaScript-string-encoded because it sits inside a quoted script
                            // literal.
                            if (System.Convert.ToInt32(L_DataReader["IsLocked"].ToString()) == 1)
                            {
                                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，帐号处于禁用状态,请联系管理员解锁！\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(backurl) + "';</script>");
                                Response.End();
                            }
                            else if (string.Compare(L_DataReader["UserPass"].ToString(), fUserPass) == 0)
                            {
                                // On a successful login, the fUser cookie holds UserID, UserType,
                                // UserName, the URL-encoded nickname (decoded again by topic) and
                                // UserFace, and it expires after one day.
                                System.Web.HttpCookie aCookies = new System.Web.HttpCookie("fUser");

                                aCookies["UserID"] = L_DataReader["UserID"].ToString();
                                aCookies["UserType"] = L_DataReader["UserType"].ToString();
                                aCookies["UserName"] = LorvobexFunction.OutputText(L_DataReader["UserName"].ToString());
                                aCookies["NickName"] = Server.UrlEncode(LorvobexFunction.OutputText(L_DataReader["NickName"].ToString()));
                                aCookies["UserFace"] = L_DataReader["UserFace"].ToString();

                                aCookies.Expires = System.DateTime.Now.AddDays(1.0D);
                                System.Web.HttpContext.Current.Response.Cookies.Add(aCookies);
                                // The session keeps the same id and type as ints. topic and
                                // topic_edit cast them back with (int) and require them together
                                // with the cookie.
                                Session["fUserID"] = System.Convert.ToInt32(L_DataReader["UserID"].ToString());
                                Session["fUserType"] = System.Convert.ToInt32(L_DataReader["UserType"].ToString());

                                // A remEmail value that is not a valid integer throws inside the
                                // try, the empty catch swallows it, and the value is treated as 0.
                                int fREMEmail = 0;
                                try
                                {
                                    if (Request["remEmail"] != null)
                                    {
                                        fREMEmail = System.Convert.ToInt32(Request["remEmail"].ToString());
                                    }
                                }
                                catch
                                {
                                }
                                // A value of 1 stores the user name in a remEmail cookie for 365
                                // days. Any other value sets the response's remEmail cookie to
                                // expire now, which has the browser drop a previously saved one.
                                if (fREMEmail == 1)
                                {
                                    System.Web.HttpCookie remCookies = new System.Web.HttpCookie("remEmail");
                                    remCookies.Value = LorvobexFunction.OutputText(L_DataReader["UserName"].ToString());
                                    remCookies.Expires = System.DateTime.Now.AddDays(365.0D);
                                    System.Web.HttpContext.Current.Response.Cookies.Add(remCookies);
                                }
                                else
                                {
                                    System.Web.HttpContext.Current.Response.Cookies["remEmail"].Expires = System.DateTime.Now.AddDays(0.0D);
                                }

                                // The success path has no Response.End, so execution continues to
                                // the reader cleanup after the alert is written.
                                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜你，登录成功！\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(backurl) + "';</script>");
                            }
                            else
                            {
                                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，帐号/密码不正确！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(backurl) + "';</script>");
                                Response.End();
                            }
                        }
                        else
                        {
                            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，帐号/密码不正确！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "?backurl=" + HttpUtility.UrlEncode(backurl) + "';</script>");
                            Response.End();
                        }

                        //强制关闭读取器
                        L_DataReader.Close();
                        L_DataReader.Dispose();
                    }
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region << 重设密码 setpass.aspx setpass.aspx.cs >>
    /// <summary>
    /// Shows the reset-password form for the id parameter. On act=save it stores a new password for
    /// the user id returned by LorvobexGroup.SvcGet.
    /// </summary>
    public class setpass : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region  protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 重设密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // SvcGet runs once before any output. Its return value is not kept here; the save
            // branch calls it again and uses that result.
            LorvobexGroup.SvcGet();

            string fIndent = "";
            if (Request["id"] != null)
            {
                fIndent = Request["id"].ToString();
            }
            // The raw id parameter is passed to out_setpass so the form can be built for it.
            Response.Write(LorvobexHtml.out_setpass(fIndent));

            if (Request["act"] != null)
            {
                if (string.Compare(Request["act"].ToString(), "save") == 0)
                {
                    // The user whose password changes is whatever SvcGet returns, not a value read
                    // from the posted form.
                    int fUserID = LorvobexGroup.SvcGet();
                    string fUserPass = "";

                    if (Request["iUserPass1"] != null)
                    {
                        fUserPass = Request["iUserPass1"].ToString();
                    }

                    // Only a password that passes IsPass is stored, in its MD5 form so that
                    // login's comparison matches. Every Lorvobex_Svcs row for that user is then
                    // deleted, and the browser goes to login.
                    if (LorvobexFunction.IsPass(fUserPass) == true)
                    {
                        LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [UserPass]='" + LorvobexFunction.MD5(fUserPass) + "' where [UserID]=" + fUserID + "");
                        LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Svcs]  where [UserID]=" + fUserID + "");
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n重设密码已经生效，请牢记新密码！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }
                    else
                    {
                        // An invalid password sends the browser back one history step to the form
                        // and ends the request.
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，密码格式错误！\\n');window.location.href='javascript:history.back(-1);';</script>");
                        Response.End();
                    }
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region 审请创建小组  apply.aspx apply.aspx.cs
    /// <summary>
    /// Renders the group application form and stores an application row on act=save. Visitors who
    /// are not logged in may also submit; their row gets UserID 0.
    /// </summary>
    public class apply : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region  protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 审请创建小组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Response.Write(LorvobexHtml.out_apply());

            if (Request["act"] != null)
            {
                if (string.Compare(Request["act"].ToString(), "save") == 0)
                {
                    // The user id is read from the session only when the fUser cookie exists.
                    // Convert.ToInt32 of a missing (null) session value yields 0.
                    int fUserID = 0;
                    if (Request.Cookies["fUser"] != null)
                    {
                        fUserID = System.Convert.ToInt32(Session["fUserID"]);
                    }
                    string fCall = "";
                    string fEmail = "";
                    string fIntro = "";
                    // The applicant name and introduction go through XssRemove and InputText, the
                    // e-mail through InputText only.
                    if (Request["iAppCall"] != null)
                    {
                        fCall = LorvobexFunction.InputText(LorvobexFunction.XssRemove(Request["iAppCall"].ToString()));
                    }
                    if (Request["iAppEmail"] != null)
                    {
                        fEmail = LorvobexFunction.InputText(Request["iAppEmail"].ToString());
                    }
                    if (Request["iAppIntro"] != null)
                    {
                        fIntro = LorvobexFunction.InputText(LorvobexFunction.XssRemove(Request["iAppIntro"].ToString()));
                    }
                    // Three checks run in order, each ending the request with its own alert and a
                    // return to apply: an empty name, an e-mail failing IsEmail, then an empty
                    // introduction.
                    if (fCall.Length < 1)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入申请人称呼！\\n');window.location.href='apply." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }
                    if (LorvobexFunction.IsEmail(fEmail) == false)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入正确的邮箱格式！\\n');window.location.href='apply." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }
                    if (fIntro.Length < 1)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入小组名称及介绍！\\n');window.location.href='apply." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }

                    // After validation, the three values are cut by stringCutDb to 23, 99 and 199.
                    fCall = LorvobexFunction.stringCutDb(fCall, 23);
                    fEmail = LorvobexFunction.stringCutDb(fEmail, 99);
                    fIntro = LorvobexFunction.stringCutDb(fIntro, 199);

                    // The row records the submission time from DateTime.Now, and the browser then
                    // returns to the site root.
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "insert into [Lorvobex_Applys]([UserID],[AppCall],[AppEmail],[AppIntro],[AddTime]) values(" + fUserID + ",'" + fCall + "','" + fEmail + "','" + fIntro + "','" + System.DateTime.Now + "')");
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n感谢您，申请创建小组提交成功！\\n');window.location.href='/';</script>");
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region 首页  index.aspx index.aspx.cs
    public class index : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region  protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 首页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            LorvobexVersion.Copyright();
            Response.Write(LorvobexHtml.out_index());
        }
        #endregion
        #endregion
    }
    #endregion

    #region << 搜索 search.aspx search.aspx.cs >>
    /// <summary>
    /// Search page: takes the term from wd and the page from pn, and writes the HTML returned by
    /// LorvobexHtml.Search.
    /// </summary>
    public class search : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region protected void Page_Load(object sender, System.EventArgs e) 话题搜索
        /// <summary>
        /// 话题搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string fWD = "";
            if (Request["wd"] != null)
            {
                // The search term has its HTML removed and then InputText applied. When wd is
                // absent the term stays empty and is still passed on.
                fWD = LorvobexFunction.InputText(LorvobexFunction.HTMLRemove(Request["wd"].ToString()));
            }

            int fPage = 1;
            if (Request["pn"] != null)
            {
                // pn defaults to 1; non-numeric text throws from Convert.ToInt32.
                fPage = System.Convert.ToInt32(Request["pn"].ToString());
            }

            Response.Write(LorvobexHtml.Search(fPage, fWD));
        }
        #endregion
        #endregion
    }
    #endregion

    #region << 话题编辑词 topic_edit.aspx topic_edit.aspx.cs >>
    /// <summary>
    /// Lets the owner of a topic edit its title and content. Ownership is checked on every request,
    /// and checked again when act=save arrives.
    /// </summary>
    public class topic_edit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region //编辑话题 protected void Page_Load(object sender, System.EventArgs e)
        //编辑话题
        protected void Page_Load(object sender, System.EventArgs e)
        {
            int fUserID = 0;
            // Both the fUser cookie and the session fUserID are required. Otherwise the alert
            // sends the browser to login and Response.End stops the request.
            if (Request.Cookies["fUser"] == null || Session["fUserID"] == null)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n编辑话题，请先登录！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                Response.End();
            }
            else
            {
                fUserID = (int)Session["fUserID"];
            }

            // The topic id comes from RequestIsNumber with the name "id".
            int fID = LorvobexFunction.RequestIsNumber("id");
            int fUserDB = 0;
            // If the owner lookup throws, for example because no row matches and the null result
            // cannot be cast to int, the empty catch leaves fUserDB at 0.
            try
            {
                fUserDB = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID] from [Lorvobex_Topics] where [TopicID]=" + fID + "");
            }
            catch { }
            // The edit is allowed only when the topic's UserID equals the session user id. Any
            // mismatch gets the no-permission alert and ends the request.
            if (fUserID != fUserDB)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n没有权限，请先登录！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                Response.End();
            }

            // The edit form is written only after the owner check has passed.
            Response.Write(LorvobexHtml.out_topic_edit(fID));

            if (Request["act"] != null)
            {
                if (string.Compare(Request["act"].ToString(), "save") == 0)
                {
                    // On save, the id and owner are read again, along with the group id used for
                    // the final redirect.
                    int fID2 = LorvobexFunction.RequestIsNumber("id");

                    int fUserDB2 = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID] from [Lorvobex_Topics] where [TopicID]=" + fID2 + "");
                    int fGID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupID] from [Lorvobex_Topics] where [TopicID]=" + fID2 + "");

                    if (fUserID != fUserDB2)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n没有权限，请先登录！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }
                    string fTitle = "";
                    string fText = "";
                    string fContent = "";

                    if (Request["iTitle"] != null)
                    {
                        fTitle = LorvobexFunction.InputText(LorvobexFunction.XssRemove(Request["iTitle"].ToString()));
                    }
                    if (Request["iContent"] != null)
                    {
                        fContent = LorvobexFunction.InputText(LorvobexFunction.XssRemove(Request["iContent"].ToString()));
                    }
                    // The title is cut to 80, and the intro (content with HTML removed) is cut to
                    // 200, before the emptiness checks. A title made only of spaces is still
                    // refused by the Trim test.
                    fTitle = LorvobexFunction.stringCutDb(fTitle, 80);
                    fText = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(fContent), 200);

                    if (fTitle.Trim().Length < 1)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，标题必须填写！\\n');window.location.href='/topic_edit." + LorvobexHtml.gRwSuffix + "?id=" + fID2 + "';</script>");
                        Response.End();
                    }
                    if (fContent.Trim().Length < 1)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请填写点内容吧！\\n');window.location.href='/topic_edit." + LorvobexHtml.gRwSuffix + "?id=" + fID2 + "';</script>");
                        Response.End();
                    }
                    // Keywords and description both start empty. Keywords therefore always come
                    // from LorvobexAuto.ExtTags on the content, and the description from the
                    // content's HTML-free text cut to 200.
                    string fKeywords = "";
                    string fDescription = "";
                    if (string.Compare(fKeywords, "") == 0)
                    {
                        fKeywords = LorvobexAuto.ExtTags(fContent);
                    }
                    if (string.Compare(fDescription, "") == 0)
                    {
                        fDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(fContent), 200);
                    }
                    // Full-width commas (，) and enumeration commas (、) become ASCII commas before
                    // the keywords are cut to 100. For example, 音乐、电影 becomes 音乐,电影.
                    fKeywords = fKeywords.Replace("，", ",").Replace("、", ",");
                    fKeywords = LorvobexFunction.stringCutDb(fKeywords, 100);
                    fDescription = LorvobexFunction.stringCutDb(fDescription, 200);

                    // A single update rewrites title, intro, content, keywords and description.
                    // The topic's group, owner and counters are not touched.
                    string L_Sql = "update [Lorvobex_Topics] set [Title]='" + fTitle + "',[Intro]='" + fText + "',[Content]='" + fContent + "',[Keywords]='" + fKeywords + "',[Description]='" + fDescription + "' where [TopicID]=" + fID2 + "";
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, L_Sql);

                    // LorvobexGroup.AttachmentUpdate then receives the user id and topic id, only
                    // after the topic row has been saved.
                    LorvobexGroup.AttachmentUpdate(fUserID, fID2);
                    
                    // On success the browser goes to the topic's group page, not back to the
                    // topic.
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，话题编辑成功！\\n');window.location.href='/group/" + fGID + "." + LorvobexHtml.gRwSuffix + "';</script>");
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region 小组  group.aspx group.aspx.cs
    /// <summary>
    /// Shows one page of a group's topic list and counts the view.
    /// </summary>
    public class group : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region protected void Page_Load(object sender, System.EventArgs e) 小组
        /// <summary>
        /// 小组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // gid and Page are parsed like topic's tid and Page: they default to 0 and 1, and
            // non-numeric text throws FormatException.
            int fGID = 0;
            if (Request["gid"] != null)
            {
                fGID = System.Convert.ToInt32(Request["gid"].ToString());
            }

            int fPage = 1;
            if (Request["Page"] != null)
            {
                fPage = System.Convert.ToInt32(Request["Page"].ToString());
            }

            Response.Write(LorvobexHtml.out_group(fGID, fPage));

            // The group's ViewCount rises on every request, after the HTML has been written.
            string L_Sql = "update [Lorvobex_Groups] set [ViewCount]=[ViewCount]+1 where [GroupID]=" + fGID + "";
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, L_Sql);
        }
        #endregion
        #endregion
    }
    #endregion

    #region 频道排行榜  rank.aspx rank.aspx.cs
    public class rank : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region   protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 频道排行榜
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            LorvobexVersion.Copyright();

            Response.Write(LorvobexHtml.out_rank());
        }
        #endregion
        #endregion
    }
    #endregion

    #region<<找回密码  getpass.aspx getpass.aspx.cs>>
    /// <summary>
    /// First half of password recovery. On act=save it looks up the account by e-mail and calls
    /// LorvobexGroup.SvcSend with its id; setpass completes the reset.
    /// </summary>
    public class getpass : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region  protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Response.Write(LorvobexHtml.out_getpass());

            if (Request["act"] != null)
            {
                if (string.Compare(Request["act"].ToString(), "save") == 0)
                {
                    string fMailAddress = "";
                    if (Request["iUserName"] != null)
                    {
                        fMailAddress = Request["iUserName"].ToString();
                    }
                    // An invalid e-mail and an unknown account both give the same alert and return
                    // to getpass.
                    if (LorvobexFunction.IsEmail(fMailAddress) == false)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，邮件错误！\\n');window.location.href='/getpass." + LorvobexHtml.gRwSuffix + "';</script>");
                        Response.End();
                    }

                    using (System.Data.SqlClient.SqlDataReader L_DataReader = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users] where [UserName]='" + LorvobexFunction.InputText(fMailAddress) + "'"))
                    {
                        if (L_DataReader.Read())
                        {
                            // SvcSend receives the user id and the value 1. The alert that follows
                            // tells the user a reset link was mailed to the entered address, and
                            // Response.End stops the request.
                            LorvobexGroup.SvcSend(System.Convert.ToInt32(L_DataReader["UserID"].ToString()), 1);
                            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n我们已将重设密码邮件的链接发到你的邮箱：" + fMailAddress + " 请前往您的邮箱查收邮件。！\\n');window.location.href='/';</script>");
                            Response.End();
                        }
                        else
                        {
                            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，邮件错误！\\n');window.location.href='/getpass." + LorvobexHtml.gRwSuffix + "';</script>");
                            Response.End();
                        }

                        //强制关闭读取器
                        L_DataReader.Close();
                        L_DataReader.Dispose();
                    }
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region 话题标签 tag.aspx tag.aspx.cs
    /// <summary>
    /// Shows a page of topics for one tag. pn gives the page (default 1) and tid the tag id
    /// (default 0), passed to out_tag in that order.
    /// </summary>
    public class tag : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region 话题标签
        /// <summary>
        /// 话题标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            LorvobexVersion.Copyright();

            int fPageNumber = 1;
            if (Request["pn"] != null)
            {
                fPageNumber = System.Convert.ToInt32(Request["pn"].ToString());
            }

            int fTagID = 0;
            if (Request["tid"] != null)
            {
                fTagID = System.Convert.ToInt32(Request["tid"].ToString());
            }

            Response.Write(LorvobexHtml.out_tag(fPageNumber, fTagID));
        }
        #endregion
        #endregion
    }
    #endregion

    #region << 退出登录 quit.aspx quit.aspx.cs >>
    /// <summary>
    /// Logs the user out by expiring the fUser cookie and removing the session values, then
    /// redirects to the referrer.
    /// </summary>
    public class quit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region << 输出方法 >>
        #region << 属性 - 成员只读属性(Property) >>
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        #endregion
        #region  protected void Page_Load(object sender, System.EventArgs e)
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Cleanup runs only when the request carries fUser. Setting the cookie to expire 88
            // days in the past makes the browser delete it.
            if (Request.Cookies["fUser"] != null)
            {
                //删除当前进程中的Cookie
                Response.Cookies["fUser"].Expires = System.DateTime.Now.AddDays(-88.0D);
                // Removing fUserID and fUserType undoes what login stored, so the
                // cookie-and-session checks in topic and topic_edit fail from now on.
                Session.Remove("fUserID");
                Session.Remove("fUserType");
            }

            string backurl = "/";

            if (Request.UrlReferrer != null)
            {
                // Unlike login, this uses the full referrer URL, not only its path and query.
                backurl = Request.UrlReferrer.ToString();
            }
            // Referrers on the register, login, topic_add or topic_edit pages, or under /user/,
            // are replaced by the root.
            if (backurl.IndexOf("register.") > -1 | backurl.IndexOf("login.") > -1 | backurl.IndexOf("/user/") > -1 | backurl.IndexOf("topic_add.") > -1 | backurl.IndexOf("topic_edit.") > -1)
            {
                backurl = "/";
            }

            // Response.Redirect sends the browser to the chosen address and ends the request.
            Response.Redirect(backurl);
        }
        #endregion
        #endregion
    }
    #endregion
}
