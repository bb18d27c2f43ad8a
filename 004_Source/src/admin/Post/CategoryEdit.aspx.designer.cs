namespace Lorvobex.Blog
{
    public partial class admin_Post_CategoryEdit
    {
        protected global::System.Web.UI.WebControls.TextBox CategoryName;
        protected global::System.Web.UI.WebControls.TextBox CategoryDir;
        protected global::System.Web.UI.WebControls.TextBox CategoryIntro;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label Label2;
    }
}
