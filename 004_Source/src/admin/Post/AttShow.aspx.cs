/*
 * Lists attachments one page at a time for an admin and deletes one on request. After the access
 * check, the page number from the query string (default 1) picks the list that is rendered into
 * fshow. When delID is present, that attachment is removed and the browser returns to the same
 * page number.
 */
using System;

using System.Data.SqlClient; 

namespace Lorvobex.Blog
{  
	public class admin_Post_AttShow : System.Web.UI.Page //控制柄：System.Web.IHttpHandler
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
			int pCounts = 1;
			if(Request["Page"]!=null){
				// A non-numeric Page value makes Convert.ToInt32 throw; "2" shows the second page
				// of the list.
				pCounts = Convert.ToInt32(Request["Page"].ToString());
			}
			
			//显示列表
			this.fshow.InnerHtml=LorvobexBlog.AttList(pCounts);

			//删除处理
			if(Request["delID"]!=null){
				LorvobexBlog.AttDel(Convert.ToInt32(Request["delID"].ToString()));
				// The list above was built before the delete ran, so redirecting with the same
				// page number reloads it without the removed item.
				Response.Redirect("AttShow.aspx?page="+pCounts+"");
			}
			
		}
    }
}
