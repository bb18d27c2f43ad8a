/*
 * Defines the ASP.NET application class, whose handlers ASP.NET calls by name at application start
 * and end, on unhandled errors, and at session start and end; every handler body is empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using Lorvobex.Blog;

namespace ASP
{
    public class global_asax : System.Web.HttpApplication
    {
        private void Application_Start(object sender, EventArgs e)
        {

        }
        private void Application_End(object sender, EventArgs e)
        {

        }

        private void Application_Error(object sender, EventArgs e)
        {

        }

        private void Session_Start(object sender, EventArgs e)
        {

        }

        private void Session_End(object sender, EventArgs e)
        {

        }
    }
}
