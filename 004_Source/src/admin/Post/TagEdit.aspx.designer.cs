namespace Lorvobex.Blog
{
    public partial class admin_Post_TagEdit
    {
        protected global::System.Web.UI.WebControls.TextBox TagName;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.TextBox LinkUrl;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell ftitle;
    }
}
