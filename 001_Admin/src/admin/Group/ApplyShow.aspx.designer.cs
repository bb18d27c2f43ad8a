namespace Lorvobex.Group {
    
    
    /// <summary>
    ///     代码后台ApplyShow 类 。
    ///</summary>
    public partial class admin_Group_ApplyShow {

        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        protected System.Web.UI.HtmlControls.HtmlTableCell show_content;

        protected System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
