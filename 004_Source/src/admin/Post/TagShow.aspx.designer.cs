namespace Lorvobex.Blog
{
    public partial class admin_Post_TagShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell fshow;
    }
}
