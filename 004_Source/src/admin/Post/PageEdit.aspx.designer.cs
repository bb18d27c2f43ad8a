namespace Lorvobex.Blog
{
    public partial class admin_Post_PageEdit
    {
        protected new global::System.Web.UI.WebControls.TextBox Title;
        protected global::System.Web.UI.WebControls.TextBox VisitFile;
        protected global::System.Web.UI.WebControls.TextBox Content;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.CheckBox IsComment;
        protected global::System.Web.UI.WebControls.Label Label1;
    }
}
