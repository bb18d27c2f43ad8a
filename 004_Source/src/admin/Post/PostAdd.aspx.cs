/*
 * Creates a blog post from the admin form. Button1_Click gathers the fields and picks a cover
 * image, either from an upload or, when LorvobexHtml.gExtPic is 1 and nothing was uploaded, from
 * an image that ExtFPic finds in the content; MakeThumbnail may then shrink it. An empty intro,
 * keywords or description is derived from the content, and each text field is cut to its limit. A
 * numeric or duplicate alias blocks the save. The insert is followed by raising the category and
 * user post counts, AttUpdate and HtmlPost(0), then a script redirect to PostShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
namespace Lorvobex.Blog
{
	///<summary>
	///功能：文章添加页。
	///</summary>
	public partial class admin_Post_PostAdd : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            LorvobexSystem.security_ifrm();                    //权限验证
            LorvobexVersion.Copyright();						//系统信息显示

            if (!this.IsPostBack)
			{
    			// The category dropdown is written as raw HTML with category 1 preselected, so its
    			// value comes back through Request["CategoryID"] rather than a server control.
    			this.sCategoryID.InnerHtml = LorvobexBlog.CategoryDrop(1);
			}
		}
		protected void Button1_Click(object sender, System.EventArgs e)
		{
			//开始处理文章
			int fIsAudit = 0;

			//获取传来的CategoryID参数
			int fCategoryID = 1;
			if (Request["CategoryID"] != null) 
			{
				fCategoryID = Convert.ToInt32(Request["CategoryID"].ToString());
			}
			// Without the tUser cookie the post is attributed to user 1 with type 0.
			int fUserID = 1;
			int fUserType = 0;
			if (System.Web.HttpContext.Current.Request.Cookies["tUser"] != null) 
			{
				fUserID = Convert.ToInt32(System.Web.HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString());
				fUserType = Convert.ToInt32(System.Web.HttpContext.Current.Request.Cookies["tUser"]["tUserType"].ToString());
			}
			// Both operands are bool, so & evaluates both; the post starts with IsAudit 1 only for
			// user type 7 while gPostAudit is 1, and otherwise with 0.
			if(fUserType==7 & LorvobexHtml.gPostAudit ==1){
				fIsAudit = 1;
			}

			string fTitle = LorvobexFunction.InputText(this.Title.Text.ToString());
			string fIntro = LorvobexFunction.InputText(this.Intro.Text.ToString());
			string fContent = LorvobexFunction.InputText(this.Content.Text.ToString());
			int fIsComment = 1;											//文章允许评论状态
			int fIsTop = 0;												//文章置顶状态
			int fIsElite = 0;											//文章精华状态
			int fViewCount = 0;											//访问统计		
			int fCommentCount = 0;                                      //评论统计
			string fKeywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
			string fDescription = LorvobexFunction.InputText(this.Description.Text.ToString());
			int fIsPic = 0;												//缩略图状态
			string fPicPath = "";										//缩略图地址
			string fVisitFile = LorvobexFunction.FileNameFilter(this.VisitFile.Text.ToString().Trim());			//文章别名
			string fVisitUrl = "";										//文章其他链接
			if(FileUpload1.HasFile) 
			{ 
                try
                {
                    // Files go under a per-month folder named from the current time as yyyyMM;
                    // FolderCreat creates it first so SaveAs has a target.
                    fPicPath = "/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/" + LorvobexFunction.GetFileName(this.FileUpload1.FileName);
                    LorvobexFunction.FolderCreat("/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/");
                    this.FileUpload1.SaveAs(Server.MapPath(fPicPath));
                    this.FileUpload1.Dispose();
                    fIsPic = 1;

                    //生成缩略图
                    if (LorvobexHtml.gCutPic == 1)
                    {
                        // Every dot in the path gets "cut" inserted before it, e.g. ".../a.jpg"
                        // becomes ".../acut.jpg". The full-size upload is then deleted, so only
                        // the thumbnail path is stored.
                        string fCutPicPath = fPicPath.Replace(".", "cut.");
                        LorvobexFunction.MakeThumbnail(fPicPath, fCutPicPath, LorvobexHtml.gCutWidth, LorvobexHtml.gCutHeight, "XT");
                        LorvobexFunction.FileDelete(fPicPath);
                        fPicPath = fCutPicPath;
                    }
                }
                catch
                {
                }
			}
            // Extraction runs only when no upload produced a path, so an uploaded image always
            // wins.
            if (LorvobexHtml.gExtPic == 1 && string.Compare(fPicPath, "") == 0)
            {
                //开启轻松提取缩略图功能
                string fTPicPath = LorvobexFunction.ExtFPic(fContent);
                if (string.Compare(fTPicPath, "") != 0)
                {
                    // Slashes are stripped from the found path before GetFileName, and the name
                    // gets an "extract_" prefix, which the edit page checks to tell extracted
                    // covers from uploaded ones.
                    fPicPath = "/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/extract_" + LorvobexFunction.GetFileName(fTPicPath.Replace("/", ""));
                    LorvobexFunction.FolderCreat("/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/");
                    // The copy overwrites a file of the same name. Here the full-size copy stays
                    // beside the thumbnail, unlike in the upload branch.
                    File.Copy(Server.MapPath(fTPicPath), Server.MapPath(fPicPath), true);
                    fIsPic = 1;
                    //生成缩略图
                    if (LorvobexHtml.gCutPic == 1)
                    {
                        string fCutPicPath = fPicPath.Replace(".", "cut.");
                        LorvobexFunction.MakeThumbnail(fPicPath, fCutPicPath, LorvobexHtml.gCutWidth, LorvobexHtml.gCutHeight, "XT");
                        fPicPath = fCutPicPath;
                    }
                }
            }
			//处理文章简介
			if (string.Compare(fIntro, "") == 0)
			{
				// These defaults are derived before the normalization and cuts below, so generated
				// values are cut like typed ones and generated keywords also get their separators
				// unified.
				fIntro = LorvobexFunction.GetDiaryIntro(fContent, 300);
			}
			//处理文章关键词
			if (string.Compare(fKeywords, "") == 0)
			{
				fKeywords = LorvobexAuto.ExtTags(fContent);
			}
			//处理文章描述
			if (string.Compare(fDescription, "") == 0)
			{
				fDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(fContent), 200);
			}
			//处理文章关键词
			fKeywords = fKeywords.Replace("，",",").Replace("、",",").Replace("|",",");
			//处理文章名称
			fTitle = LorvobexFunction.stringCutDb(fTitle, 80);
			//处理文章简介
			fIntro = LorvobexFunction.stringCutDb(fIntro, 800);
			//处理文章关键词
			fKeywords = LorvobexFunction.stringCutDb(fKeywords, 100);
			//处理文章描述
			fDescription = LorvobexFunction.stringCutDb(fDescription, 200);
			//处理文章别名
			fVisitFile = LorvobexFunction.stringCutDb(fVisitFile, 80);
            // TagsInput runs after the 100 cut, on a list whose ， 、 and | separators were already
            // turned into commas, e.g. "a，b|c" became "a,b,c".
            fKeywords = LorvobexBlog.TagsInput(fKeywords);
            // | evaluates both sides, but && keeps the lookup from running for an empty alias. An
            // all-digit alias is refused outright. A non-empty alias already used by a post whose
            // CategoryID is not 0 is also refused, compared case- and accent-insensitively.
            if (LorvobexFunction.IsNumeric(fVisitFile) | (string.Compare(fVisitFile, "") != 0 && (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where [CategoryID]<>0 and [VisitFile]='" + fVisitFile.Replace("'", "''") + "' collate Chinese_PRC_CI_AI", null) > 0))
            {
                this.Label2.Text = "别名重复，请重新输入别名（禁用纯数字）。";
                return;
            }
			// IsComment defaults to 1, and top, elite and both counters to 0. AddTime and
			// UpdateTime both get the current time.
			string addPostSQL = "insert into [Lorvobex_Posts]([IsAudit],[CategoryID],[UserID],[Title],[Intro],[Content],[IsComment],[IsTop],[IsElite],[ViewCount],[CommentCount],[Keywords],[Description],[AddIP],[AddTime],[UpdateTime],[IsPic],[PicPath],[VisitFile],[VisitUrl]) values(" + fIsAudit + "," + fCategoryID + "," + fUserID + ",'" + fTitle + "','" + fIntro + "','" + fContent + "','" + fIsComment + "','" + fIsTop + "','" + fIsElite + "','" + fViewCount + "','" + fCommentCount + "','" + fKeywords + "','" + fDescription + "','" + LorvobexFunction.GetClientIP() + "','" + DateTime.Now + "','" + DateTime.Now + "'," + fIsPic + ",'" + fPicPath.Replace("'", "''") + "','" + fVisitFile.Replace("'", "''") + "','" + fVisitUrl + "')";
			LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, addPostSQL, null);
			// The counts change only after the insert, so a refused alias leaves them as they
			// were.
			LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_Categorys] set [PostCount]=[PostCount]+1 where [CategoryID]=" + fCategoryID, null);
			LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"update [Lorvobex_Users] set [PostCount]=[PostCount]+1 where [UserID]=" + fUserID, null);
            LorvobexBlog.AttUpdate();
			// HtmlPost gets 0 here, while the edit page passes the edited post's ID.
			LorvobexHtml.HtmlPost(0);
			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"文章添加\"操作成功！\\n');window.location.href='PostShow.aspx';</script>");
		}
	}
}
