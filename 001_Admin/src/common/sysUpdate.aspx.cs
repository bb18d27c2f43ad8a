/*
 * Stamps the current time into the caller's Lorvobex_UOnlines row, matched by the user name and
 * session ID stored in the tUser cookie. A request without an id parameter gets "security error".
 * Without a tUser cookie, nothing is updated and the response is empty.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    /// <summary>
    /// 用户状态信息在线连接更新
    /// </summary>
    public partial class common_sysUpdate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (HttpContext.Current.Request["id"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }

            //更新用户在线状态
            if (Request.Cookies["tUser"] != null)
            {
                SqlParameter[] parms = new SqlParameter[] {
                    new SqlParameter("@UpdateTime", System.DateTime.Now),
                    new SqlParameter("@UserName", LorvobexFunction.InputText(Request.Cookies["tUser"]["tUserName"].ToString())),
                    new SqlParameter("@OSessionID", Request.Cookies["tUser"]["tSessionID"].ToString())
                };
                // This refreshes the UpdateTime that sysOnlines.aspx compares against its 3000
                // limit. If no row matches, nothing changes and no error is reported.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_UOnlines] set [UpdateTime]=@UpdateTime  where  [UserName]=@UserName and  [OSessionID]=@OSessionID", parms);
            }

           
        
        }
    }
}
