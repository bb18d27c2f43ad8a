namespace Lorvobex.Blog
{
    public partial class admin_Post_CommentEdit
    {
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox Content;
        protected global::System.Web.UI.WebControls.TextBox ReplyContent;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell ftitle;
    }
}
