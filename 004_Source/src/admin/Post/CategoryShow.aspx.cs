/*
 * Shows the category list and handles three query-string actions: delete, reorder and pin. Each
 * action runs after the list is rendered and ends with a redirect back to CategoryShow.aspx, which
 * reloads the list with the change. Response.Redirect ends the response, so when several actions
 * are present only the first one checked runs.
 */
using System;
using System.Data;

using System.Data.SqlClient; 

namespace Lorvobex.Blog
{  
	public class admin_Post_CategoryShow : System.Web.UI.Page //控制柄：System.Web.IHttpHandler
    {
		protected System.Web.UI.HtmlControls.HtmlTableCell fshow;
		protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected new System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }

        protected new ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }

		/// <summary>
		/// Setup the output Page_Load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">e<param>
		protected void Page_Load(object sender, System.EventArgs e) 
        {            
			// 检查 Admin 页面访问权限
			LorvobexSystem.security_ifrm();

			//版本提示
			LorvobexVersion.Copyright();
			
			//显示列表
			this.fshow.InnerHtml=LorvobexBlog.CategoryList();

			//删除处理
			if(Request["delID"]!=null){
				// delID may carry several comma-separated ids, so "3, 7" becomes "3,7". Each piece
				// goes through Convert.ToInt32, and a non-numeric piece throws before anything is
				// deleted.
				string _delID = string.Join(",", Array.ConvertAll<string, string>(Request["delID"].ToString().Split(','), delegate(string id) { return Convert.ToInt32(id.Trim()).ToString(); }));
				// The posts of the listed categories are deleted first, then the categories
				// themselves.
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Posts] where [CategoryID]  in ("+_delID+")");
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Categorys] where [CategoryID]  in ("+_delID+")");
				Response.Redirect("CategoryShow.aspx");
			}
			
			//排序处理
			if(Request["Order"]!=null){
				LorvobexBlog.CategoryOrder(Request["Order"].ToString(),Convert.ToInt32(Request["CategoryID"].ToString()));
				Response.Redirect("CategoryShow.aspx");
			}

			//置顶处理
			if(Request["IsOnTop"] != null){
				//isOnTop
				string _CategoryID = string.Join(",", Array.ConvertAll<string, string>(Request["CategoryID"].ToString().Split(','), delegate(string id) { return Convert.ToInt32(id.Trim()).ToString(); }));
				// CategoryID is normalized the same way as delID, and the integer IsOnTop value is
				// set on every listed category.
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Categorys] set [IsOnTop]="+Convert.ToInt32(Request["IsOnTop"].ToString())+" where [CategoryID] in ("+_CategoryID+")");
				Response.Redirect("CategoryShow.aspx");
			}
		}
    }
}
