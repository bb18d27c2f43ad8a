/*
 * Edits an existing article. The first GET loads the Lorvobex_Info row named by InfoID into the
 * form and keeps its picture path in OldInfoPic. Button1_Click reads the form back and either
 * replaces the picture or keeps the old one. It refills an empty intro, keywords or description
 * from the content and checks the alias against other rows. It then updates the row, regenerates
 * that article's HTML and returns to the column's list. colorHx16toRGB only tints the title box.
 */
namespace Lorvobex.CMS {
    
    
    public class admin_Info_InfoModify : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl pTitle;
        
        protected System.Web.UI.WebControls.TextBox Title;
        
        protected System.Web.UI.HtmlControls.HtmlInputHidden iFontColor;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        
        protected System.Web.UI.WebControls.TextBox VisitFile;
        
        protected System.Web.UI.WebControls.Label Label1;
        
        protected System.Web.UI.WebControls.TextBox Content;
        
        protected System.Web.UI.WebControls.FileUpload FileUpload1;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl xispic;
        
        /// <summary>
        /// Carries the stored picture path from the first load into the postback. There the path is
        /// either written back unchanged or replaced, with the old file deleted.
        /// </summary>
        protected System.Web.UI.WebControls.Label OldInfoPic;
        
        protected System.Web.UI.WebControls.TextBox Intro;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow iAutoIntro;
        
        protected System.Web.UI.WebControls.TextBox Keywords;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow iAutoWords;
        
