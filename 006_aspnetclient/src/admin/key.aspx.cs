/*
 * Accepts a serial number typed into SN. It must contain a hyphen and be exactly 53 characters
 * long; otherwise a script alert returns the browser to key.aspx. A valid value is passed to
 * LorvobexSN.SNCreate, and the browser is sent to the login page.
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
    public class admin_key : System.Web.UI.Page
    {
        protected TextBox SN;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string xSn = SN.Text.ToString();

            // Either failed check writes the alert and ends the response, so SNCreate is reached
            // only when both pass.
            if (xSn.IndexOf("-") < 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }
            // The text is not trimmed, so surrounding spaces count toward the 53 characters.
            if (xSn.Length != 53)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }

            LorvobexSN.SNCreate(xSn);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站序列号更新成功！\\n');window.location.href='Default.aspx';</script>");
        }
    }

}
