/*
 * Creates a tag. Button1_Click processes the name, keywords and description and requires a name of
 * at least two characters. It rejects a name already in Lorvobex_Tags, then inserts the row with a
 * zero count and a zero elite flag before redirecting to TagShow.aspx by script.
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

namespace Lorvobex.Group
{
    public partial class admin_Group_TagAdd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();       
		LorvobexVersion.Copyright();
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
		string TagNameText=LorvobexFunction.InputText(TagName.Text.ToString());
		int TagCountText=0;
		string KeywordsText=LorvobexFunction.InputText(Keywords.Text.ToString());
		string DescriptionText=LorvobexFunction.InputText(Description.Text.ToString());
		int IsEliteText=0;
		TagNameText=LorvobexFunction.stringCutDb(TagNameText,32);
		KeywordsText=LorvobexFunction.stringCutDb(KeywordsText,99);
		DescriptionText=LorvobexFunction.stringCutDb(DescriptionText,199);
		// Runs after stringCutDb; each full-width comma or enumeration mark becomes one comma, so
		// the limited length is unchanged.
		KeywordsText=KeywordsText.Replace("，",",").Replace("、",",");
		// Tested on the processed name, so a name shorter than two characters after InputText and
		// stringCutDb is refused through Label1 and nothing is queried.
		if (TagNameText.Length>1)
		{
			if ((int) LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Tags] where [TagName]='"+TagNameText+"'", null)>0)
			{
				Label1.Text ="名称已经存在！";
			}
			else
			{
				string sqlstring="insert into [Lorvobex_Tags]([TagName],[TagCount],[Keywords],[Description],[IsElite]) values('"+TagNameText+"',"+TagCountText+",'"+KeywordsText+"','"+DescriptionText+"',"+IsEliteText+")";
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlstring, null);
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加标签\"操作成功！\\n');window.location.href='TagShow.aspx';</script>");		    
			}
		}
		else
		{
			Label1.Text ="标签不复合要求！";
		}
    }
    }
}
