/*
 * Edits one external link chosen by the LinkID in the request. The first GET loads the row into
 * the text boxes. A postback re-reads LinkID, applies the same filtering and length limits as the
 * add page, rejects a name held by another link, updates the row and rebuilds the generated link
 * output.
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
    public class admin_Info_ALinkModify : System.Web.UI.Page
    {
        protected TextBox LinkName;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label1;
        protected TextBox LinkDes;
        protected TextBox LinkUrl;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            // Loading only on the first GET keeps the user's edits when the form posts back.
            if (!IsPostBack)
            {
                // If no row has this ID, the boxes are simply left empty.
                int xLinkID = LorvobexFunction.RequestIsNumber("LinkID");

                SqlDataReader rsLinks = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_ALinks] where [LinkID]=" + xLinkID);
                if (rsLinks.Read())
                {
                    // Stored text is shown through OutputText, while saves go through InputText.
                    LinkName.Text = LorvobexFunction.OutputText(rsLinks["LinkName"].ToString());
                    LinkDes.Text = LorvobexFunction.OutputText(rsLinks["LinkDes"].ToString());
                    LinkUrl.Text = LorvobexFunction.OutputText(rsLinks["LinkUrl"].ToString());
                }

                rsLinks.Close();
                rsLinks.Dispose();
            }
        }




        /* button */
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The ID is read from the request again because the page keeps no record of it between
            // requests.
            int xLinkID = LorvobexFunction.RequestIsNumber("LinkID");

            string xLinkName = LorvobexFunction.InputText(LinkName.Text.ToString());
            string xLinkDes = LorvobexFunction.InputText(LinkDes.Text.ToString());
            string xLinkUrl = LorvobexFunction.InputText(LinkUrl.Text.ToString());

            xLinkName = LorvobexFunction.stringCutDb(xLinkName, 80);
            xLinkDes = LorvobexFunction.stringCutDb(xLinkDes, 200);
            xLinkUrl = LorvobexFunction.stringCutDb(xLinkUrl, 120);

            // Excluding the row's own LinkID lets the link keep its current name without counting
            // as a duplicate.
            if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_ALinks] where [LinkID]<>" + xLinkID + " and [LinkName]='" + xLinkName + "'") > 0)
            {
                Label1.Text = "名称已经存在！";
                return;
            }

            // The update targets only LinkID; if no row matches, nothing changes, but the success
            // alert is still written.
            string xUpdate = "update [Lorvobex_ALinks] set [LinkName]='" + xLinkName + "',[LinkDes]='" + xLinkDes + "',[LinkUrl]='" + xLinkUrl + "' where [LinkID]=" + xLinkID;
            LorvobexSqlHelper.ExecuteNonQuery(xUpdate);

            LorvobexHtml.creat_alinks();
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"外链修改\"操作成功！\\n');window.location.href='ALinkShow.aspx';</script>");
        }
    }
}
