namespace Lorvobex.Group
{
    public partial class admin_Group_GroupModify
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.TextBox GroupName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.RadioButtonList TopicLimit;
        protected global::System.Web.UI.WebControls.RadioButtonList PostLimit;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Label OldGroupIcon;
        protected global::System.Web.UI.WebControls.TextBox GroupTags;
        protected global::System.Web.UI.WebControls.TextBox GroupIntro;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell sSpecialTemplate;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
