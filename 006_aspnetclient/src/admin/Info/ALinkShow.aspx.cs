/*
 * Lists stored links one page at a time and deletes the selected ones. The list for the requested
 * page is rendered first. If delID is present, the numeric IDs are removed from Lorvobex_ALinks,
 * the link output is rebuilt with creat_alinks, and the browser is redirected to the same page so
 * it reloads the shorter list.
 */
namespace Lorvobex.CMS {
    
    
    public class admin_Info_ALinkShow : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl show_content;
        
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }
        
        protected ASP.global_asax ApplicationInstance {
            get {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }
        
        protected void Page_Load(object sender, System.EventArgs e) {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            int iPage = 1;
            // Request lookups ignore key case, so the page=N query written by the redirect below
            // is read here. A non-numeric value makes Convert.ToInt32 throw.
            if (Request["Page"] != null) {
                iPage = System.Convert.ToInt32(Request["Page"].ToString());
            }
            this.show_content.InnerHtml = LorvobexInfo.ALinkList(iPage);
            if (Request["delID"] != null) {
                string sIDList = "";
                // Only entries that parse as integers are kept, so delID="3, x,7" yields "3,7". If
                // none parse, no delete runs, but the rebuild and redirect still do.
                foreach (string sID in Request["delID"].ToString().Split(',')) {
                    int iID;
                    if (int.TryParse(sID.Trim(), out iID)) {
                        sIDList += ((sIDList.Length > 0) ? "," : "") + iID.ToString();
                    }
                }
                if (sIDList.Length > 0) {
                    LorvobexSqlHelper.ExecuteNonQuery("delete from [Lorvobex_ALinks] where [LinkID] in (" + sIDList + ")");
                }
                LorvobexHtml.creat_alinks();
                Response.Redirect("ALinkShow.aspx?page=" + iPage);
            }
        }
    }
}
