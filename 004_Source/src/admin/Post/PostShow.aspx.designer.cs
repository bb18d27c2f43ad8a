namespace Lorvobex.Blog
{
    public partial class admin_Post_PostShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell fshow;
    }
}
