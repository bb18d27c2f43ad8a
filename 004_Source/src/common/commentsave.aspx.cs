/*
 * Accepts a comment form post, checks it, stores it and replies with a script that shows an alert
 * and then navigates. The checks run in order: the referrer must contain the configured site URL,
 * a cookie counter limits how often a browser can comment, the captcha must match
 * Session["vCode"], and the content must not be empty. Each failed check writes an alert script
 * and ends the response. A comment that passes is inserted with parameters and the post's
 * CommentCount is incremented. Then either a review notice is shown or the post page is
 * regenerated and reloaded.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Lorvobex.Blog
{
    public class common_commentsave : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //如果不是本站提交的评论，一律不通过       
            string sUrl = "";
            try
            {
                // UrlReferrer is null when no Referer header is sent. ToString then throws, the
                // empty catch leaves sUrl as "", and the next check refuses the post.
                sUrl = HttpContext.Current.Request.UrlReferrer.ToString();
            }
            catch
            {  }
            string iSiteUrl = LorvobexFunction.OutputText(LorvobexFunction.XMLRead(@"/xml/webconfig.config", "configuration.SiteUrl"));
            // The non-short-circuit | evaluates both sides, which works because sUrl is never null
            // at this point. IndexOf is a plain substring test on the whole referrer.
            if (string.Compare(sUrl, "") == 0 | sUrl.IndexOf(iSiteUrl)<0)
            {
                Response.Write("<script language='javascript'>alert('\\n提交错误！\\n');window.location.href='javascript:history.go(-1)';</script>");
                Response.End();
            }
            //一个用户最多每小时是10评论，并写入COOKIES
            if (Request.Cookies["INumber"] != null)
            {
                // The test runs before the increment, so a value of 10 still passes and becomes
                // 11, and the next request carrying 11 is refused.
                if (Convert.ToInt32(Request.Cookies["INumber"].Value.ToString()) > 10)
                {
                    Response.Write("<script language='javascript'>alert('\\n请不要太频繁评论哦！\\n');window.location.href='javascript:history.go(-1)';</script>");
                    Response.End();
                }
                else
                {
                    // Indexing Response.Cookies by name creates the outgoing cookie, and unlike
                    // the first-visit branch it sets no expiry.
                    Response.Cookies["INumber"].Value = Convert.ToString(Convert.ToInt32(Request.Cookies["INumber"].Value.ToString()) + 1);
                }
            }
            else
            {            
                HttpCookie ck = new HttpCookie("INumber");
                ck.Value = "1";
                // The counter starts at 1 with a one-hour lifetime, which is what ties the limit
                // to an hour.
                ck.Expires = DateTime.Now.AddHours(1);
                HttpContext.Current.Response.Cookies.Add(ck);
            }
            //验证码
            string mcode = "";
            string vcode = "";
            if (Request["mcode"] != null)
            {
                mcode=Request["mcode"].ToString();
            }
            if (Session["vCode"] != null)
            { 
                vcode=Session["vCode"].ToString();
            }
            // An empty session value always fails, so a post made without first loading the code
            // image is refused. The comparison is case-sensitive and the image stores lowercase,
            // so mcode must be typed in lowercase.
            if (vcode == "" || String.Compare(mcode, vcode) != 0)
            {
                Response.Write("<script language='javascript'>alert('\\n验证码错误！\\n');window.location.href='javascript:history.go(-1)';</script>");
                Response.End();
            }
            #region 写入数据库
            //是否自动通过审核
            int iIsAudit = 0;
            // With gCommentAudit equal to 1 the row gets IsAudit 1 and the review message is shown
            // later. Any other value stores 0 and regenerates the post page straight away.
            if (LorvobexHtml.gCommentAudit == 1)
            {
                iIsAudit = 1;
            }
            //评论文章ID
            int iPostID = 0;
            if (Request["id"] != null)
            {
                // When id is absent, iPostID stays 0 and the insert and count update below use
                // that value.
                iPostID = LorvobexFunction.RequestIsNumber("id");
            }
            //评论者
            string iNickname = "匿名";
            string iContent = "";
            string iReturnURL = "";
            if (Request["iNickName"] != null)
            {
                iNickname = LorvobexFunction.InputText(Request["iNickName"].ToString());
            }
            if (Request["iContent"] != null)
            {
                // Content passes through XssRemove, then InputText, and is then cut by stringCutDb
                // with a limit of 800.
                iContent = LorvobexFunction.stringCutDb(LorvobexFunction.InputText(LorvobexFunction.XssRemove(Request["iContent"].ToString())),800);
            }
            if (Request["returnURL"] != null)
            {
                iReturnURL = Request["returnURL"].ToString();
                //只返回本站地址
                if (!iReturnURL.StartsWith("/") || iReturnURL.StartsWith("//") || iReturnURL.StartsWith("/\\"))
                {
                    iReturnURL = "/";
                }
            }
            //如为空则提示返回
            if (String.Compare("", iContent) == 0)
            {
                Response.Write("<script language='javascript'>alert('\\n请你填写评论！\\n');window.location.href='javascript:history.go(-1)';</script>");
                Response.End();
            }
            //记录上次评论昵称到COOKIES
            HttpCookie ck1 = new HttpCookie("comment_nikename");
            // The nickname is URL-encoded as UTF-8 so that non-ASCII names fit in a cookie value.
            // It is kept for 365 days to prefill later comments.
            ck1.Value = HttpUtility.UrlEncode(iNickname, System.Text.Encoding.UTF8);
            ck1.Expires = DateTime.Now.AddDays(365);
            HttpContext.Current.Response.Cookies.Add(ck1);
            //写入数据
            string strSql = "insert into [Lorvobex_Comments]([IsAudit],[PostID],[Nickname],[Content],[ReplyContent],[ReplyTime],[IsElite],[PubIP],[PubTime]) values(@IsAudit,@PostID,@Nickname,@Content,'','1900-1-1',0,@PubIP,@PubTime)";
            SqlParameter[] parms = new SqlParameter[]
            {
                new SqlParameter("@IsAudit", iIsAudit),
                new SqlParameter("@PostID", iPostID),
                new SqlParameter("@Nickname", iNickname),
                new SqlParameter("@Content", iContent),
                new SqlParameter("@PubIP", LorvobexFunction.GetClientIP()),
                new SqlParameter("@PubTime", System.DateTime.Now)
            };
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, parms);
            //更新评论数
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Posts] set [CommentCount]=[CommentCount]+1,[UpdateTime]='" + DateTime.Now + "' where [PostID]=" + iPostID, null);
            //审核通过情况
            if (LorvobexHtml.gCommentAudit == 1)
            {
                // JavaScriptStringEncode stops quotes in the return URL from ending the script
                // string early.
                Response.Write("<script language='javascript'>alert('\\n谢谢您的评论,审核通过就会显示\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(iReturnURL) + "';</script>");
                Response.End();
            }
            else
            { 
                //更新文章
                LorvobexHtml.HtmlPost(iPostID);
                // r.Next() adds a random query value, so the browser fetches the regenerated page
                // instead of a cached copy.
                Random r = new Random();
                Response.Write("<script language='javascript'>alert('\\n谢谢您的评论\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(iReturnURL) + "?" + r.Next() + "';</script>");
                Response.End();
            }

            #endregion
        }
    }
}
