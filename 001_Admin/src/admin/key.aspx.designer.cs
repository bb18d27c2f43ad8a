namespace Lorvobex.Group
{
    public partial class admin_key
    {
        protected global::System.Web.UI.WebControls.TextBox SN;
    }
}
