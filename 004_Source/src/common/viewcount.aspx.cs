/*
 * Returns a script that writes a post's view count. When tj is present it also increments the
 * stored count. The id is read as a number through RequestIsNumber.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Lorvobex.Blog
{
    public class common_viewcount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int iID = LorvobexFunction.RequestIsNumber("id");
            int iViewCount = Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [ViewCount] from [Lorvobex_Posts] where [PostID]="+iID,null));
            if (Request["tj"] != null)
            {
                // The value shown is the value read plus one, which matches the update below, so
                // the page shows a count that includes this view.
                iViewCount = iViewCount+1;
                Response.Write("document.write(\"" + iViewCount + "\");");
                // The increment is done in SQL as ViewCount+1 rather than by writing iViewCount
                // back, so two views that overlap each add one.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Posts] set [ViewCount]=[ViewCount]+1 where [PostID]=" + iID, null);
            }
            else
            {
                Response.Write("document.write(\"" + iViewCount + "\");");
            }
        }
    }
}
