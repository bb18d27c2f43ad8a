/*
 * Renders the page of member uid at page pn through out_user, then adds one to that member's
 * ViewCount on every load.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Lorvobex.Group
{
    public partial class user : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //会员ID
            int iUserID = 0;
            if (Request["uid"] != null)
            {
                iUserID = Convert.ToInt32(Request["uid"].ToString());
            }
            //页码参数
            int iPageNo = 1;
            if (Request["pn"] != null)
            {
                // pn defaults to 1 and uid defaults to 0. A non-numeric value makes
                // Convert.ToInt32 throw before anything is written.
                iPageNo = Convert.ToInt32(Request["pn"].ToString());
            }
            Response.Write(LorvobexHtml.out_user(iUserID, iPageNo));
            //访问+1
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [ViewCount]=[ViewCount]+1 where [UserID]=" + iUserID);
        }
    }
}
