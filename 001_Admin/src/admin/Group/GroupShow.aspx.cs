/*
 * Lists groups one page at a time and handles two admin actions given as request values. delID
 * deletes one group, and IsElite sets that column for a comma-separated GroupID list. Each action
 * ends with a redirect back to the current page.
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
    public partial class admin_Group_GroupShow : System.Web.UI.Page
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
            show_content.InnerHtml = LorvobexGroup.GroupList(Page);
            if (Request["delID"] != null)
            {
                LorvobexGroup.GroupDel(Convert.ToInt32(Request["delID"].ToString()));
                Response.Redirect("GroupShow.aspx?page=" + Page);
            }
            // Response.Redirect ends the request, so only the first action present runs, and delID
            // is checked before IsElite.
            if (Request["IsElite"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Groups] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [GroupID] in (" + IdList(Request["GroupID"].ToString()) + ")", null);
                Response.Redirect("GroupShow.aspx?page=" + Page);
            }
        }
        /// <summary>
        /// Keeps only the trimmed entries that parse as integers, e.g. "3, x,12" gives "3,12". With
        /// none left it returns "0", so the IN list is never empty.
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