        protected System.Web.UI.WebControls.TextBox Description;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow iAutoDes;
        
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
                int iInfoID = LorvobexFunction.RequestIsNumber("InfoID");
                // The reader is closed and disposed once the fields are copied. An unknown InfoID
                // leaves every field at its markup default.
                System.Data.SqlClient.SqlDataReader dr = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Info] where [InfoID]=" + iInfoID.ToString());
                if (dr.Read()) {
                    string ColumnName = (string)LorvobexSqlHelper.ExecuteScalar("select [ColumnName] from [Lorvobex_Column] where [ColumnID]=" + System.Convert.ToInt32(dr["ColumnID"].ToString()) + "");
                    // The back link uses the row's own ColumnID, so it returns to the column the
                    // article belongs to.
                    this.pTitle.InnerHtml = "修改信息<a href=\"javascript:igoto();\" onclick=\"javascript:iurl(\'InfoShow.aspx?ColumnID=" + dr["ColumnID"].ToString() + "\');return false;\">返回" + ColumnName + "▲</a>";
                    this.Title.Text = LorvobexFunction.OutputText(dr["Title"].ToString());
                    this.iFontColor.Value = dr["FontColor"].ToString();
                    // Only a seven-character value such as #FF8000 tints the title. Other lengths
                    // leave the default colour, while iFontColor still holds the raw value.
                    if (dr["FontColor"].ToString().Length == 7) {
                        this.Title.ForeColor = colorHx16toRGB(dr["FontColor"].ToString());
                    }
                    this.Intro.Text = LorvobexFunction.OutputText(dr["Intro"].ToString());
                    this.Content.Text = LorvobexFunction.OutputText(dr["Content"].ToString());
                    this.Author.Text = LorvobexFunction.OutputText(dr["Author"].ToString());
                    this.CopyFrom.Text = LorvobexFunction.OutputText(dr["CopyFrom"].ToString());
                    this.PubTime.Text = dr["PubTime"].ToString();
                    this.Keywords.Text = LorvobexFunction.OutputText(dr["Keywords"].ToString());
                    this.Description.Text = LorvobexFunction.OutputText(dr["Description"].ToString());
                    this.VisitFile.Text = dr["VisitFile"].ToString();
                    this.OldInfoPic.Text = dr["InfoPic"].ToString();
                    // A small link to the current picture appears only when IsPic is 1.
                    if (System.Convert.ToInt32(dr["IsPic"].ToString()) == 1) {
                        this.xispic.InnerHtml = "<a href=\"" + dr["InfoPic"].ToString() + "\" target=\"_blank\">图</a>";
                    }
                }
                dr.Close();
                dr.Dispose();
            }
        }
        
        protected void Button1_Click(object sender, System.EventArgs e) {
            int iInfoID = LorvobexFunction.RequestIsNumber("InfoID");
            // The column comes from the stored row, not from the request, and is only used for the
            // redirect after saving.
            int iColumnID = (int)LorvobexSqlHelper.ExecuteScalar("select [ColumnID] from [Lorvobex_Info] where [InfoID]=" + iInfoID.ToString());
            // Saving resets IsAudit to 0 whatever its previous value was.
            int iIsAudit = 0;
            string sTitle = LorvobexFunction.stringCutDb(LorvobexFunction.InputText(this.Title.Text.ToString()), 80);
            string sFontColor = "";
            if (Request["iFontColor"] != null) {
                sFontColor = Request["iFontColor"].ToString().Replace("\'", "\'\'");
            }
            string sInfoPic = "";
            string sOldInfoPic = this.OldInfoPic.Text.ToString();
            string sIntro = LorvobexFunction.InputText(this.Intro.Text.ToString());
            string sContent = LorvobexFunction.InputText(this.Content.Text.ToString());
            string sAuthor = LorvobexFunction.InputText(this.Author.Text.ToString());
            string sCopyFrom = LorvobexFunction.InputText(this.CopyFrom.Text.ToString());
            // IsPic starts at 1 and drops to 0 only when no new file is uploaded and no old path
            // exists.
            int iIsPic = 1;
            System.DateTime sPubTime = System.DateTime.Now;
            // Text that cannot be parsed leaves sPubTime at the current time, which then replaces
            // the stored publish time.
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
            if (this.FileUpload1.HasFile) {
                if (!LorvobexFunction.IsImage(this.FileUpload1.FileName)) {
                    this.Label1.Text = "图片格式错误，只能上传jpg、gif、png、bmp图片";
                    return;
                }
                try {
                    // The new picture goes into the per-month folder /upfile/syspic/yyyyMM/. The
                    // old file is deleted only after SaveAs succeeds. Any exception aborts the
                    // update, so the row keeps its old InfoPic value.
                    sInfoPic = "/upfile/syspic/" + System.DateTime.Now.ToString("yyyyMM") + "/" + LorvobexFunction.GetFileName(this.FileUpload1.FileName);
                    LorvobexFunction.FolderCreat("/upfile/syspic/" + System.DateTime.Now.ToString("yyyyMM") + "/");
                    this.FileUpload1.SaveAs(Server.MapPath(sInfoPic));
                    this.FileUpload1.Dispose();
                    LorvobexFunction.FileDelete(sOldInfoPic);
                }
                catch (System.Exception ex) {
                    this.Label1.Text = "图片上传失败：" + ex.Message;
                    return;
                }
            }
            else {
                // Without an upload, the stored path is written back unchanged.
                sInfoPic = sOldInfoPic;
                if (string.Compare(sOldInfoPic, "") == 0) {
                    iIsPic = 0;
                }
            }
            sKeywords = sKeywords.Replace("，", ",").Replace("、", ",");
            // Same order as when adding: the intro comes from the content, then the description
            // from the intro, so both can derive from the content when left empty.
            if (string.Compare(sIntro, "") == 0) {
                sIntro = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sContent), 200);
            }
            if (string.Compare(sKeywords, "") == 0) {
                sKeywords = LorvobexAuto.ExtTags(sContent);
            }
            if (string.Compare(sDescription, "") == 0) {
                sDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sIntro), 200);
            }
            // Every value is stripped of HTML and cut again, with limits of 200, 100 and 200.
            sIntro = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sIntro), 200);
            sKeywords = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sKeywords), 100);
            sDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(sDescription), 200);
            if (string.Compare(sVisitFile, "") != 0) {
                // The InfoID <> condition excludes this article, so keeping its own alias does not
                // count as a duplicate.
                if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Info] where [InfoID]<>" + iInfoID.ToString() + " and [VisitFile]=\'" + sVisitFile + "\'") > 0) {
                    this.Label1.Text = "别名重复，请重新输入别名";
                    return;
                }
            }
            // ColumnID, IsElite, ViewCount and AddTime are not in the update, so they keep their
            // stored values.
            string sSql = "update  [Lorvobex_Info] set [IsAudit]=" + iIsAudit +
                        ",[Title]=\'" + sTitle +
                        "\',[FontColor]=\'" + sFontColor +
                        "\',[InfoPic]=\'" + sInfoPic +
                        "\',[Intro]=\'" + sIntro +
                        "\',[Content]=\'" + sContent +
                        "\',[Author]=\'" + sAuthor +
                        "\',[CopyFrom]=\'" + sCopyFrom +
                        "\',[IsPic]=\'" + iIsPic +
                        "\',[PubTime]=\'" + sPubTime +
                        "\',[Keywords]=\'" + sKeywords +
                        "\',[Description]=\'" + sDescription +
                        "\',[VisitFile]=\'" + sVisitFile +
                        "\' where [InfoID]=" + iInfoID.ToString();
            LorvobexSqlHelper.ExecuteNonQuery(sSql);
            // Only this article's HTML is regenerated, unlike the add page, which may also rebuild
            // everything.
            LorvobexHtml.HtmlInfo(iInfoID);
            Response.Write("<script language=\'javascript\'>alert(\'\\n提示：\\n\\n恭喜您，信息修改成功！\\n\');window.location.href=\'InfoShow.aspx?ColumnID=" + iColumnID + "\';</script>");
        }
        
        /// <summary>
        /// Converts a #RRGGBB string to a Color by parsing the two hex digits at offsets 1, 3 and
        /// 5, so #FF8000 gives (255,128,0). The first character is skipped whatever it is.
        /// </summary>
        private static System.Drawing.Color colorHx16toRGB(string strHxColor) {
            try {
                // Empty input yields black, and through the catch so does any input that is too
                // short or not hex.
                if (strHxColor.Length == 0) {
                    return System.Drawing.Color.FromArgb(0, 0, 0);
                }
                else {
                    return System.Drawing.Color.FromArgb(int.Parse(strHxColor.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier), int.Parse(strHxColor.Substring(3, 2), System.Globalization.NumberStyles.AllowHexSpecifier), int.Parse(strHxColor.Substring(5, 2), System.Globalization.NumberStyles.AllowHexSpecifier));
                }
            }
            catch {
                return System.Drawing.Color.FromArgb(0, 0, 0);
            }
        }
    }
}
