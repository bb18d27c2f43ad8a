/*
 * Redirects every request for this root page to the installer's start page under Install.
 */
using System;

namespace Lorvobex.Blog.Install
{
	public partial class _Default : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            Response.Redirect("Install/Default.aspx");
		}
	}
}
