/*
 * Shows the new-topic form for group gid and, on act=save, stores a topic for the logged-in
 * member. The group's TopicLimit decides between publishing at once, holding the topic for review
 * and refusing the post. Title and content are cleaned and cut, and intro, keywords and
 * description are derived from the content. After the Lorvobex_Topics row is inserted, the topic
 * counters on the group and the member go up by one, and AttachmentUpdate is called for the
 * member.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Lorvobex.Group
{
    public partial class topic_add : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //判断是否登录
            if (Request.Cookies["fUser"] == null || Session["fUserID"] == null)
            {
                // Both the fUser cookie and the session ID set at registration are required. If
                // either is missing, the request ends with a redirect to the login page.
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n发表帖子，请先登录！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                Response.End();
            }
            //群组ID
            int iGroupID = 0;
            if (Request["gid"] != null)
            {
                // gid is converted before use, so only an integer reaches the SQL below. A missing
                // gid leaves 0, and a non-numeric one makes Convert.ToInt32 throw.
                iGroupID = Convert.ToInt32(Request["gid"].ToString());
            }
            Response.Write(LorvobexHtml.out_topic_add(iGroupID));
            if (Request["act"] != null && String.Compare(Request["act"].ToString(), "save") == 0)
            {
                //限帖设置
                int iTopicLimit = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [TopicLimit] from [Lorvobex_Groups] where [GroupID]=" + iGroupID);
                //是否审核
                int iIsAudit = 0;
                // A TopicLimit of 2 stores the topic with IsAudit=1. A value of 3 blocks posting
                // for members whose UserType is below 8. Other values publish with IsAudit=0.
                if (iTopicLimit == 2)//先审后发
                {
                    iIsAudit = 1;
                }
                //会员信息
                int iUserID = 0;
                int iUserType = 0;
                string iNickName = "";
                if (Request.Cookies["fUser"] != null)//注册会员
                {
                    // The login check above already required this cookie and the session, so this
                    // branch always runs. UserType comes from the session, not from the cookie.
                    iUserID = (int)Session["fUserID"];
                    iUserType = (int)Session["fUserType"];
                    iNickName = Server.UrlDecode(Request.Cookies["fUser"]["NickName"].ToString());
                }
                //验证权限
                if (iTopicLimit == 3 & iUserType < 8)//禁言
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n禁止发布帖子！\\n');window.location.href='/group/" + iGroupID + "." + LorvobexHtml.gRwSuffix + "';</script>");
                    Response.End();
                }
                //表单内容
                string sTitle = "";
                string sIntro = "";
                string sContent = "";
                if (Request["iTitle"] != null)
                {
                    // XssRemove runs before InputText on both fields. The emptiness tests come
                    // only after cleaning and the 80-byte title cut, so input that is stripped
                    // away entirely counts as empty.
                    sTitle = LorvobexFunction.XssRemove(Request["iTitle"].ToString());
                    sTitle = LorvobexFunction.InputText(sTitle);
                }
                if (Request["iContent"] != null)
                {
                    sContent = LorvobexFunction.XssRemove(Request["iContent"].ToString());
                    sContent = LorvobexFunction.InputText(sContent);
                }
                //标题及摘要处理
                sTitle = LorvobexFunction.stringCutDb(sTitle, 80);
                // The intro is the content with its HTML removed, cut to 200 bytes. The
                // description below is derived the same way.
                sIntro = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sContent), 200);
                //验证数据
                if (sTitle.Trim().Length < 1)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，标题必须填写！\\n');window.location.href='/topic_add."+LorvobexHtml.gRwSuffix+"?gid="+iGroupID+"';</script>");
                    Response.End();
                }
                if (sContent.Trim().Length < 1)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请填写点内容吧！\\n');window.location.href='/topic_add."+LorvobexHtml.gRwSuffix+"?gid="+iGroupID+"';</script>");
                    Response.End();
                }
                //基础信息
                int iIsTop = 0;
                int iIsElite = 0;
                int iViewCount = 0;
                int iPostCount = 0;
                //SEO
                string sKeywords = "";
                string sDescription = "";
                if (String.Compare(sKeywords, "") == 0)
                {
                    // Both SEO fields start empty, so the keywords always come from ExtTags on the
                    // content.
                    sKeywords = LorvobexAuto.ExtTags(sContent);
                }
                if (String.Compare(sDescription, "") == 0)
                {
                    sDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sContent), 200);
                }
                // Full-width commas and 、 are turned into ASCII commas before the 100-byte cut.
                sKeywords = sKeywords.Replace("，", ",").Replace("、", ",");
                sKeywords = LorvobexFunction.stringCutDb(sKeywords, 100);
                sDescription = LorvobexFunction.stringCutDb(sDescription, 200);
                //存入数据库
                string strSQL = "insert into [Lorvobex_Topics]([IsAudit],[GroupID],[UserID],[NickName],[Title],[Intro],[Content],[IsTop],[IsElite],[ViewCount],[PostCount],[PubIP],[PubTime],[UpdateTime],[Keywords],[Description],[IsCover],[CoverPath]) values('" + iIsAudit + "','" + iGroupID + "','" + iUserID + "',@NickName,@Title,@Intro,@Content,'" + iIsTop + "','" + iIsElite + "','" + iViewCount + "','" + iPostCount + "',@PubIP,'" + DateTime.Now + "','" + DateTime.Now + "',@Keywords,@Description,'0','')";
                SqlParameter[] topicParams = new SqlParameter[]
                {
                    new SqlParameter("@NickName", (object)iNickName ?? ""),
                    new SqlParameter("@Title", (object)sTitle ?? ""),
                    new SqlParameter("@Intro", (object)sIntro ?? ""),
                    new SqlParameter("@Content", (object)sContent ?? ""),
                    new SqlParameter("@PubIP", (object)LorvobexFunction.GetClientIP() ?? ""),
                    new SqlParameter("@Keywords", (object)sKeywords ?? ""),
                    new SqlParameter("@Description", (object)sDescription ?? "")
                };
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSQL, topicParams);
                //更新统计数
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Groups] set [TopicCount]=[TopicCount]+1,[UpdateTime]='" + DateTime.Now + "' where [GroupID]=" + iGroupID);
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [TopicCount]=[TopicCount]+1 where [UserID]=" + iUserID);
                // AttachmentUpdate receives the member ID and 0, because the new topic's ID is
                // never read back.
                LorvobexGroup.AttachmentUpdate(iUserID, 0);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，帖子发布成功！\\n');window.location.href='/group/" + iGroupID + "." + LorvobexHtml.gRwSuffix + "';</script>");
            }
        }
    }
}
