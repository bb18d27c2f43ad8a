/*
 * Admin page that creates a group from a form. Button1_Click reads the fields and can store an
 * uploaded icon under /upfile/group/. It then normalises and limits the text and rejects a name
 * that is already in Lorvobex_Groups. Only after that does it insert the new row and send a script
 * that alerts and moves to GroupShow.aspx. Page_Load only runs the two shared calls that every
 * admin page here starts with, and no state is kept between requests.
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
    public partial class admin_Group_GroupAdd : System.Web.UI.Page
    {  
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();       
		LorvobexVersion.Copyright();              
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
		string GroupNameText=LorvobexFunction.InputText(GroupName.Text.ToString());
		// Convert.ToInt32 throws a FormatException when no radio option is selected, because
		// SelectedValue is then an empty string.
		int TopicLimitText=Convert.ToInt32(TopicLimit.SelectedValue.ToString());
		int PostLimitText=Convert.ToInt32(PostLimit.SelectedValue.ToString());	
		// Stays empty when no file is posted, so the row is inserted with an empty icon path.
		string GroupIconText="";
		string GroupTagsText=LorvobexFunction.InputText(GroupTags.Text.ToString());
		string GroupIntroText=LorvobexFunction.InputText(GroupIntro.Text.ToString());
		int ViewCountText=0;
		int TopicCountText=0;
		int PostCountText=0;
		int UserCountText=0;
		string KeywordsText=LorvobexFunction.InputText(Keywords.Text.ToString());
		string DescriptionText=LorvobexFunction.InputText(Description.Text.ToString());
		//上传小组图标
		if (FileUpload1.HasFile)
		{
			// Checked before anything is written, so a rejected file leaves no folder, file or row
			// behind.
			if (!LorvobexFunction.IsImage(FileUpload1.FileName))
			{
				Label1.Text="图标只能是图片";
				return;
			}
			try
			{								
				LorvobexFunction.FolderCreat("/upfile/group/");  
				GroupIconText="/upfile/group/"+LorvobexFunction.GetFileName(FileUpload1.FileName);          
				FileUpload1.SaveAs(Server.MapPath(GroupIconText));
				FileUpload1.Dispose();
			}
			catch
			{
				Label1.Text="图标上传失败";
				return;
			}
		}                 
		// Each full-width comma or enumeration mark becomes one comma, so these replacements
		// change no length before stringCutDb runs; TagsWN then works on the already limited tag
		// text.
		GroupTagsText=GroupTagsText.Replace("、",",").Replace("，",",");
		KeywordsText=KeywordsText.Replace("、",",").Replace("，",",");		
		GroupNameText=LorvobexFunction.stringCutDb(GroupNameText,80);
		GroupTagsText=LorvobexFunction.stringCutDb(GroupTagsText,100);
		GroupIntroText=LorvobexFunction.stringCutDb(GroupIntroText,800);
		KeywordsText=LorvobexFunction.stringCutDb(KeywordsText,100);
		DescriptionText=LorvobexFunction.stringCutDb(DescriptionText,200);	
		GroupTagsText=LorvobexGroup.TagsWN(GroupTagsText);
		//是否存在相同名称的小组    
		if ((int) LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Groups] where  [GroupName]='"+GroupNameText+"'", null)>0)
		{
			Label1.Text ="名称重复";
			return;
		}       
		//添加小组    
        string sqlstring="insert into [Lorvobex_Groups]([GroupName],[TopicLimit],[PostLimit],[GroupIcon],[GroupTags],[GroupIntro],[ViewCount],[TopicCount],[PostCount],[UserCount],[IsElite],[AddTime],[UpdateTime],[Keywords],[Description]) values('"+GroupNameText+"','"+TopicLimitText+"','"+PostLimitText+"','"+GroupIconText+"','"+GroupTagsText+"','"+GroupIntroText+"',"+ViewCountText+","+TopicCountText+","+PostCountText+","+UserCountText+",0,'"+DateTime.Now+"','"+DateTime.Now+"','"+KeywordsText+"','"+DescriptionText+"')";
        LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlstring, null);
        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"新组添加\"操作成功！\\n');window.location.href='GroupShow.aspx';</script>");          
        }       
    }
}
