/*
 * Edits one post's content. On the first GET, Page_Load fills the form from the Lorvobex_Posts row
 * named by the PostID query value. Button1_Click writes the new content, and a title derived from
 * it, back to that row and returns to PostShow.aspx on the same list page.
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
    public partial class admin_Group_PostModify : System.Web.UI.Page
    {  
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();     
		LorvobexVersion.Copyright();
        if (!IsPostBack)
        {   
		int PostID=LorvobexFunction.RequestIsNumber("PostID");
		SqlDataReader sDR = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text,"select * from [Lorvobex_Posts] where [PostID]="+PostID+"", null);
		// When no row matches, Label1 and Content keep their markup defaults.
		if (sDR.Read())
		{
			Label1.Text = LorvobexFunction.OutputText(sDR["NickName"].ToString());
			Content.Text=LorvobexFunction.OutputText(sDR["Content"].ToString());
		}
		sDR.Close();
		sDR.Dispose();
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
		// This local hides the inherited Page property within the method; it only carries the list
		// page back into the redirect.
		int Page=1;
		if (Request["Page"]!=null)
		{
			Page=Convert.ToInt32(Request["Page"].ToString());
		}
		int PostID=LorvobexFunction.RequestIsNumber("PostID");
		string ContentText=LorvobexFunction.InputText(Content.Text.ToString());
		// The title is rebuilt on every edit from the content with HTMLRemove applied, limited by
		// stringCutDb to 79.
		string TitleText=LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(ContentText),79);
		string sqlstring="update  [Lorvobex_Posts] set [Title]='"+TitleText+"',[Content]='"+ContentText+"' where [PostID]="+PostID+"";
		LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlstring, null);            
		Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，评论修改成功！\\n');window.location.href='PostShow.aspx?page="+Page+"';</script>");		    
    }
    }
}
