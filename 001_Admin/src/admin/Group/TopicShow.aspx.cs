/*
 * Lists topics page by page and applies admin actions given as request values. delID deletes one
 * topic through LorvobexGroup.TopicDel. Each flag parameter (IsAudit, IsTop, IsElite, IsDigest,
 * IsFlag, IsLock) writes its integer value into the column of the same name for every ID in the
 * TopicID list. Every action redirects back to the current list page.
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
    public partial class admin_Group_TopicShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            
            // Request lookups are case-insensitive, so the lowercase page key in the redirects is
            // read back here.
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            // The list is built before any action runs, and the redirect afterwards reloads it
            // with the change.
            show_content.InnerHtml = LorvobexGroup.TopicList(Page);
            if (Request["delID"] != null)
            {
                LorvobexGroup.TopicDel(Convert.ToInt32(Request["delID"].ToString()));
                Response.Redirect("TopicShow.aspx?page=" + Page);
            }
            // Checks run in this order and Response.Redirect ends the request, so only the first
            // parameter present takes effect, e.g. IsTop=1&IsLock=1 sets only IsTop.
            if (Request["IsAudit"] != null)
            {
                // The flag value must parse as an integer. With IsAudit=1&TopicID=4,7 the
                // statement becomes update [Lorvobex_Topics] set [IsAudit]=1 where [TopicID] in
                // (4,7).
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [IsAudit]=" + Convert.ToInt32(Request["IsAudit"].ToString()) + " where [TopicID] in (" + IdList(Request["TopicID"].ToString()) + ")", null);
                Response.Redirect("TopicShow.aspx?page=" + Page);
            }
            if (Request["IsTop"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [IsTop]=" + Convert.ToInt32(Request["IsTop"].ToString()) + " where [TopicID] in (" + IdList(Request["TopicID"].ToString()) + ")", null);
                Response.Redirect("TopicShow.aspx?page=" + Page);
            }
            if (Request["IsElite"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [TopicID] in (" + IdList(Request["TopicID"].ToString()) + ")", null);
                Response.Redirect("TopicShow.aspx?page=" + Page);
            }
            if (Request["IsDigest"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [IsDigest]=" + Convert.ToInt32(Request["IsDigest"].ToString()) + " where [TopicID] in (" + IdList(Request["TopicID"].ToString()) + ")", null);
                Response.Redirect("TopicShow.aspx?page=" + Page);
            }
            if (Request["IsFlag"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [IsFlag]=" + Convert.ToInt32(Request["IsFlag"].ToString()) + " where [TopicID] in (" + IdList(Request["TopicID"].ToString()) + ")", null);
                Response.Redirect("TopicShow.aspx?page=" + Page);
            }
            if (Request["IsLock"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [IsLock]=" + Convert.ToInt32(Request["IsLock"].ToString()) + " where [TopicID] in (" + IdList(Request["TopicID"].ToString()) + ")", null);
                Response.Redirect("TopicShow.aspx?page=" + Page);
            }
        }
        /// <summary>
        /// Rebuilds the ID list from the trimmed entries that parse as integers, e.g. " 4,abc, 7"
        /// gives "4,7". An empty result becomes "0", so the IN clause still holds one item.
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
