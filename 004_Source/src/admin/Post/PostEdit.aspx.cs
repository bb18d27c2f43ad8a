/*
 * Edits an existing post. The first load reads the row named by PostID and fills the form. It
 * keeps the stored image path in the OldPicPath control and builds a back link to PostShow.aspx
 * or, when skey is present, to the search page with the same key and page. On submit the image
 * comes from a new upload, a fresh extraction from the content or the old path, in that order, and
 * the text fields get the same defaults and cuts as when adding. An alias that another post uses
 * blocks the save; otherwise the row is updated, HtmlPost regenerates it and a script returns to
 * the same back target.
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
	///功能：文章编辑页。
	///</summary>
	public partial class admin_Post_PostEdit : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            LorvobexSystem.security_ifrm();                    //权限验证
            LorvobexVersion.Copyright();						//系统信息显示

			if (!this.IsPostBack) 
			{
				//获取传来的参数ID
				int fPostID = LorvobexFunction.RequestIsNumber("PostID");
				SqlDataReader reader = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Posts] where [PostID]=" + fPostID, null);
				if(reader.Read()){
					// The dropdown is rendered with the post's current category preselected and
					// posts back through Request["CategoryID"].
					this.sCategoryID.InnerHtml = LorvobexBlog.CategoryDrop(Convert.ToInt32(reader["CategoryID"].ToString()));
					this.Title.Text = LorvobexFunction.OutputText(reader["Title"].ToString());
					this.VisitFile.Text = reader["VisitFile"].ToString();
					this.Intro.Text = LorvobexFunction.OutputText(reader["Intro"].ToString());
					this.Content.Text = LorvobexFunction.OutputText(reader["Content"].ToString());
					this.Keywords.Text = LorvobexFunction.OutputText(LorvobexBlog.TagsOutput(reader["Keywords"].ToString()));
					this.Description.Text = LorvobexFunction.OutputText(reader["Description"].ToString());
					// OldPicPath carries the stored image path across the postback, so
					// Button1_Click can keep it or delete it.
					this.OldPicPath.Text = reader["PicPath"].ToString();
					// The link to the current image appears only when IsPic is 1.
					if(Convert.ToInt32(reader["IsPic"].ToString())==1){
						xispic.InnerHtml = "<a href=\"" + reader["PicPath"].ToString() + "\" target=\"_blank\">图</a>";
					}
				}
				reader.Close();
				reader.Dispose();
				// page and skey feed only the back link. skey is URL-encoded so spaces and
				// ampersands survive, e.g. "a b" becomes "a+b".
				int page = 1;
				if (Request["Page"] != null) 
				{
					page = Convert.ToInt32(Request["Page"].ToString());
				}
				string skey = "";
				if (Request["skey"] != null) 
				{
					skey = Request["skey"].ToString();
				}
				if(string.Compare(skey,"")==0){
					this.ftitle.InnerHtml = "编辑文章&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('PostShow.aspx?Page=" + page + "');\" >返回管理</a>";
				}
				else{
					this.ftitle.InnerHtml = "编辑文章&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('pSearch.aspx?skey=" + HttpUtility.UrlEncode(skey) + "&Page=" + page + "');\" >返回管理</a>";
				}
			}
		}
		protected void Button1_Click(object sender, System.EventArgs e)
		{
			//开始处理文章

			//获取传来的参数PostID和CategoryID
			int fPostID = LorvobexFunction.RequestIsNumber("PostID");
			// Without a posted CategoryID the post moves to category 1.
			int fCategoryID = 1;
			if (Request["CategoryID"] != null) 
			{
				fCategoryID = Convert.ToInt32(Request["CategoryID"].ToString());
			}
			string fTitle = LorvobexFunction.InputText(this.Title.Text.ToString());
			string fIntro = LorvobexFunction.InputText(this.Intro.Text.ToString());
			string fContent = LorvobexFunction.InputText(this.Content.Text.ToString());
			string fKeywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
			string fDescription = LorvobexFunction.InputText(this.Description.Text.ToString());
			// fIsPic starts at 1 and drops to 0 only when no new, extracted or old path remains.
			int fIsPic = 1;
			string fPicPath = "";
			string fOldPicPath = this.OldPicPath.Text.ToString();
			string fVisitFile = LorvobexFunction.FileNameFilter(this.VisitFile.Text.ToString().Trim());
            if (this.FileUpload1.HasFile)
            {
                try
                {
                    fPicPath = "/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/" + LorvobexFunction.GetFileName(this.FileUpload1.FileName);
                    LorvobexFunction.FolderCreat("/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/");
                    this.FileUpload1.SaveAs(Server.MapPath(fPicPath));
                    // Once the upload is saved, FileDelete removes the old image file, so a
                    // replaced cover does not stay on disk.
                    this.FileUpload1.Dispose();

                    //删除原图片
                    LorvobexFunction.FileDelete(fOldPicPath);

                    //生成缩略图
                    if (LorvobexHtml.gCutPic == 1)
                    {
                        // As when adding, each dot becomes "cut.", e.g. "b.png" gives "bcut.png",
                        // and the full-size upload is removed.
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
            else
            {
                //开启轻松提取缩略图功能
                if (LorvobexHtml.gExtPic == 1 &&
                    (string.Compare(fOldPicPath, "") == 0 | fOldPicPath.LastIndexOf("extract_") > 0))
                {
                    // This is reached only without an upload, when extraction is on and the post
                    // either has no image or has an extracted one. An extracted path contains
                    // "extract_" after its leading slash, so LastIndexOf is above 0. An uploaded
                    // cover is never replaced by extraction.
                    string fTPicPath = LorvobexFunction.ExtFPic(fContent);
                    if (string.Compare(fTPicPath, "") != 0)
                    {
                        // The previous extracted image is deleted only when a new one was found,
                        // so when nothing is found the old extracted cover stays.
                        if (fOldPicPath.LastIndexOf("extract_") > 0)
                        {
                            LorvobexFunction.FileDelete(fOldPicPath);
                        }
                        fPicPath = "/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/extract_" + LorvobexFunction.GetFileName(fTPicPath.Replace("/", ""));
                        LorvobexFunction.FolderCreat("/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/");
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
                // Falling back to the old path covers both cases: extraction did not run, or it
                // found nothing. With no old path either, IsPic becomes 0, e.g. no upload, old
                // path "" and nothing found leave fPicPath "" and fIsPic 0.
                if (string.Compare(fPicPath, "") == 0)
                {
                    fPicPath = fOldPicPath;
                    if (string.Compare(fOldPicPath, "") == 0)
                    {
                        fIsPic = 0;
                    }
                }
            }
			
			//处理文章简介
			if (string.Compare(fIntro, "") == 0)
			{
				// Same defaults as when adding: the intro from GetDiaryIntro with 300, the
				// keywords from ExtTags, and the description from the content without HTML, cut at
				// 200.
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
            fKeywords = LorvobexBlog.TagsInput(fKeywords);
            // An empty alias skips the lookup. A non-empty one must not match any other post
            // outside category 0 under the case- and accent-insensitive collation. This post's own
            // row is excluded, so an unchanged alias passes.
            if (string.Compare(fVisitFile, "") != 0)
            {
                if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where [CategoryID]<>0 and [PostID]<>" + fPostID + " and [VisitFile]='" + fVisitFile.Replace("'", "''") + "' collate Chinese_PRC_CI_AI", null) > 0)
                {
                    this.Label2.Text = "别名重复，请重新输入别名";
                    return;
                }
            }
			// UpdateTime is refreshed, while AddTime and the counters keep their stored values.
			string SQLString = "update [Lorvobex_Posts] set [CategoryID]=" + fCategoryID + ",[Title]='" + fTitle + "',[Intro]='" + fIntro + "',[Content]='" + fContent + "',[Keywords]='" + fKeywords + "',[Description]='" + fDescription + "',[UpdateTime]='" + DateTime.Now + "',[IsPic]=" + fIsPic + ",[PicPath]='" + fPicPath.Replace("'", "''") + "',[VisitFile]='" + fVisitFile.Replace("'", "''") + "' where [PostID]=" + fPostID;
			LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SQLString, null);
            LorvobexBlog.AttUpdate();
			// HtmlPost gets this post's ID after the update, so regeneration sees the new values.
			LorvobexHtml.HtmlPost(fPostID);
			int page = 1;
			if (Request["Page"] != null) 
			{
				page = Convert.ToInt32(Request["Page"].ToString());
			}
			string skey = "";
			if (Request["skey"] != null) 
			{
				skey = Request["skey"].ToString();
			}
			// The redirect mirrors the back link built on first load, returning to the list page
			// or to the search with the same encoded key.
			if(string.Compare(skey,"")==0){
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"文章编辑\"操作成功！\\n');window.location.href='PostShow.aspx?Page=" + page + "';</script>");
			}
			else{
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"文章编辑\"操作成功！\\n');window.location.href='pSearch.aspx?skey=" + HttpUtility.UrlEncode(skey) + "&Page=" + page + "';</script>");
			}
		}
	}
}
