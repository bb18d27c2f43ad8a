/*
 * Accepts a site serial number from the form. It rejects any value without a hyphen or whose
 * length is not 53, writing an alert script and ending the response. A value that passes both
 * checks goes to LorvobexSN.SNCreate, followed by a success alert that goes to the site root.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Lorvobex.Blog;

namespace Lorvobex.Blog
{
    public partial class admin_key : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

         protected void Button1_Click(object sender, EventArgs e)
        {
            string s = SN.Text.ToString();
            // The hyphen check comes first, and both failures write the same message; Response.End
            // stops the request, so SNCreate is never reached with a rejected value.
            if (s.IndexOf("-") < 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }
            else if (s.Length != 53)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }

            // Only the hyphen and the length are checked here before the value is handed on.
            LorvobexSN.SNCreate(s);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站序列号更新成功！\\n');window.location.href='/';</script>");
        }
    }
}
