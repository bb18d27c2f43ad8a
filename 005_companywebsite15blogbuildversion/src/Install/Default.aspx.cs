/*
 * Installer start page whose load handler does no server-side work.
 */
using System;
namespace Lorvobex.Blog.Install
{
    public partial class Install_Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
