namespace Lorvobex.Group
{
    public partial class admin_Group_AttShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell show_content;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
