namespace Lorvobex.Blog
{
    public partial class admin_Post_PostAdd
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell sCategoryID;
        protected new global::System.Web.UI.WebControls.TextBox Title;
        protected global::System.Web.UI.WebControls.TextBox VisitFile;
        protected global::System.Web.UI.WebControls.TextBox Intro;
        protected global::System.Web.UI.WebControls.TextBox Content;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Label Label2;
    }
}
