/*
 * Shows the column list and handles two query-string actions. delID deletes a column and
 * regenerates the site; ColumnID plus SortStatus reorders a column and reloads the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.CMS
{
	public class admin_Info_ColumnShow : System.Web.UI.Page
	{
		protected HtmlHead Head1;
		protected HtmlGenericControl show_content;
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			LorvobexSystem.security_ifrm();
			LorvobexVersion.Copyright();

			/*put show->list*/
			show_content.InnerHtml = LorvobexInfo.ColumnList();

			/*delete*/
			if(Request["delID"] != null)
			{
				// Response.End stops the page after regeneration, so the list rendered above is
				// not sent on this path.
				LorvobexInfo.ColumnDel(Convert.ToInt32(Request["delID"].ToString()));
				LorvobexHtml.gHtmlAll("ColumnShow.aspx");
				Response.End();
			}


			/*sort*/
			if(Request["SortStatus"] != null)
			{
				// The list was built before the sort, so the redirect reloads it in the new order.
				LorvobexInfo.ColumnSort(Convert.ToInt32(Request["ColumnID"].ToString()),Convert.ToInt32(Request["SortStatus"].ToString()));
				Response.Redirect("ColumnShow.aspx");
			}

		}
	}

}
