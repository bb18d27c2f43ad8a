using System;
using System.Web;
using System.Web.Security;
using System.Web.Caching;
using System.Data.SqlClient;

namespace ASP {
    public partial class global_asax : HttpApplication {
        void Application_Start(object sender, EventArgs e) {
            // 在应用程序启动时运行的代码

        }

        void Application_End(object sender, EventArgs e) {
            // 在应用程序关闭时运行的代码
        }

        /// <summary>
        /// These handlers have empty bodies, so startup, errors and session events keep ASP.NET's
        /// default behaviour.
        /// </summary>
        void Application_Error(object sender, EventArgs e) {
            // 在出现未处理的错误时运行的代码
        }

        void Session_Start(object sender, EventArgs e) {
            // 在新会话启动时运行的代码
        }

        void Session_End(object sender, EventArgs e) {
            // 在会话结束时运行的代码。 
            // 注意: 只有在 Web.config 文件中的 sessionstate 模式设置为
            // InProc 时，才会引发 Session_End 事件。如果会话模式设置为 StateServer 
            // 或 SQLServer，则不会引发该事件。
        }
    }
}
