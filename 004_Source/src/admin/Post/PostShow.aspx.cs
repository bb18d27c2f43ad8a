/*
 * Shows the post list and applies bulk actions named in the query string: delete, elite flag, top
 * flag and audit flag. Every request builds the list for the requested page before checking the
 * actions. Each action ends with Response.Redirect back to the same page, which ends the response,
 * so only the first action present in this order runs. IdList turns the comma-separated id
 * parameter into a list of plain integers for the IN clause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Lorvobex.Blog;

namespace Lorvobex.Blog
{
    public partial class admin_Post_PostShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            int page = 1;
            if (Request["Page"] != null)
            {
                page = Convert.ToInt32(Request["Page"].ToString());
            }
            // The list is built even when an action follows; on those requests the redirect
            // discards it.
            this.fshow.InnerHtml = LorvobexBlog.PostList(page);

            if (Request["delID"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Posts] where [PostID] in (" + IdList(Request["delID"].ToString()) + ")");
                // CountUpdate runs after the delete so the stored counts reflect the removed
                // posts.
                LorvobexBlog.CountUpdate();
                Response.Redirect("PostShow.aspx?Page=" + page);
            }
            if (Request["IsElite"] != null)
            {
                // The new flag value goes through Convert.ToInt32 and the target ids through
                // IdList, so only numbers reach the statement.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Posts] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [PostID] in (" + IdList(Request["PostID"].ToString()) + ")");
                Response.Redirect("PostShow.aspx?Page=" + page);
            }
            if (Request["IsTop"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Posts] set [IsTop]=" + Convert.ToInt32(Request["IsTop"].ToString()) + " where [PostID] in (" + IdList(Request["PostID"].ToString()) + ")");
                Response.Redirect("PostShow.aspx?Page=" + page);
            }
            if (Request["IsAudit"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Posts] set [IsAudit]=" + Convert.ToInt32(Request["IsAudit"].ToString()) + " where [PostID] in (" + IdList(Request["PostID"].ToString()) + ")");
                // After an audit change the post's HTML is regenerated from the PostID parameter
                // converted to a single int.
                LorvobexHtml.HtmlPost(Convert.ToInt32(Request["PostID"].ToString()));
                Response.Redirect("PostShow.aspx?Page=" + page);
            }
        }

        /// <summary>
        /// Splits on commas and keeps only parts that parse as int, rewritten in canonical form, so
        /// " 3,x,07" gives "3,7". When nothing parses it returns "0", which keeps the IN list
        /// non-empty and valid.
        /// </summary>
        private static string IdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string id in ids.Split(','))
            {
                int n;
                if (int.TryParse(id.Trim(), out n))
                {
                    list.Add(n.ToString());
                }
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
        }
    }
}
