/*
 * Serves the comment admin list and, through query-string flags, deletes comments or sets their
 * elite or audit state. The page number is read first and the list is rendered. At most one action
 * then runs, because each branch ends in Response.Redirect, which by default ends the response and
 * reloads the list on the same page. IdList turns the comma-separated ID parameter into plain
 * integers for the SQL in clause.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Lorvobex.Blog
{
	///<summary>
	///功能：评论管理页。
	///</summary>
	public partial class admin_Post_CommentShow : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            LorvobexSystem.security_ifrm();                    //权限验证
            LorvobexVersion.Copyright();						//系统信息显示

			// Request lookups ignore case, so both the page= and Page= forms used by the redirects
			// below land here.
			int page = 1;
			if (Request["Page"] != null) 
			{
				page = Convert.ToInt32(Request["Page"].ToString());
			}
			this.fshow.InnerHtml = LorvobexBlog.CommentList(page);
			if (Request["delID"] != null)
			{
				// After the delete, the post named by PostID is regenerated with HtmlPost and
				// CountUpdate refreshes the counters before the redirect.
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Comments] where [CommentID] in (" + IdList(Request["delID"].ToString()) + ")", null);
				LorvobexHtml.HtmlPost(Convert.ToInt32(Request["PostID"].ToString()));
				LorvobexBlog.CountUpdate();
				Response.Redirect("CommentShow.aspx?page=" + page);
			}
			if(Request["IsElite"] != null)
			{
				// IsElite is converted with Convert.ToInt32, so a non-numeric value throws instead
				// of reaching the SQL.
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_Comments] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [CommentID] in (" + IdList(Request["CommentID"].ToString()) + ")", null);
				Response.Redirect("CommentShow.aspx?Page=" + page);
			}
			if(Request["IsAudit"] != null)
			{
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_Comments] set [IsAudit]=" + Convert.ToInt32(Request["IsAudit"].ToString()) + " where [CommentID] in (" + IdList(Request["CommentID"].ToString()) + ")", null);
				// Only the audit change regenerates the post; the elite change does not call
				// HtmlPost.
				LorvobexHtml.HtmlPost(Convert.ToInt32(Request["PostID"].ToString()));
				Response.Redirect("CommentShow.aspx?Page=" + page);
			}
		}

		//只保留逗号分隔的整数编号
		private static string IdList(string ids)
		{
			List<string> list = new List<string>();
			foreach (string id in ids.Split(','))
			{
				int value;
				// Entries that don't parse as int are dropped, and the rest are re-rendered from
				// the parsed value, e.g. " 3, x,5" yields "3,5".
				if (int.TryParse(id.Trim(), out value))
				{
					list.Add(value.ToString());
				}
			}
			// With no valid entry it returns "0", which keeps the in clause well-formed; e.g. ""
			// yields "0".
			return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
		}
	}
}
