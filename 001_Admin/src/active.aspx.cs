/*
 * Shows an account activation result on page load. It asks LorvobexGroup.SvcGet for a result ID.
 * When the ID is above zero, it shows a success alert and sends the browser to the login page,
 * whose suffix comes from LorvobexHtml.gRwSuffix.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Lorvobex.Group;

namespace Lorvobex.Group
{
    public partial class active : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexVersion.Copyright();

            int ResultID = LorvobexGroup.SvcGet();
            if (ResultID > 0)
            {
                Response.Write("<script language='javascript'>alert('" + @"\n" + @"提示：" + @"\n" + @"\n" + @"恭喜您，帐号激活成功！" + @"\n" + "');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                Response.End();
            }


        }
    }
}
