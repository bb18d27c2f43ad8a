/*
 * Fills checkID with the HTML check table from LorvobexInstall.SetupCheckStr, and hides errID when
 * LorvobexInstall.SetupCheck returns true.
 */
using System;

namespace Lorvobex.Blog.Install
{
    public partial class Install_step2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            checkID.InnerHtml = LorvobexInstall.SetupCheckStr();
            if (LorvobexInstall.SetupCheck())
            {
                this.errID.Visible = false;
            }
        }
    }
}
