/*
 * Adds an article to a column. The first GET shows the column name in the heading and prefills the
 * publish time. Button1_Click gathers and normalises the form and optionally stores an uploaded
 * picture. It fills an empty intro, keywords or description from the content and enforces a unique
 * VisitFile alias. It then inserts the Lorvobex_Info row, regenerates the HTML output and returns
 * the user to the column's list.
 */
namespace Lorvobex.CMS {
    
    
    public class admin_Info_InfoAdd : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl pTitle;
        
        protected System.Web.UI.WebControls.TextBox Title;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        
        protected System.Web.UI.WebControls.TextBox VisitFile;
        
        protected System.Web.UI.WebControls.Label Label1;
        
        protected System.Web.UI.WebControls.TextBox Content;
        
        protected System.Web.UI.WebControls.FileUpload FileUpload1;
        
        protected System.Web.UI.WebControls.TextBox Intro;
        
        protected System.Web.UI.WebControls.TextBox Keywords;
        
        protected System.Web.UI.WebControls.TextBox Description;
        
        protected System.Web.UI.WebControls.TextBox Author;
        
        protected System.Web.UI.WebControls.TextBox CopyFrom;
        
        protected System.Web.UI.WebControls.TextBox PubTime;
        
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
            if (!this.IsPostBack) {
                // ColumnID is read from the request again in Button1_Click, so it must still be
                // present on postback.
                int iColumnID = LorvobexFunction.RequestIsNumber("ColumnID");
                string sColumnName = (string)LorvobexSqlHelper.ExecuteScalar("select [ColumnName] from [Lorvobex_Column] where [ColumnID]=" + iColumnID.ToString() + "");
                // The back link carries iColumnID, so the list opens on the same column the
                // article is being added to.
                this.pTitle.InnerHtml = "添加信息<a href=\"javascript:igoto();\" onclick=\"javascript:iurl(\'InfoShow.aspx?ColumnID=" + iColumnID + "\');return false;\">返回" + sColumnName + "▲</a>";
                // Prefilled in a format that Convert.ToDateTime reads back in Button1_Click.
                this.PubTime.Text = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        
        protected void Button1_Click(object sender, System.EventArgs e) {
            int iColumnID = LorvobexFunction.RequestIsNumber("ColumnID");
            // New entries start with IsAudit, IsElite and ViewCount at 0. IsPic stays 0 until a
            // picture has been saved.
            int iIsAudit = 0;
            string sTitle = LorvobexFunction.stringCutDb(LorvobexFunction.InputText(this.Title.Text.ToString()), 80);
            string sFontColor = "";
            // iFontColor is read straight from the request rather than a server control. It stays
            // empty when absent, and only its single quotes are doubled.
            if (Request["iFontColor"] != null) {
                sFontColor = Request["iFontColor"].ToString().Replace("\'", "\'\'");
            }
            string sInfoPic = "";
            string sIntro = LorvobexFunction.InputText(this.Intro.Text.ToString());
            string sContent = LorvobexFunction.InputText(this.Content.Text.ToString());
            string sAuthor = LorvobexFunction.InputText(this.Author.Text.ToString());
            string sCopyFrom = LorvobexFunction.InputText(this.CopyFrom.Text.ToString());
            int iIsPic = 0;
            int iIsElite = 0;
            int iViewCount = 0;
            System.DateTime sPubTime = System.DateTime.Now;
            // If the text cannot be parsed, the empty catch leaves sPubTime at the current time.
            if (this.PubTime.Text != null) {
                try {
                    sPubTime = System.Convert.ToDateTime(this.PubTime.Text.ToString());
                }
                catch {
                }
            }
            string sKeywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string sDescription = LorvobexFunction.InputText(this.Description.Text.ToString());
            string sVisitFile = LorvobexFunction.FileNameFilter(this.VisitFile.Text.ToString());
            string sVisitUrl = "";
            if (this.FileUpload1.HasFile) {
                // A file with a rejected extension aborts the whole save, not just the picture.
                if (!LorvobexFunction.IsImage(this.FileUpload1.FileName)) {
                    this.Label1.Text = "图片格式错误，只能上传jpg、gif、png、bmp图片";
                    return;
                }
                try {
                    // Pictures go into a per-month folder, /upfile/syspic/yyyyMM/, which is
                    // created before SaveAs writes into it. IsPic is set only after the file is
                    // saved. Any exception shows its message and aborts the insert.
                    sInfoPic = "/upfile/syspic/" + System.DateTime.Now.ToString("yyyyMM") + "/" + LorvobexFunction.GetFileName(this.FileUpload1.FileName);
                    LorvobexFunction.FolderCreat("/upfile/syspic/" + System.DateTime.Now.ToString("yyyyMM") + "/");
                    this.FileUpload1.SaveAs(Server.MapPath(sInfoPic));
                    this.FileUpload1.Dispose();
                    iIsPic = 1;
                }
                catch (System.Exception ex) {
                    this.Label1.Text = "图片上传失败：" + ex.Message;
                    return;
                }
            }
            sKeywords = sKeywords.Replace("，", ",").Replace("、", ",");
            // Order matters here. The intro is filled from the content first, then the description
            // from that intro, so an empty intro and description both end up derived from the
            // content text.
            if (string.Compare(sIntro, "") == 0) {
                sIntro = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sContent), 200);
            }
            if (string.Compare(sKeywords, "") == 0) {
                sKeywords = LorvobexAuto.ExtTags(sContent);
            }
            if (string.Compare(sDescription, "") == 0) {
                sDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sIntro), 200);
            }
            // All three values are stripped of HTML and cut again, even when the user typed them,
            // with limits of 200, 100 and 200.
            sIntro = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sIntro), 200);
            sKeywords = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sKeywords), 100);
            sDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sDescription), 200);
            // The alias is only checked when one is given, so an empty VisitFile may repeat across
            // rows.
            if (string.Compare(sVisitFile, "") != 0) {
                if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Info] where [VisitFile]=\'" + sVisitFile + "\'") > 0) {
                    this.Label1.Text = "别名重复，请重新输入别名";
                    return;
                }
            }
            // This count is taken before the insert. Zero means the new entry is the column's
            // first, which triggers the wider gHtmlAll regeneration below.
            int iInfoCount = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Info] where [ColumnID]=" + iColumnID.ToString());
            // Numeric flags and dates are also written as quoted strings. The two dates use the
            // server's default DateTime.ToString format.
            string sSql = "insert into [Lorvobex_Info]([ColumnID],[IsAudit],[Title],[FontColor],[InfoPic],[Intro],[Content],[Author],[CopyFrom],[IsPic]" +
                        ",[IsElite],[ViewCount],[PubTime],[AddTime],[Keywords],[Description],[VisitFile],[VisitUrl]) values(" +
                        iColumnID + "," +
                        iIsAudit + ",\'" +
                        sTitle + "\',\'" +
                        sFontColor + "\',\'" +
                        sInfoPic + "\',\'" +
                        sIntro + "\',\'" +
                        sContent + "\',\'" +
                        sAuthor + "\',\'" +
                        sCopyFrom + "\',\'" +
                        iIsPic + "\',\'" +
                        iIsElite + "\',\'" +
                        iViewCount + "\',\'" +
                        sPubTime + "\',\'" +
                        System.DateTime.Now + "\',\'" +
                        sKeywords + "\',\'" +
                        sDescription + "\',\'" +
                        sVisitFile + "\',\'" +
                        sVisitUrl + "\')";
            LorvobexSqlHelper.ExecuteNonQuery(sSql);
            LorvobexHtml.HtmlInfo(0);
            // A column that was empty before this insert also gets the full regeneration, on top
            // of HtmlInfo.
            if (iInfoCount == 0) {
                LorvobexHtml.gHtmlAll("InfoShow.aspx?ColumnID=" + iColumnID.ToString());
            }
            Response.Write("<script language=\'javascript\'>alert(\'\\n提示：\\n\\n恭喜您，信息添加成功！\\n\');window.location.href=\'InfoShow.aspx?ColumnID=" + iColumnID + "\';</script>");
        }
    }
}
