using System;
using System.Web;
using System.Web.SessionState;
using Lorvobex.Group;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    public partial class admin_sysHome : System.Web.UI.Page
    {
        #region "常规函数"
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexVersion.Copyright();
            // This content is written on every request, whether or not it is a postback.
            Response.Write(LorvobexVersion.SysHome());
        }
        #endregion

    }
}
