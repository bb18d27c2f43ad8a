/*
 * Deletes a topic or a single post for the user who wrote it. The caller needs the fUser cookie
 * and an fUserID session value. A missing or non-numeric delid, or an empty act, ends with
 * "security error". For act "t", the topic's posts and the topic are removed and the browser goes
 * to the group page. For act "p", one post is removed and the browser returns to its topic.
 * Deletion happens only when the stored UserID equals the session's, and each path then refreshes
 * counts with LorvobexGroup.CountUpdate.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    /// <summary>
    ///删除文章帖子
    /// </summary>
    public partial class common_del : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
     
            int user_id = 0;
         
            //判断是否有权限
           
            if (Request.Cookies["fUser"] == null || Session["fUserID"] == null)
            {
                Response.Write("<script language='javascript'>alert('" + @"\n" + @"提示：" + @"\n" + @"\n" + @"编辑话题，请先登录！" + @"\n" + "');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                Response.End();
            }
            else
            {
                // The session value must hold a boxed int, or this cast throws.
                user_id = (int)Session["fUserID"];
            }

           
            //执行删除操作

            int del_id = 0;
            string act = "";

            // A missing or malformed value is swallowed here and leaves del_id at 0 or act empty,
            // and the check below rejects both.
            try
            {
                del_id = Convert.ToInt32(Request["delid"].ToString());
                act = Request["act"].ToString();
            }
            catch
            { }

            if (del_id == 0 | string.Compare(act, "") == 0)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
                return;
            }


            //删除帖子
            if (string.Compare(act, "t") == 0)
            {
                int del_user_id = 0;
                try
                {
                    // If the lookup throws, the catch leaves del_user_id at 0, so the ownership
                    // test below fails for any user whose ID is not 0.
                    del_user_id = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID] from [Lorvobex_Topics] where [TopicID]=" + del_id + "", null);
                }
                catch
                { }
               

                // When the user is not the owner, nothing is deleted and there is no redirect, so
                // the request ends with an empty page.
                if (user_id == del_user_id)
                {

                    // The group ID is read before the delete because the topic row is gone
                    // afterwards, and the redirect needs it.
                    int del_GroupID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupID] from [Lorvobex_Topics] where [TopicID]=" + del_id + "", null);

                    // Posts are removed before their topic so that no post is left pointing at a
                    // deleted topic.
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete  from [Lorvobex_Posts] where [TopicID]=" + del_id + "", null);
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete  from [Lorvobex_Topics] where [TopicID]=" + del_id + "", null);

                   


                    //更新统计信息
                    LorvobexGroup.CountUpdate();

                    Response.Redirect("/group/" + del_GroupID + "." + LorvobexHtml.gRwSuffix + "");

                    Response.End();
                }

            }


            //删除贴子
            if (string.Compare(act, "p") == 0)
            {
                int del_user_id = 0;
                try
                {
                    del_user_id = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID] from [Lorvobex_Posts] where [PostID]=" + del_id + "", null);
                }
                catch
                { }
                

                if (user_id == del_user_id)
                {
                    // The topic ID is read before the post is deleted so the redirect back to the
                    // topic can still use it.
                    int del_TopicID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [TopicID] from [Lorvobex_Posts] where [PostID]=" + del_id + "", null);


                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Posts] where [PostID]=" + del_id + "", null);

                    //更新统计信息
                    LorvobexGroup.CountUpdate();

                    Response.Redirect("/topic/" + del_TopicID + "." + LorvobexHtml.gRwSuffix + "");
                    Response.End();
                }
        
            }
            
        }
    }
}
