/*
 * Replies "succeed" only when the caller still has a recent online record. It requires an id
 * parameter, tUser and SecurityID cookies, and a tSessionID in tUser equal to the current session
 * ID. It also requires a Lorvobex_UOnlines row for that user name and session whose UpdateTime is
 * within 3000 of now, as measured by LorvobexFunction.TimeDiffer. Any failed check writes
 * "security error" and ends the response.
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
    /// 状态更新在线
    /// </summary>
    public partial class common_sysOnlines : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //避免匹配进程
            if (HttpContext.Current.Request["id"] == null)
            {
                // Response.End stops the request, so each later check can count on the earlier
                // ones having passed.
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }


            if (HttpContext.Current.Request.Cookies["tUser"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }

            // Only the presence of SecurityID is tested here; its value is never read.
            if (HttpContext.Current.Request.Cookies["SecurityID"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }



            if (string.Compare(Session.SessionID.ToString(), Request.Cookies["tUser"]["tSessionID"].ToString()) != 0)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }


            //判断是否超时操作


            SqlParameter[] parms = new SqlParameter[] {
                new SqlParameter("@UserName", LorvobexFunction.InputText(Request.Cookies["tUser"]["tUserName"].ToString())),
                new SqlParameter("@OSessionID", Request.Cookies["tUser"]["tSessionID"].ToString())
            };
            SqlDataReader rdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [Lorvobex_UOnlines] where [UserName]=@UserName and [OSessionID]=@OSessionID", parms);
            if (!rdr.Read())
            {
                // The reader is closed first because Response.End means the Close below is never
                // reached.
                rdr.Close();
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            else
            {
                // Math.Abs lets the test work whichever way TimeDiffer subtracts; the unit of the
                // 3000 limit is whatever TimeDiffer returns.
                int timediff = Math.Abs(LorvobexFunction.TimeDiffer(System.DateTime.Now, (DateTime)rdr["UpdateTime"]));

                if (timediff > 3000)
                {
                    rdr.Close();
                    HttpContext.Current.Response.Write("security error");
                    HttpContext.Current.Response.End();


                }
            }
            rdr.Close();
            rdr.Dispose();

            //匹配成功
            HttpContext.Current.Response.Write("succeed");
            HttpContext.Current.Response.End();

        }
    }
}
