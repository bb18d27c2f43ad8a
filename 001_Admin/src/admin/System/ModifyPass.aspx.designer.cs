namespace Lorvobex.Group
{
    public partial class admin_System_ModifyPass
    {
        protected global::System.Web.UI.WebControls.TextBox oldUserPass;
        protected global::System.Web.UI.WebControls.TextBox UserPass1;
        protected global::System.Web.UI.WebControls.Label Label1;
    }
}
