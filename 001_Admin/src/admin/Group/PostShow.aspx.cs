/*
 * Lists posts one page at a time and applies actions passed in the query string. IsAudit sets the
 * audit flag on a comma-separated PostID list, and delID removes one post through PostDel. Either
 * action redirects back to the same page number.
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
    public partial class admin_Group_PostShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();     
		LorvobexVersion.Copyright();
		int Page=1;
		if (Request["Page"]!=null)
		{
			Page=Convert.ToInt32(Request["Page"].ToString());
		}
		show_content.InnerHtml = LorvobexGroup.PostList(Page);
		// Response.Redirect ends the response, so a request carrying both IsAudit and delID only
		// applies the audit change.
		if (Request["IsAudit"] !=null)
		{
			LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text,"update [Lorvobex_Posts] set [IsAudit]="+Convert.ToInt32(Request["IsAudit"].ToString())+" where [PostID] in ("+IdList(Request["PostID"].ToString())+")", null);
			Response.Redirect("PostShow.aspx?page="+Page+"");
		}
		if (Request["delID"] !=null)
		{
			LorvobexGroup.PostDel(Convert.ToInt32(Request["delID"].ToString()));
			Response.Redirect("PostShow.aspx?page="+Page+"");
		}
        }
        /// <summary>
        /// Keeps only the comma-separated parts that parse as integers, so "3, x,12" becomes
        /// "3,12"; with none left it returns "0", so the IN list is never empty.
        /// </summary>
        private static string IdList(string ids)
        {
		System.Collections.Generic.List<string> list=new System.Collections.Generic.List<string>();
		foreach (string part in ids.Split(','))
		{
			int id;
			if (int.TryParse(part.Trim(),out id))
			{
				list.Add(id.ToString());
			}
		}
		if (list.Count==0)
		{
			return "0";
		}
		return string.Join(",",list.ToArray());
        }
    }
}
