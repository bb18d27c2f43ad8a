/*
 * Edits a comment's text and the admin reply to it. On first load it reads the comment by its
 * numeric CommentID and shows the nickname, content and reply. It also builds a title link back to
 * the comment list at the same page. Saving filters both texts and cuts each to 900, then writes
 * them with the current time as the reply time. It then finds the comment's post and regenerates
 * that post's HTML before alerting and returning to the list.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Lorvobex.Blog;

namespace Lorvobex.Blog
{
    public partial class admin_Post_CommentEdit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both calls run on every request, including postbacks, before any database access.
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            if (!IsPostBack)
            {
                // RequestIsNumber supplies an int, so the concatenated query gets a number rather
                // than raw request text.
                int CommentID = LorvobexFunction.RequestIsNumber("CommentID");
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Comments] where [CommentID]=" + CommentID);
                if (dr.Read())
                {
                    Label1.Text = LorvobexFunction.OutputText(dr["NickName"].ToString());
                    Content.Text = LorvobexFunction.OutputText(dr["Content"].ToString());
                    ReplyContent.Text = LorvobexFunction.OutputText(dr["ReplyContent"].ToString());
                }
                dr.Close();
                dr.Dispose();
                // The page defaults to 1; a non-numeric Page value makes Convert.ToInt32 throw a
                // FormatException.
                int page = 1;
                if (Request["Page"] != null)
                {
                    page = Convert.ToInt32(Request["Page"].ToString());
                }
                ftitle.InnerHtml = "编辑评论&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('CommentShow.aspx?page=" + page + "');\" >返回管理</a>";
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int CommentID = LorvobexFunction.RequestIsNumber("CommentID");
            string Content = LorvobexFunction.InputText(this.Content.Text.ToString());
            string ReplyContent = LorvobexFunction.InputText(this.ReplyContent.Text.ToString());
            // The cut is applied after InputText, so the 900 limit counts the filtered text, not
            // what was typed.
            Content = LorvobexFunction.stringCutDb(Content, 900);
            ReplyContent = LorvobexFunction.stringCutDb(ReplyContent, 900);
            // ReplyTime is set from DateTime.Now converted to text with the server's current
            // culture.
            string sSQL = "update  [Lorvobex_Comments] set [Content]='" + Content + "',[ReplyContent]='" + ReplyContent + "',[ReplyTime]='" + DateTime.Now + "' where [CommentID]=" + CommentID;
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sSQL);

            int page = 1;
            if (Request["Page"] != null)
            {
                page = Convert.ToInt32(Request["Page"].ToString());
            }

            // The PostID is read from the comment row so the right post page can be rebuilt.
            int PostID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [PostID] from  [Lorvobex_Comments] where [CommentID]=" + CommentID, null);
            // Regeneration runs after the update, so the rebuilt post output contains the edited
            // comment and reply.
            LorvobexHtml.HtmlPost(PostID);
            Response.Write("<script language='javascript'>alert('" + "\\n提示：\\n\\n恭喜您，评论编辑回复成功！\\n" + "');window.location.href='CommentShow.aspx?page=" + page + "';</script>");
        }
    }
}
