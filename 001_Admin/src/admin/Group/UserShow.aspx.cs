/*
 * Lists users page by page and applies admin actions given as request values. delID removes one
 * user through LorvobexGroup.UserDel. UserType, IsLocked and IsExpert each write their integer
 * value into the same-named column of Lorvobex_Users for every ID in the UserID list. After any
 * action the browser is redirected to the current list page.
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

namespace Lorvobex.Group
{
    public partial class admin_Group_UserShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            // Rendered before the action checks, so the redirect reloads the list with the change.
            show_content.InnerHtml = LorvobexGroup.UserList(Page);
            if (Request["delID"] != null)
            {
                LorvobexGroup.UserDel(Convert.ToInt32(Request["delID"].ToString()));
                Response.Redirect("UserShow.aspx?page=" + Page);
            }
            // Only the first parameter present runs, in the order delID, UserType, IsLocked,
            // IsExpert, because each branch ends with Response.Redirect.
            if (Request["UserType"] != null)
            {
                // Example: UserType=2&UserID=5,9 sets [UserType]=2 for users 5 and 9.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [UserType]=" + Convert.ToInt32(Request["UserType"].ToString()) + " where [UserID] in (" + IdList(Request["UserID"].ToString()) + ")", null);
                Response.Redirect("UserShow.aspx?page=" + Page);
            }
            if (Request["IsLocked"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [IsLocked]=" + Convert.ToInt32(Request["IsLocked"].ToString()) + " where [UserID] in (" + IdList(Request["UserID"].ToString()) + ")", null);
                Response.Redirect("UserShow.aspx?page=" + Page);
            }
            if (Request["IsExpert"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [IsExpert]=" + Convert.ToInt32(Request["IsExpert"].ToString()) + " where [UserID] in (" + IdList(Request["UserID"].ToString()) + ")", null);
                Response.Redirect("UserShow.aspx?page=" + Page);
            }
            
        }
        /// <summary>
        /// Filters the comma list down to integers, e.g. "5,,9" gives "5,9". It returns "0" when
        /// nothing parses, so the IN clause is never empty.
        /// </summary>
        private static string IdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string id in ids.Split(','))
            {
                int value;
                if (int.TryParse(id.Trim(), out value))
                {
                    list.Add(value.ToString());
                }
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
        }
    }
}
