/*
 * Lets an administrator edit one blog category. On first load it reads the row whose CategoryID
 * comes from the request and fills the form. On submit it reads the same CategoryID again,
 * normalizes the fields and rejects a name or directory that another category already uses. It
 * then updates the row and sends the browser back to CategoryShow.aspx. Both handlers rely on
 * RequestIsNumber("CategoryID") giving the same value, so the ID must stay in the query string
 * across the postback.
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
namespace Lorvobex.Blog
{
	///<summary>
	///功能：文章分类编辑页。
	///</summary>
	public partial class admin_Post_CategoryEdit : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            LorvobexSystem.security_ifrm();                    //权限验证
            LorvobexVersion.Copyright();                       //系统信息显示

			// Filling the controls only on the first request keeps a postback from overwriting
			// what the administrator typed before Button1_Click reads the controls.
			if (!this.IsPostBack) 
			{
				//获取传来的参数ID
				int fCategoryID = LorvobexFunction.RequestIsNumber("CategoryID");
				SqlDataReader reader = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Categorys] where [CategoryID]=" + fCategoryID, null);
				// With no matching row the form stays empty, and a later update with that ID
				// changes no row.
				if (reader.Read()) 
				{
					this.CategoryName.Text = LorvobexFunction.OutputText(reader["CategoryName"].ToString());
					// CategoryDir is shown raw, without OutputText, because the save path filters
					// it with FileNameFilter instead of InputText.
					this.CategoryDir.Text = reader["CategoryDir"].ToString();
					this.CategoryIntro.Text = LorvobexFunction.OutputText(reader["CategoryIntro"].ToString());
					this.Keywords.Text = LorvobexFunction.OutputText(reader["Keywords"].ToString());
					this.Description.Text = LorvobexFunction.OutputText(reader["Description"].ToString());
				}
				reader.Close();
				reader.Dispose();
			}
		}
		protected void Button1_Click(object sender, System.EventArgs e)
		{
			//获取传来的参数ID
			int fCategoryID = LorvobexFunction.RequestIsNumber("CategoryID");
			//开始处理文章分类
			string fCategoryName = LorvobexFunction.InputText(this.CategoryName.Text.ToString());
            string fCategoryDir = LorvobexFunction.FileNameFilter(this.CategoryDir.Text.ToString().Trim());
			string fCategoryIntro = LorvobexFunction.InputText(this.CategoryIntro.Text.ToString());
			// Keywords then have the full-width comma, the enumeration comma and the pipe turned
			// into plain commas before the length cut, e.g. "a，b、c|d" becomes "a,b,c,d".
			string fKeywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
			string fDescription = LorvobexFunction.InputText(this.Description.Text.ToString());
			//处理分类关键词
			fKeywords = fKeywords.Replace("，",",").Replace("、",",").Replace("|",",");
			//处理分类名称
			fCategoryName = LorvobexFunction.stringCutDb(fCategoryName, 80);
			//处理分类目录
			fCategoryDir = LorvobexFunction.stringCutDb(fCategoryDir, 80);
			//处理分类简介
			fCategoryIntro = LorvobexFunction.stringCutDb(fCategoryIntro, 200);
			//处理分类关键词
			fKeywords = LorvobexFunction.stringCutDb(fKeywords, 100);
			//处理分类描述
			fDescription = LorvobexFunction.stringCutDb(fDescription, 200);
			// The name check excludes this category's own ID, so saving without renaming is not a
			// conflict. Any other row with the same name stops the save with a message in Label1,
			// and no update runs.
			if((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Categorys] where [CategoryName]='" + fCategoryName + "' and [CategoryID]<>"+fCategoryID+"", null) > 0) 
			{
				this.Label1.Text = "名称已经存在";
				return;
			}
            // The directory is compared with the Chinese_PRC_CI_AI collation, which ignores case
            // and accents, so "News" clashes with an existing "news". Unlike the name, the
            // directory has its single quotes doubled here and in the update.
            if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Categorys] where [CategoryDir]='" + fCategoryDir.Replace("'", "''") + "' collate Chinese_PRC_CI_AI  and [CategoryID]<>" + fCategoryID + "", null) > 0)
			{
				this.Label2.Text = "别名已经存在";
				return;
			}
			string SQLString = "update [Lorvobex_Categorys] set [CategoryName]='" + fCategoryName + "',[CategoryDir]='" + fCategoryDir.Replace("'", "''") + "',[CategoryIntro]='" + fCategoryIntro + "',[Keywords]='" + fKeywords + "',[Description]='" + fDescription + "' where [CategoryID]=" + fCategoryID;
			LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, SQLString, null);
			// The script is written ahead of the page markup, so the browser shows the success
			// alert and then navigates to the category list.
			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"分类编辑\"操作成功！\\n');window.location.href='CategoryShow.aspx';</script>");
		}
	}
}
