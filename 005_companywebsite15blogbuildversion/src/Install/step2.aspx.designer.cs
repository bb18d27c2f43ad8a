namespace Lorvobex.Blog.Install
{
    public partial class Install_step2
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell checkID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow errID;
    }
}
