/*
 * Creates a new template file under /Template/ from a path and content typed into the form. The
 * path is validated and an existing file is never overwritten. Only names ending in html or css
 * reach LorvobexInfo.TemplateAdd.
 */
namespace Lorvobex.CMS {
    
    
    public class admin_Info_TemplateAdd : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected System.Web.UI.WebControls.TextBox TemplatePath;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        
        protected System.Web.UI.WebControls.Label Label1;
        
        protected System.Web.UI.WebControls.TextBox TemplateContent;
        
        protected System.Web.UI.WebControls.Button Button1;
        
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
        }
        
        protected void Button1_Click(object sender, System.EventArgs e) {
            string sTemplatePath = this.TemplatePath.Text.ToString();
            string sTemplateContent = this.TemplateContent.Text.ToString();
            string sTemplateType = "";
            // A path is refused if it has no dot, lacks /Template/, contains .asp anywhere (which
            // also catches .aspx), or fails TemplatePathCheck.
            if (sTemplatePath.LastIndexOf('.') < 0 
                        || sTemplatePath.IndexOf("/Template/") < 0 
                        || sTemplatePath.IndexOf(".asp") > -1 
                        || !LorvobexInfo.TemplatePathCheck(sTemplatePath)) {
                this.Label1.Text = "模板名称错误";
                return;
            }
            // Existence is checked on the mapped physical path, so an existing file with that name
            // stops the save.
            if (System.IO.File.Exists(Server.MapPath(sTemplatePath))) {
                this.Label1.Text = "模板名称已经存在";
                return;
            }
            // The extension is everything after the last dot, so /Template/news.html gives html.
            sTemplateType = sTemplatePath.Substring(sTemplatePath.LastIndexOf('.') + 1, sTemplatePath.Length - sTemplatePath.LastIndexOf('.') - 1);
            // The comparison is case-sensitive, so a name ending in .HTML or .Css is rejected with
            // the same name error.
            if (string.Compare(sTemplateType, "html") == 0 
                        || string.Compare(sTemplateType, "css") == 0) {
                LorvobexInfo.TemplateAdd(sTemplateContent, sTemplatePath);
                Response.Write("<script language=\'javascript\'>alert(\'\\n提示：\\n\\n模板添加成功！\\n\');window.location.href=\'TemplateShow.aspx\';</script>");
            }
            else {
                this.Label1.Text = "模板名称错误";
            }
        }
    }
}
