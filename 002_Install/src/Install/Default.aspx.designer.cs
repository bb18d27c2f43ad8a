namespace Lorvobex.Group.Install
{
    public partial class Install_Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
