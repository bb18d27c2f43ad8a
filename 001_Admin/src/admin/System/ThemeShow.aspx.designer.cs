namespace Lorvobex.Group
{
    public partial class admin_System_ThemeShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell show_content;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    }
}
