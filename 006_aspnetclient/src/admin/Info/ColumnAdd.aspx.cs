/*
 * Creates a site column, a row in the Lorvobex_Column tree, from a form. Page_Load fills the
 * parent and template drop-downs on every request. Button1_Click reads the chosen values back from
 * the raw request and normalises the text fields. It derives depth and order from the parent and
 * rejects a directory or name that clashes. It then inserts the row and sends the browser to
 * ColumnShow.aspx.
 */
namespace Lorvobex.CMS {
    
    
    public class admin_Info_ColumnAdd : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected System.Web.UI.WebControls.DropDownList ColumnType;
        
        protected System.Web.UI.HtmlControls.HtmlTableCell sParentID;
        
        protected System.Web.UI.WebControls.TextBox ColumnName;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        
        protected System.Web.UI.WebControls.Label Label1;
        
        protected System.Web.UI.WebControls.TextBox ColumnDir;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        
        protected System.Web.UI.WebControls.Label Label2;
        
        protected System.Web.UI.HtmlControls.HtmlTableCell sColumnTemplate;
        
        protected System.Web.UI.HtmlControls.HtmlTableCell sInfoTemplate;
        
        protected System.Web.UI.WebControls.TextBox Keywords;
        
        protected System.Web.UI.WebControls.TextBox Description;
        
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
            // This runs without an IsPostBack guard, so the drop-down HTML is rebuilt on postbacks
            // too. Button1_Click reads the chosen ParentID, ColumnTemplate and InfoTemplate by
            // name from Request, not from server controls.
            this.sParentID.InnerHtml = LorvobexInfo.ColumnDrop(0);
            this.sColumnTemplate.InnerHtml = LorvobexInfo.TemplateDrop("ColumnTemplate", "/Template/qwx_list.html");
            this.sInfoTemplate.InnerHtml = LorvobexInfo.TemplateDrop("InfoTemplate", "/Template/qwx_end.html");
        }
        
        protected void Button1_Click(object sender, System.EventArgs e) {
            // ParentID 0 marks a top-level column, since only a non-zero parent adds depth below.
            // A missing or non-numeric value makes this line throw.
            int ParentID = System.Convert.ToInt32(Request["ParentID"].ToString());
            int iDepth = 0;
            // The order slot is taken from the parent before any of the checks below, so it is
            // fetched even when the insert is later rejected.
            int iOrderID = LorvobexInfo.GetOrderID(ParentID);
            int iColumnType = System.Convert.ToInt32(this.ColumnType.SelectedValue.ToString());
            string sColumnName = LorvobexFunction.InputText(this.ColumnName.Text.ToString());
            string sColumnDir = LorvobexFunction.FileNameFilter(this.ColumnDir.Text.ToString());
            // Template paths skip InputText and only have single quotes doubled, so a'b becomes
            // a''b inside the quoted SQL literal.
            string sColumnTemplate = Request["ColumnTemplate"].ToString().Replace("\'", "\'\'");
            string sInfoTemplate = Request["InfoTemplate"].ToString().Replace("\'", "\'\'");
            string sKeywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string sDescription = LorvobexFunction.InputText(this.Description.Text.ToString());
            // Full-width and ideographic commas become ASCII commas before the length cut, so
            // "a，b、c" turns into "a,b,c".
            sKeywords = sKeywords.Replace("，", ",").Replace("、", ",");
            sColumnName = LorvobexFunction.stringCutDb(sColumnName, 80);
            sColumnDir = LorvobexFunction.stringCutDb(sColumnDir, 80);
            sKeywords = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sKeywords), 100);
            sDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sDescription), 200);
            // Depth is one more than the parent's, so a child of a column at depth 2 gets depth 3.
            // Top-level columns keep 0.
            if (ParentID != 0) {
                iDepth = (int)LorvobexSqlHelper.ExecuteScalar("select [Depth] from [Lorvobex_Column] where [ColumnID]=" + ParentID.ToString()) + 1;
            }
            // A directory found anywhere inside Stemplate is refused. An empty sColumnDir always
            // matches, because IndexOf of an empty string returns 0, so it is rejected here.
            if (LorvobexInfo.Stemplate.IndexOf(sColumnDir) > -1) {
                this.Label2.Text = "栏目目录重复或无法使用";
                return;
            }
            // Name and directory only have to be unique among siblings with the same ParentID. The
            // same name may exist under a different parent.
            if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where [ParentID]=" + ParentID.ToString() + " and [ColumnName]=\'" + sColumnName + "\'") > 0) {
                this.Label1.Text = "栏目名称重复";
                return;
            }
            if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where [ParentID]=" + ParentID.ToString() + " and [ColumnDir]=\'" + sColumnDir + "\'") > 0) {
                this.Label2.Text = "栏目目录重复或无法使用";
                return;
            }
            string sSql = "insert into [Lorvobex_Column]([ParentID],[Depth],[OrderID],[ColumnType],[ColumnName],[ColumnDir],[ColumnTemplate],[InfoTemplate],[Keywords],[Description]) values(" +
                        ParentID + "," +
                        iDepth + "," +
                        iOrderID + "," +
                        iColumnType + ",\'" +
                        sColumnName + "\',\'" +
                        sColumnDir + "\',\'" +
                        sColumnTemplate + "\',\'" +
                        sInfoTemplate + "\',\'" +
                        sKeywords + "\',\'" +
                        sDescription + "\')";
            LorvobexSqlHelper.ExecuteNonQuery(sSql);
            // On success a script alert is written and the browser is redirected client-side to
            // the column list.
            Response.Write("<script language=\'javascript\'>alert(\'\\n提示：\\n\\n恭喜您，\"添加网站栏目\"操作成功！\\n\');window.location.href=\'ColumnShow.aspx\';</script>");
        }
    }
}
