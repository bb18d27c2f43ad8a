namespace Lorvobex.Blog
{
    public partial class admin_System_SysConfig
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox SiteTitle;
        protected global::System.Web.UI.WebControls.TextBox SubTitle;
        protected global::System.Web.UI.WebControls.TextBox SiteUrl;
        protected global::System.Web.UI.WebControls.TextBox SiteKey;
        protected global::System.Web.UI.WebControls.TextBox SiteDes;
        protected global::System.Web.UI.WebControls.TextBox ModelPage;
        protected global::System.Web.UI.WebControls.TextBox ModelPost;
        protected global::System.Web.UI.WebControls.TextBox ModelCategory;
        protected global::System.Web.UI.WebControls.TextBox ModelUser;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton1;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton2;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton10;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton11;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton3;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton4;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton5;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton6;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton7;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton8;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton9;
        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
