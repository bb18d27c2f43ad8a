/*
 * Returns a script that writes a post's comment count into the page that includes it. The id is
 * read as a number through RequestIsNumber, the count comes from one scalar query, and the reply
 * is a single document.write call.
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
    public class common_commentcount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int iID = LorvobexFunction.RequestIsNumber("id");
            int iCommentCount = Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [CommentCount] from [Lorvobex_Posts] where [PostID]=" + iID, null));
            Response.Write("document.write(\"" + iCommentCount + "\");");
        }
    }
}
