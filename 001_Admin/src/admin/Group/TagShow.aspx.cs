/*
 * Shows the paged tag list and handles two query-string actions on it. delID deletes every tag in
 * a comma-separated id list, and IsElite sets that flag on the tags in the TagID list. Each action
 * ends by redirecting to the same page.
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
    public partial class admin_Group_TagShow : System.Web.UI.Page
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
	show_content.InnerHtml = LorvobexGroup.TagList(Page);
	// Checked first and ended by Response.Redirect, so when delID is present an IsElite value in
	// the same request is ignored.
	if (Request["delID"] !=null)
	{
		LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text,"delete from [Lorvobex_Tags] where [TagID] in ("+IdList(Request["delID"].ToString())+")", null);
		Response.Redirect("TagShow.aspx?page="+Page+"");
	}
	if (Request["IsElite"] !=null)
	{
		LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text,"update [Lorvobex_Tags] set [IsElite]="+Convert.ToInt32(Request["IsElite"].ToString())+" where [TagID] in ("+IdList(Request["TagID"].ToString())+")", null);
		Response.Redirect("TagShow.aspx?page="+Page+"");
	}
        }
        /// <summary>
        /// Drops every part that does not parse as an integer and turns an empty result into "0",
        /// so only integers reach the IN clause.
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
