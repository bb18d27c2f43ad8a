/*
 * Creates a blog category from the admin form. Page_Load only runs the access check. Button1_Click
 * cleans and shortens each field and places the new category after the last one in the order. It
 * then refuses a name or directory alias that already exists, inserts the row with parameters
 * through RunCommand and sends the browser to the category list.
 */
using System;
using System.Data;

using System.Data.SqlClient; 

namespace Lorvobex.Blog
{  
	public class admin_Post_CategoryAdd : System.Web.UI.Page //控制柄：System.Web.IHttpHandler
    {
		protected System.Web.UI.WebControls.TextBox CategoryName;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox CategoryDir;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox CategoryIntro;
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
			// A new category starts unpinned and with no posts; OrderID 1 is kept only when the
			// lookup below fails.
			int _IsOnTop         = 0;
			int _OrderID         = 1;
			string _CategoryName = LorvobexFunction.InputText(this.CategoryName.Text);
			string _CategoryDir  = LorvobexFunction.FileNameFilter(this.CategoryDir.Text.Trim());
			string _CategoryIntro= LorvobexFunction.InputText(this.CategoryIntro.Text);
			int _PostCount       = 0;
			string _Keywords     = LorvobexFunction.InputText(this.Keywords.Text);
			string _Description  = LorvobexFunction.InputText(this.Description.Text);
			string _VisitUrl     = "";
			
			try{
				// ExecuteScalar returns the first row, so the largest OrderID (ties go to the
				// highest CategoryID); with a highest OrderID of 5 the new category gets 6. On an
				// empty table the null result fails the int cast, the empty catch swallows it and
				// OrderID stays 1.
				_OrderID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Lorvobex_Categorys]  order by [OrderID] DESC,[CategoryID] DESC"); 
				_OrderID = _OrderID + 1;
			}catch{}
			
			// Fullwidth comma, enumeration comma and pipe all become ASCII commas, so "a，b|c"
			// turns into "a,b,c" before the length cut.
			_Keywords    = _Keywords.Replace("，", ",").Replace("、", ",").Replace("|", ",");
			
			// Limits after cleaning are 80 for name and alias, 200 for intro and description, and
			// 100 for keywords.
			_CategoryName = LorvobexFunction.stringCutDb(_CategoryName, 80);
			_CategoryDir  = LorvobexFunction.stringCutDb(_CategoryDir, 80);
			_CategoryIntro= LorvobexFunction.stringCutDb(_CategoryIntro, 200);
			_Keywords     = LorvobexFunction.stringCutDb(_Keywords, 100);
			_Description  = LorvobexFunction.stringCutDb(_Description, 200);
			
			
			//检查名称是否存在
			if((int)RunCommand("select count(*) from [Lorvobex_Categorys] where [CategoryName]=@CategoryName", true, new SqlParameter("@CategoryName", _CategoryName))>0)
			{
				this.Label1.Text="名称已经存在";
				return;
			};
			// Chinese_PRC_CI_AI compares without regard to case or accents, so aliases that differ
			// only that way count as the same.
			if((int)RunCommand("select count(*) from [Lorvobex_Categorys] where [CategoryDir]=@CategoryDir collate Chinese_PRC_CI_AI", true, new SqlParameter("@CategoryDir", _CategoryDir))>0)
			{
				this.Label2.Text="别名已经存在";
				return;
			};
			string sqlString="insert into [Lorvobex_Categorys]([IsOnTop],[OrderID],[CategoryName],[CategoryDir],[CategoryIntro],[PostCount],[Keywords],[Description],[VisitUrl]) values("+
				"@IsOnTop,@OrderID,@CategoryName,@CategoryDir,@CategoryIntro,@PostCount,@Keywords,@Description,@VisitUrl)";
				
			RunCommand(sqlString, false,
				new SqlParameter("@IsOnTop", _IsOnTop),
				new SqlParameter("@OrderID", _OrderID),
				new SqlParameter("@CategoryName", _CategoryName),
				new SqlParameter("@CategoryDir", _CategoryDir),
				new SqlParameter("@CategoryIntro", _CategoryIntro),
				new SqlParameter("@PostCount", _PostCount),
				new SqlParameter("@Keywords", _Keywords),
				new SqlParameter("@Description", _Description),
				new SqlParameter("@VisitUrl", _VisitUrl));
			
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"分类添加\"操作成功！\\n');window.location.href='CategoryShow.aspx';</script>");
		}

		/// <summary>
		/// Opens a new connection for each call and disposes it together with the command. With
		/// scalar true it returns ExecuteScalar's first column of the first row, which the count(*)
		/// checks above cast to int. Otherwise it runs the statement and returns null.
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
