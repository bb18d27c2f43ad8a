using System;
using System.Web;
using System.Web.SessionState;
using Lorvobex.Group;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    public partial class admin_main : System.Web.UI.Page
    {
        #region "常规内容"
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs before any output and on postbacks as well as first loads.
            LorvobexSystem.security_main();
            LorvobexVersion.Copyright();
            if (!IsPostBack)
            {
                // The main content is written only on the first load.
                Response.Write(LorvobexVersion.SysMain());
            }

        }
        #endregion
    }
}
