/*
 * Checks a serial number typed into SN. Unless it contains a hyphen and is exactly 53 characters
 * long, an alert is shown and key.aspx reloads. Otherwise the number is handed to
 * LorvobexSN.SNCreate and the browser goes to Default.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Lorvobex.Group;

namespace Lorvobex.Group
{
    public partial class admin_key : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string uSN = SN.Text.ToString();

            if (uSN.IndexOf("-") < 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }
            // The 53-character length counts the hyphens as well.
            if (uSN.Length != 53)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }
            LorvobexSN.SNCreate(uSN);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站序列号更新成功！\\n');window.location.href='Default.aspx';</script>");
        }
    }
}
