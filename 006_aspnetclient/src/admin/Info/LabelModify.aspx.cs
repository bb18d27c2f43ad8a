/*
 * Edits one template label chosen by the LabelID in the request. The first GET loads title, name
 * and content. The save filters all three, lowercases the name and cuts title and name to 80
 * characters, rejects a name used by another label, then updates the row.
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
	public class admin_Info_LabelModify : System.Web.UI.Page
	{
		protected HtmlHead Head1;
		protected TextBox LabelTitle;
		protected RequiredFieldValidator RequiredFieldValidator2;
		protected TextBox LabelName;
		protected RequiredFieldValidator RequiredFieldValidator1;
		protected Label Label1;
		protected TextBox LabelContent;
		protected Button Button1;
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			LorvobexSystem.security_ifrm();
			LorvobexVersion.Copyright();

			if(!IsPostBack)
			{
				// If no row matches the ID, the boxes stay empty.
				int xLabelID = LorvobexFunction.RequestIsNumber("LabelID");

				/*get*/
				SqlDataReader rsLabel = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Label] where [LabelID]=" + xLabelID);
				if(rsLabel.Read())
				{
					LabelTitle.Text = LorvobexFunction.OutputText(rsLabel["LabelTitle"].ToString());
					LabelName.Text = LorvobexFunction.OutputText(rsLabel["LabelName"].ToString());
					LabelContent.Text = LorvobexFunction.OutputText(rsLabel["LabelContent"].ToString());
				}
				rsLabel.Close();
				rsLabel.Dispose();
			}
		}



		/* button */
		protected void Button1_Click(object sender, EventArgs e)
		{
			int xLabelID = LorvobexFunction.RequestIsNumber("LabelID");

			string xLabelTitle = LorvobexFunction.InputText(LabelTitle.Text.ToString());
			string xLabelName = LorvobexFunction.InputText(LabelName.Text.ToString());
			string xLabelContent = LorvobexFunction.InputText(LabelContent.Text.ToString());

			// Lowercasing comes before the cut and the duplicate check, so names differing only in
			// case collide. LabelContent has no length cut here.
			xLabelName = xLabelName.ToLower();
			xLabelTitle = LorvobexFunction.stringCutDb(xLabelTitle,80);
			xLabelName = LorvobexFunction.stringCutDb(xLabelName,80);

			// Excluding the label's own ID lets it keep its current name.
			if((int) LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Label] where [LabelID]<>" + xLabelID + " and [LabelName]='" + xLabelName + "'") > 0)
			{
				Label1.Text = "标签重复，请重新输入标签名称";
				return;
			}

			string xUpdate = "update [Lorvobex_Label] set [LabelTitle]='" + xLabelTitle + "',[LabelName]='" + xLabelName + "',[LabelContent]='" + xLabelContent + "' where [LabelID]=" + xLabelID;
			LorvobexSqlHelper.ExecuteNonQuery(xUpdate);

			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改标签\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");


		}

	}

}
