namespace Lorvobex.Group
{
    public partial class admin_System_ThemeInfo
    {
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox xname;
        protected global::System.Web.UI.WebControls.TextBox xauthor;
        protected global::System.Web.UI.WebControls.TextBox xwebsite;
        protected global::System.Web.UI.WebControls.TextBox xpubdate;
    }
}
