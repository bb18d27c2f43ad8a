namespace Lorvobex.Blog
{
    public partial class admin_Post_CommentShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell fshow;
    }
}
