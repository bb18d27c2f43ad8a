/*
 * Lists one column's information items, page by page, with the column name and an add link as the
 * title. It also handles two query-string batch actions on comma-separated InfoIDs: setting
 * IsElite and deleting. After deleting it regenerates the affected column, and each action
 * redirects back to the same column and page.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace Lorvobex.CMS
{
	public class admin_Info_InfoShow : System.Web.UI.Page
	{
		protected HtmlHead Head1;
		protected HtmlGenericControl pTitle;
		protected HtmlGenericControl show_content;
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			LorvobexSystem.security_ifrm();
			LorvobexVersion.Copyright();


			int xColumnID = LorvobexFunction.RequestIsNumber("ColumnID");

			if(!IsPostBack)
			{
				string xColumnName = (string) LorvobexSqlHelper.ExecuteScalar("select [ColumnName] from [Lorvobex_Column] where [ColumnID]=" + xColumnID);
				pTitle.InnerHtml = xColumnName + "<a href=\"javascript:igoto();\" onclick=\"javascript:iurl('InfoAdd.aspx?ColumnID=" + xColumnID + "');return false;\"><strong>+</strong>添加信息</a>";
			}


			// Defaults to page 1; a non-numeric Page value makes Convert.ToInt32 throw.
			int xPage=1;
			if(Request["Page"] != null)
			{
				xPage = Convert.ToInt32(Request["Page"].ToString());
			}
			// The list is built before any action, so the redirects below reload it with the
			// changes.
			show_content.InnerHtml = LorvobexInfo.InfoList(xColumnID,xPage);

			if(Request["IsElite"] != null)
			{
				LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Info] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [InfoID] in (" + IDList(Request["InfoID"].ToString()) + ")");
				Response.Redirect("InfoShow.aspx?ColumnID=" + xColumnID + "&page=" + xPage);
			}

			if(Request["delID"] != null)
			{
				// The ColumnID must be found before the delete, while the rows still exist.
				string xDelIDs = IDList(Request["delID"].ToString());
				//首先找出一个信息ID，更新整个栏目
				int xidColumn = Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar("select top 1 [ColumnID] from [Lorvobex_Info] where [InfoID] in (" + xDelIDs + ")"));
				//删除信息
				LorvobexSqlHelper.ExecuteNonQuery("delete from  [Lorvobex_Info] where [InfoID] in (" + xDelIDs + ")");
				//更新栏目生成的内容
				LorvobexHtml.HtmlColumn(xidColumn);

				// Request lookups ignore case, so "page" here is read back as Page.
				Response.Redirect("InfoShow.aspx?ColumnID=" + xColumnID + "&page=" + xPage);
			}
			
		}

		/// <summary>
		/// Turns a comma list into integers joined by commas. Each item is trimmed and kept only if
		/// it parses, so "3, x,7" becomes "3,7". With nothing valid it returns "0" so the IN list
		/// is never empty.
		/// </summary>
		private static string IDList(string xValue)
		{
			ArrayList xIDs = new ArrayList();
			foreach(string xItem in xValue.Split(','))
			{
				int xID;
				if(int.TryParse(xItem.Trim(), out xID))
					xIDs.Add(xID.ToString());
			}
			if(xIDs.Count == 0)
				return "0";
			return string.Join(",", (string[])xIDs.ToArray(typeof(string)));
		}
	}
}
