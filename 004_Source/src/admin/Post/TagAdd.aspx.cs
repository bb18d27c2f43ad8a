/*
 * Adds a tag from the admin form. Button1_Click normalizes the typed fields and accepts only a
 * name longer than one character that no existing tag uses. It inserts the row with sort, counters
 * and elite flag at 0 and an empty icon, then sends the browser to TagShow.aspx.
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
	///功能：标签添加页。
	///</summary>
	public partial class admin_Post_TagAdd : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            LorvobexSystem.security_ifrm();                    //权限验证
            LorvobexVersion.Copyright();                       //系统信息显示
		}
		 
		protected void Button1_Click(object sender, System.EventArgs e)
		{
			//开始处理标签
			int fSortID = 0;
			string fTagIcon = "";
			string fTagName = LorvobexFunction.InputText(this.TagName.Text.ToString());
			string fKeywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
			string fDescription = LorvobexFunction.InputText(this.Description.Text.ToString());
			int fUseCount = 0;
			int fViewCount = 0;
			// The link goes through stringCut with 100 rather than the stringCutDb used for the
			// other fields. Before the cuts, keywords get their separators unified, e.g. "x、y"
			// becomes "x,y".
			string fLinkUrl = LorvobexFunction.InputText(this.LinkUrl.Text.ToString());
			int fIsElite = 0;

			//处理标签关键词
			fKeywords = fKeywords.Replace("，",",").Replace("、",",").Replace("|",",");
			//处理标签名称
			fTagName = LorvobexFunction.stringCutDb(fTagName, 32);
			//处理标签关键词
			fKeywords = LorvobexFunction.stringCutDb(fKeywords, 100);
			//处理标签描述
			fDescription = LorvobexFunction.stringCutDb(fDescription, 200);
			//处理标签链接
			fLinkUrl = LorvobexFunction.stringCut(fLinkUrl, 100);
			// The length test runs after stringCutDb, so a one-character name such as "a", or an
			// empty one, is refused with a Label1 message and nothing is inserted.
			if(fTagName.Length > 1){
				// The duplicate test compares the cut name as it is, with no collation override.
				if((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Tags] where [TagName]='" + fTagName + "'", null) > 0) 
				{
					this.Label1.Text = "名称已经存在！";
					return;
				}
				string addPostSQL = "insert into [Lorvobex_Tags]([SortID],[TagIcon],[TagName],[Keywords],[Description],[UseCount],[ViewCount],[LinkUrl],[IsElite]) values('" + fSortID + "','" + fTagIcon + "','" + fTagName + "','" + fKeywords + "','" + fDescription + "'," + fUseCount + "," + fViewCount + ",'" + fLinkUrl + "'," + fIsElite + ")";
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, addPostSQL, null);
				
				// Only a successful insert leaves the page; a refused name keeps the form on
				// screen with its message.
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加标签\"操作成功！\\n');window.location.href='TagShow.aspx';</script>");
			}
			else{
				this.Label1.Text = "标签不复合要求！";
			}
		}
	}
}
