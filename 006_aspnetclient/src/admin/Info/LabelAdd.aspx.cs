/*
 * Creates a user-defined label in Lorvobex_Label. The name is lower-cased and checked for
 * duplicates, and the new label gets the next order number after the current highest. On success
 * the row is inserted and the browser is sent to LabelShow.aspx.
 */
namespace Lorvobex.CMS {
    
    
    public class admin_Info_LabelAdd : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected System.Web.UI.WebControls.TextBox LabelTitle;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        
        protected System.Web.UI.WebControls.TextBox LabelName;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        
        protected System.Web.UI.WebControls.Label Label1;
        
        protected System.Web.UI.WebControls.TextBox LabelContent;
        
        protected System.Web.UI.WebControls.Button Button1;
        
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }
        
        protected ASP.global_asax ApplicationInstance {
            get {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }
        
        protected void Page_Load(object sender, System.EventArgs e) {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
        }
        
        protected void Button1_Click(object sender, System.EventArgs e) {
            // Labels created here always get IsSystem 0.
            int iIsSystem = 0;
            int iOrderID = 1;
            string sLabelTitle = LorvobexFunction.InputText(this.LabelTitle.Text.ToString());
            string sLabelName = LorvobexFunction.InputText(this.LabelName.Text.ToString());
            // LabelContent is never cut to a length, unlike the title and name.
            string sLabelContent = LorvobexFunction.InputText(this.LabelContent.Text.ToString());
            // Lower-casing before the duplicate check makes names that differ only in case
            // collide: typing NAV after nav finds nav already stored.
            sLabelName = sLabelName.ToLower();
            sLabelTitle = LorvobexFunction.stringCutDb(sLabelTitle, 80);
            sLabelName = LorvobexFunction.stringCutDb(sLabelName, 80);
            try {
                // The first row of a descending sort holds the highest OrderID, so a top value of
                // 5 gives 6. If the query or the cast throws, the empty catch keeps 1.
                iOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select [OrderID] from [Lorvobex_Label]  order by [OrderID] DESC,[LabelID] DESC") + 1;
            }
            catch {
            }
            // The check compares the lower-cased, cut name, which is also the value that gets
            // stored.
            if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Label] where [LabelName]=\'" + sLabelName + "\'") > 0) {
                this.Label1.Text = "标签重复，请重新输入标签名称";
                return;
            }
            string sSql = "insert into [Lorvobex_Label]([IsSystem],[OrderID],[LabelTitle],[LabelName],[LabelContent]) values(" +
                        iIsSystem + "," +
                        iOrderID + ",\'" +
                        sLabelTitle + "\',\'" +
                        sLabelName + "\',\'" +
                        sLabelContent + "\')";
            LorvobexSqlHelper.ExecuteNonQuery(sSql);
            Response.Write("<script language=\'javascript\'>alert(\'\\n提示：\\n\\n恭喜您，\"标签创建\"操作成功！\\n\');window.location.href=\'LabelShow.aspx\';</script>");
        }
    }
}
