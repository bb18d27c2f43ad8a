namespace Lorvobex.Blog
{
    public partial class admin_key
    {
        protected global::System.Web.UI.WebControls.TextBox SN;
    }
}
