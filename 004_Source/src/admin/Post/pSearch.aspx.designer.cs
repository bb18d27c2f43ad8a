namespace Lorvobex.Blog
{
    public partial class admin_Post_pSearch
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell fshow;
    }
}
