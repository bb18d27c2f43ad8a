namespace Lorvobex.Blog.Install
{
    public partial class Install_step3
    {
        protected global::System.Web.UI.WebControls.TextBox SqlName;
        protected global::System.Web.UI.WebControls.TextBox SqlUsername;
        protected global::System.Web.UI.WebControls.TextBox SqlPassword;
        protected global::System.Web.UI.WebControls.TextBox SqlIP;
    }
}
