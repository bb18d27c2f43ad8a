/*
 * Creates a standalone page from the admin form and stores it as a post row with CategoryID 0.
 * Button1_Click gathers the fields and fills in keywords and description from the content when
 * they are left empty. It then normalizes and truncates the fields, refuses an alias another page
 * already uses, and inserts the row through RunCommand. Finally it refreshes the tag table and
 * regenerates the static output before sending the browser to the page list.
 */
using System;
using System.Data;

using System.Data.SqlClient; 

namespace Lorvobex.Blog
{  
	public class admin_Post_PageAdd : System.Web.UI.Page //控制柄：System.Web.IHttpHandler
    {
		protected System.Web.UI.WebControls.TextBox Title;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox VisitFile;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.CheckBox IsComment;
		protected System.Web.UI.WebControls.TextBox Content;
		protected System.Web.UI.WebControls.TextBox Keywords;
		protected System.Web.UI.WebControls.TextBox Description;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected new System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }

        protected new ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }

		/// <summary>
		/// Setup the output Page_Load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">e<param>
		protected void Page_Load(object sender, System.EventArgs e) 
        {            
			// 检查 Admin 页面访问权限
			LorvobexSystem.security_ifrm();

			//版本提示
			LorvobexVersion.Copyright();
		}

		/// <summary>
		/// Setup the output Button1_Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">e<param>
		protected void Button1_Click(object sender, System.EventArgs e) 
        {
			// CategoryID 0 is what marks the row as a page in the alias check below; UserID 1 is
			// used when the tUser cookie is absent.
			int _IsAudit         = 0;
			int _CategoryID      = 0;
			int _UserID          = 1;
			if (System.Web.HttpContext.Current.Request.Cookies["tUser"] != null)
			{
				// The author id comes from the tUserID value inside the tUser cookie.
				_UserID              = Convert.ToInt32(System.Web.HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString());
			}
			string _Title        = LorvobexFunction.InputText(this.Title.Text);
			string _Intro        = "";
			string _Content      = LorvobexFunction.InputText(this.Content.Text);
			int _IsComment       = 0;
			if (this.IsComment.Checked)
			{
				_IsComment           = 1;
			}
			int _IsTop           = 0;
			int _IsElite         = 0;
			int _ViewCount       = 0;
			int _CommentCount    = 0;
			string _Keywords     = LorvobexFunction.InputText(this.Keywords.Text);
			string _Description  = LorvobexFunction.InputText(this.Description.Text);
			int _IsPic           = 0;
			string _PicPath      = "";
			string _VisitFile    = LorvobexFunction.FileNameFilter(this.VisitFile.Text.Trim());
			string _VisitUrl     = "";

			//关键字提取匹配
			if(string.Compare(_Keywords,"")==0)
			{
				// An empty keyword box is filled with tags that LorvobexAuto.ExtTags extracts from
				// the content.
				_Keywords    = LorvobexAuto.ExtTags(_Content);
			}
			
			//自动截取摘要
			if(string.Compare(_Description,"")==0)
			{
				// An empty description becomes the content with HTML removed, cut by stringCut at
				// 193.
				_Description = LorvobexFunction.stringCut(LorvobexFunction.HTMLRemove(_Content),193);
			}
			
			// Separators are normalized as for categories, so "a、b|c" becomes "a,b,c" before
			// TagsInput receives the list.
			_Keywords    = _Keywords.Replace("，", ",").Replace("、", ",").Replace("|", ",");
			
			// Title and alias are cut at 80, keywords at 100 and the description at 200; the
			// content itself is stored without truncation.
			_Title      = LorvobexFunction.stringCutDb(_Title, 80);
			_Keywords   = LorvobexFunction.stringCutDb(_Keywords, 100);
			_Description= LorvobexFunction.stringCutDb(_Description, 200);
			_VisitFile  = LorvobexFunction.stringCutDb(_VisitFile, 80);
			
			//TAGS提取
			_Keywords = LorvobexBlog.TagsInput(_Keywords);
			
			
			//检查别名是否存在
			if((int)RunCommand("select count(*) from [Lorvobex_Posts] where [CategoryID]=0 and [VisitFile]=@VisitFile collate Chinese_PRC_CI_AI", true, new SqlParameter("@VisitFile", _VisitFile))>0)
			{
				this.Label1.Text="别名重复，请重新输入别名";
				return;
			};
			string sqlString="insert into [Lorvobex_Posts]([IsAudit],[CategoryID],[UserID],[Title],[Intro],[Content],[IsComment],[IsTop],[IsElite],[ViewCount],[CommentCount],[Keywords],[Description],[AddIP],[AddTime],[UpdateTime],[IsPic],[PicPath],[VisitFile],[VisitUrl]) values("+
				"@IsAudit,@CategoryID,@UserID,@Title,@Intro,@Content,@IsComment,@IsTop,@IsElite,@ViewCount,@CommentCount,@Keywords,@Description,@AddIP,@AddTime,@UpdateTime,@IsPic,@PicPath,@VisitFile,@VisitUrl)";
				
			// The time is read once, so AddTime and UpdateTime are equal for the new row.
			DateTime _Now = DateTime.Now;
			RunCommand(sqlString, false,
				new SqlParameter("@IsAudit", _IsAudit),
				new SqlParameter("@CategoryID", _CategoryID),
				new SqlParameter("@UserID", _UserID),
				new SqlParameter("@Title", _Title),
				new SqlParameter("@Intro", _Intro),
				new SqlParameter("@Content", _Content),
				new SqlParameter("@IsComment", _IsComment),
				new SqlParameter("@IsTop", _IsTop),
				new SqlParameter("@IsElite", _IsElite),
				new SqlParameter("@ViewCount", _ViewCount),
				new SqlParameter("@CommentCount", _CommentCount),
				new SqlParameter("@Keywords", _Keywords),
				new SqlParameter("@Description", _Description),
				new SqlParameter("@AddIP", LorvobexFunction.GetClientIP()),
				new SqlParameter("@AddTime", _Now),
				new SqlParameter("@UpdateTime", _Now),
				new SqlParameter("@IsPic", _IsPic),
				new SqlParameter("@PicPath", _PicPath),
				new SqlParameter("@VisitFile", _VisitFile),
				new SqlParameter("@VisitUrl", _VisitUrl));
			
			//更新标签表
			LorvobexBlog.AttUpdate();
			
			//页面生成控制参数
			LorvobexHtml.HtmlPost(0);
			
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"页面添加\"操作成功！\\n');window.location.href='PageShow.aspx';</script>");
		}

		/// <summary>
		/// This is the same helper as in the category form: a new connection per call, the
		/// first-column value when scalar is true and null otherwise.
		/// </summary>
		private static object RunCommand(string sqlString, bool scalar, params SqlParameter[] parameters)
		{
			using (SqlConnection conn = new SqlConnection(LorvobexSqlHelper.DbConnectionString))
			using (SqlCommand cmd = new SqlCommand(sqlString, conn))
			{
				cmd.Parameters.AddRange(parameters);
				conn.Open();
				if (scalar) return cmd.ExecuteScalar();
				cmd.ExecuteNonQuery();
				return null;
			}
		}
    }
}
