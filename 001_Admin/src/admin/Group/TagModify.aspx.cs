/*
 * Edits one tag found by the TagID query value. On the first GET, Page_Load fills the three fields
 * from Lorvobex_Tags and builds a back link to TagShow.aspx that keeps the list page.
 * Button1_Click applies the same limits and name rule as adding a tag, then updates the row and
 * redirects to that page.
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
    public partial class admin_Group_TagModify : System.Web.UI.Page
    {    
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();     
		LorvobexVersion.Copyright();
        if (!IsPostBack)
        {   
		int TagID=LorvobexFunction.RequestIsNumber("TagID");
		SqlDataReader sDR = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text,"select * from [Lorvobex_Tags] where [TagID]="+TagID+"", null);
		// If no row matches, the fields stay empty; a save then updates no row but still shows the
		// success alert.
		if (sDR.Read())
		{
			TagName.Text = LorvobexFunction.OutputText(sDR["TagName"].ToString());
			Keywords.Text=LorvobexFunction.OutputText(sDR["Keywords"].ToString());
			Description.Text=LorvobexFunction.OutputText(sDR["Description"].ToString());
		}
		sDR.Close();
		sDR.Dispose();
		int Page=1;
		if (Request["Page"]!=null)
		{
			Page=Convert.ToInt32(Request["Page"].ToString());
		}
		ftitle.InnerHtml="修改标签&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('TagShow.aspx?page="+Page+"');\" >返回管理</a>";
        }      
    }
	protected void Button1_Click(object sender, EventArgs e)
    {   
		int TagID=LorvobexFunction.RequestIsNumber("TagID");
		string TagNameText=LorvobexFunction.InputText(TagName.Text.ToString());
		string KeywordsText=LorvobexFunction.InputText(Keywords.Text.ToString());
		string DescriptionText=LorvobexFunction.InputText(Description.Text.ToString());
		TagNameText=LorvobexFunction.stringCutDb(TagNameText,32);
		KeywordsText=LorvobexFunction.stringCutDb(KeywordsText,99);
		DescriptionText=LorvobexFunction.stringCutDb(DescriptionText,199);
		KeywordsText=KeywordsText.Replace("，",",").Replace("、",",");
		if (TagNameText.Length>1)
		{
			// The row being edited is excluded, so saving a tag with its own unchanged name
			// passes. If tag 5 is renamed to the name tag 7 already has, the count is 1 and the
			// update is refused.
			if ((int) LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Tags] where [TagID]<>"+TagID+" and [TagName]='"+TagNameText+"'", null)>0)
			{
				Label1.Text ="名称已经存在！";
			}
			else
			{
				string sqlstring="update [Lorvobex_Tags] set [TagName]='"+TagNameText+"',[Keywords]='"+KeywordsText+"',[Description]='"+DescriptionText+"'  where [TagID]="+TagID+"";
				LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlstring, null);
				// The page number is only read after a successful update; Convert.ToInt32 throws
				// on a non-numeric Page value.
				int Page=1;
				if (Request["Page"]!=null)
				{
					Page=Convert.ToInt32(Request["Page"].ToString());
				}
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"编辑标签\"操作成功！\\n');window.location.href='TagShow.aspx?page="+Page+"';</script>");		    
			}
		}
		else
		{
			Label1.Text ="标签不复合要求！";
		}
    }
    }
}
