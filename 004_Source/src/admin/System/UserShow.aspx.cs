/*
 * Admin page that shows a paged user list and, based on query parameters, deletes one user or sets
 * the IsExpert or IsLocked flag on a comma-separated set of user IDs. Each action runs one SQL
 * statement and then redirects back to the same page number, so a refresh does not repeat the
 * action. The list HTML is built before any action runs. When an action runs, the redirect
 * discards that HTML and the next request shows the updated rows.
 */
using System;
using System.Collections.Generic;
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
    public class admin_System_UserShow : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlTableCell fshow;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();//安全性
            LorvobexVersion.Copyright();
            //用户列表
            int iPage = 1;
            if (Request["Page"] != null)
            {
                // A non-numeric Page value makes Convert.ToInt32 throw a FormatException, because
                // there is no fallback to page 1.
                iPage = Convert.ToInt32(Request["Page"].ToString());
            }
            fshow.InnerHtml = LorvobexSystem.UserList(iPage);
            //删除用户
            if (Request["delID"] != null)
            {
                // delID is converted to int before it is joined into the SQL text, so a
                // non-numeric value throws here and never reaches the statement.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Users] where [UserID]=" + Convert.ToInt32(Request["delID"].ToString()), null);
                Response.Redirect("UserShow.aspx?page=" + iPage);
            }
            //审核通过
            if (Request["IsExpert"] != null && Request["UserID"] != null)
            {
                // The flag value is converted to int and the IDs pass through IdList. For example,
                // IsExpert=1&UserID=3,5 sets IsExpert to 1 for users 3 and 5.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [IsExpert]=" + Convert.ToInt32(Request["IsExpert"].ToString()) + " where [UserID] in ("+IdList(Request["UserID"].ToString())+")", null);
                Response.Redirect("UserShow.aspx?page=" + iPage);
            }
            //锁定
            if (Request["IsLocked"] != null && Request["UserID"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [IsLocked]=" + Convert.ToInt32(Request["IsLocked"].ToString()) + " where [UserID] in (" + IdList(Request["UserID"].ToString()) + ")", null);
                Response.Redirect("UserShow.aspx?page=" + iPage);        
            }

        }

        /// <summary>
        /// Reduces a comma-separated string to the parts that parse as integers and joins them
        /// again with commas. For example, " 4, x,7" gives "4,7", and a string with no numeric part
        /// gives an empty string.
        /// </summary>
        private static string IdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string part in value.Split(','))
            {
                int id;
                // Trim lets spaces around commas through. Writing id.ToString() instead of the raw
                // text normalises each number, so "007" becomes "7".
                if (int.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }
    }
}
