/*
 * Rebuilds generated HTML on request after the admin access check. The create value picks what to
 * rebuild: all, the index, one category by cid or one author by uid; any other value does nothing.
 * Each builder receives furl as the return URL, which defaults to going back in browser history.
 */
using System;
using System.Web;

namespace Lorvobex.Blog
{  
	public class admin_Post_generate : System.Web.UI.Page //控制柄：System.Web.IHttpHandler
    {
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
			
			if(Request["create"]!=null){
				//返回URL
				string furl="javascript:history.back(-1)";
				if(Request["furl"] != null){
					furl=Request["furl"].ToString();
				}
				
				//更新类型
				string _create=Request["create"].ToString();
				
				// The four comparisons are separate ifs, but each tests a different fixed value,
				// so at most one builder runs per request.
				if(string.Compare(_create,"all")==0){
					LorvobexHtml.gHtmlAll(furl);
				};
				
				if(string.Compare(_create,"index")==0){
					LorvobexHtml.gHtmlIndex(furl);
				};
				
				//分类显示
				if(string.Compare(_create,"category")==0){
					// cid and uid are read through RequestIsNumber, which hands the builders an
					// int rather than the raw query string.
					int cid=LorvobexFunction.RequestIsNumber("cid");
					LorvobexHtml.gHtmlCategory(furl,cid);
				};
				
				//作者显示
				if(string.Compare(_create,"user")==0){
					int uid=LorvobexFunction.RequestIsNumber("uid");
					LorvobexHtml.gHtmlUser(furl,uid);
				};
			}
		}
    }
}
