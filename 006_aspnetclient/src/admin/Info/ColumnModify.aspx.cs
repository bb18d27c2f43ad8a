/*
 * Edits one site column in a parent–child tree. On first load it fills the controls and writes the
 * parent and template pickers as raw HTML into table cells. It also keeps the loaded parent in
 * OldParentID. On save it enforces the tree rules, recomputes Depth and OrderID, checks the
 * directory against Stemplate and sibling uniqueness, and writes everything in one update.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Lorvobex.CMS
{
	public class admin_Info_ColumnModify : System.Web.UI.Page
	{
		protected HtmlHead Head1;
		protected DropDownList ColumnType;
		protected Label OldParentID;
		protected HtmlTableCell sParentID;
		protected TextBox ColumnName;
		protected RequiredFieldValidator RequiredFieldValidator1;
		protected Label Label1;
		protected TextBox ColumnDir;
		protected RequiredFieldValidator RequiredFieldValidator2;
		protected Label Label2;
		protected HtmlTableCell sColumnTemplate;
		protected HtmlTableCell sInfoTemplate;
		protected TextBox Keywords;
		protected TextBox Description;
		protected Button Button1;
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			LorvobexSystem.security_ifrm();
			LorvobexVersion.Copyright();

			if(!IsPostBack)
			{
				int xColumnID = LorvobexFunction.RequestIsNumber("ColumnID");

				SqlDataReader rsColumn = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Column] where [ColumnID]=" + xColumnID);
				if(rsColumn.Read())
				{
					ColumnType.SelectedValue = rsColumn["ColumnType"].ToString();
					// The pickers are HTML strings rather than server controls, so their posted
					// values come back through Request["ParentID"], Request["ColumnTemplate"] and
					// Request["InfoTemplate"].
					sParentID.InnerHtml = LorvobexInfo.ColumnDrop(Convert.ToInt32(rsColumn["ParentID"].ToString()));
					ColumnName.Text = LorvobexFunction.OutputText(rsColumn["ColumnName"].ToString());
					ColumnDir.Text = rsColumn["ColumnDir"].ToString();
					sColumnTemplate.InnerHtml = LorvobexInfo.TemplateDrop("ColumnTemplate",rsColumn["ColumnTemplate"].ToString());
					sInfoTemplate.InnerHtml = LorvobexInfo.TemplateDrop("InfoTemplate",rsColumn["InfoTemplate"].ToString());
					Keywords.Text = LorvobexFunction.OutputText(rsColumn["Keywords"].ToString());
					Description.Text = LorvobexFunction.OutputText(rsColumn["Description"].ToString());
					// Keeps the parent as loaded, so the postback can tell whether the user picked
					// a new one.
					OldParentID.Text = rsColumn["ParentID"].ToString();
				}

			    rsColumn.Close();
				rsColumn.Dispose();
			}
		}




		/* button */
		protected void Button1_Click(object sender, EventArgs e)
		{
			int xColumnID = LorvobexFunction.RequestIsNumber("ColumnID");
			int xParentID = Convert.ToInt32(Request["ParentID"].ToString());
			int xOldParentID = Convert.ToInt32(OldParentID.Text.ToString());
			// Counts the direct children of this column.
			int xIsParent = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where [ParentID]=" + xColumnID);
			// A column with children may keep its parent but not move. For example, old parent 3,
			// new parent 5 and 2 children are rejected, while parent 3 kept with 2 children
			// passes. The update below rewrites only this row, so moved children would keep stale
			// Depth values.
			if((xParentID != xOldParentID) & (xIsParent>0))
			{
				Label1.Text = "想要改变上级栏目，先删除或修改自己的下级栏目";
				return;
			}
			// Only direct self-parenting is caught here.
			if(xParentID == xColumnID)
			{
				Label1.Text = "你的上级栏目不能为自己";
				return;
			}

			// Depth stays 0 for a root column (ParentID 0); otherwise it is the parent's Depth
			// plus 1. For example, a parent at depth 1 gives 2.
			int xDepth = 0;
			int xOrderID = LorvobexInfo.GetOrderID(xColumnID,xParentID);
			int xColumnType = Convert.ToInt32(ColumnType.SelectedValue.ToString());
			string xColumnName = LorvobexFunction.InputText(ColumnName.Text.ToString());
			string xColumnDir = LorvobexFunction.FileNameFilter(ColumnDir.Text.ToString());
			// Template names come straight from the posted pickers; only single quotes are
			// doubled.
			string xColumnTemplate = Request["ColumnTemplate"].ToString().Replace("'", "''");
			string xInfoTemplate = Request["InfoTemplate"].ToString().Replace("'", "''");
			string xKeywords = LorvobexFunction.InputText(Keywords.Text.ToString());
			string xDescription = LorvobexFunction.InputText(Description.Text.ToString());

			// Full-width commas and enumeration commas become ASCII commas before the
			// 100-character cut.
			xKeywords = xKeywords.Replace("，", ",").Replace("、", ",");
			xColumnName = LorvobexFunction.stringCutDb(xColumnName,80);
			xColumnDir = LorvobexFunction.stringCutDb(xColumnDir,80);
			// HTML is removed before cutting, so the limits apply to the visible text.
			xKeywords = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(xKeywords),100);
			xDescription = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(xDescription),200);

			/* Depth */
			if(xParentID != 0)
				xDepth = (int) LorvobexSqlHelper.ExecuteScalar("select [Depth] from [Lorvobex_Column] where [ColumnID]=" + xParentID) + 1;

			// Stemplate is searched as one string, so a directory matching any part of it is
			// refused.
			if(LorvobexInfo.Stemplate.IndexOf(xColumnDir) >-1)
			{
				Label2.Text = "栏目目录重复或无法使用";
				return;				
			}

			// Uniqueness is checked only among siblings under the new parent, excluding this
			// column itself.
			if((int) LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where [ParentID]=" + xParentID + " and [ColumnName]='" + xColumnName + "' and [ColumnID]<>" + xColumnID) > 0)
			{
				Label1.Text = "栏目名称重复";
				return;
			}

			if((int) LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where [ParentID]=" + xParentID + " and [ColumnDir]='" + xColumnDir + "' and [ColumnID]<>" + xColumnID) > 0)
			{
				Label2.Text = "栏目目录重复";
				return;
			}
            
			string xUp = "update [Lorvobex_Column] set [ParentID]=" + xParentID + ",[Depth]=" + xDepth + ",[OrderID]=" + xOrderID + ",[ColumnType]=" + xColumnType  + ",[ColumnName]='" + xColumnName + "',[ColumnDir]='" + xColumnDir + "',[ColumnTemplate]='" + xColumnTemplate + "',[InfoTemplate]='" + xInfoTemplate + "',[Keywords]='" + xKeywords + "',[Description]='" + xDescription + "' where [ColumnID]=" + xColumnID;
			LorvobexSqlHelper.ExecuteNonQuery(xUp);
			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改网站栏目\"操作成功！\\n');window.location.href='ColumnShow.aspx';</script>");

		}

	}

}
