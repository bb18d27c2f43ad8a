/*
 * Shows the info index and runs static-generation actions chosen by query keys. The create key
 * regenerates everything, cindex rebuilds the home page and cColumnID rebuilds one column. Each
 * key is checked separately, so a request carrying several keys runs each action in turn. The two
 * alert scripts both redirect back to InfoIndex.aspx.
 */
namespace Lorvobex.CMS {
    
    
    public class admin_Info_InfoIndex : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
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
            // The index HTML is built before any generation runs, so it shows the state from
            // before this request's action.
            this.show_content.InnerHtml = LorvobexInfo.InfoIndex();
            if (Request["create"] != null) {
                LorvobexHtml.gHtmlAll("InfoIndex.aspx");
            }
            if (Request["cindex"] != null) {
                LorvobexHtml.HtmlIndex();
                Response.Write("<script language=\'javascript\'>alert(\'\\n提示：\\n\\n恭喜您，首页生成完毕！\\n\');window.location.href=\'InfoIndex.aspx\';</script>");
            }
            if (Request["cColumnID"] != null) {
                // The column ID is read through RequestIsNumber rather than parsed directly here.
                int ColumnID = LorvobexFunction.RequestIsNumber("cColumnID");
                LorvobexHtml.HtmlColumn(ColumnID);
                Response.Write("<script language=\'javascript\'>alert(\'\\n提示：\\n\\n恭喜您，所选栏目生成完毕！\\n\');window.location.href=\'InfoIndex.aspx\';</script>");
            }
        }
    }
}
