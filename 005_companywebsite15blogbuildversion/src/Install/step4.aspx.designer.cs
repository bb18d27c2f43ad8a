namespace Lorvobex.Blog.Install
{
    public partial class Install_step4
    {
        protected global::System.Web.UI.WebControls.TextBox UserName;
        protected global::System.Web.UI.WebControls.TextBox UserPass1;
        protected global::System.Web.UI.WebControls.TextBox NickName;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox1;
    }
}
