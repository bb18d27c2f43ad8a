namespace Lorvobex.CMS
{
    public partial class admin_Info_InfoPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pTitle;
        protected new global::System.Web.UI.WebControls.TextBox Title;
        protected global::System.Web.UI.WebControls.TextBox Content;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.Label InfoID;
    }
}
