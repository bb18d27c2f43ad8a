/*
 * Shows the tag list and runs actions named in the query string: delete tags, set the elite flag,
 * or rebuild the extraction word list through creat_Tags. The list for the requested page is built
 * first. Delete and flag changes end with Response.Redirect, which ends the response, so of those
 * only the first present runs. IdList keeps only integer ids for the IN clause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Lorvobex.Blog;

namespace Lorvobex.Blog
{
    public partial class admin_Post_TagShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            int page = 1;
            if (Request["Page"] != null)
            {
                page = Convert.ToInt32(Request["Page"].ToString());
            }
            // Built on every request; on the redirect paths this output is discarded.
            this.fshow.InnerHtml = LorvobexBlog.TagList(page);

            if (Request["delID"] != null)
            {
                // No count update follows a tag delete, unlike the post list.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Tags] where [TagID] in (" + IdList(Request["delID"].ToString()) + ")");
                Response.Redirect("TagShow.aspx?page=" + page);
            }
            if (Request["IsElite"] != null)
            {
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Tags] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [TagID] in (" + IdList(Request["TagID"].ToString()) + ")");
                Response.Redirect("TagShow.aspx?page=" + page);
            }
            // Any value of act triggers the rebuild; the alert script is written after the list
            // built above.
            if (Request["act"] != null)
            {
                LorvobexHtml.creat_Tags();
                Response.Write("<script language='javascript'>alert('" + "\\n提示：\\n\\n恭喜您，\"提取词库更新\"操作成功！\\n" + "');window.location.href='TagShow.aspx?page=" + page + "';</script>");
            }
        }

        /// <summary>
        /// Keeps only comma-separated parts that parse as int, in canonical form, so "5, 6a ,8"
        /// gives "5,8"; with none it returns "0" so the IN clause stays valid.
        /// </summary>
        private static string IdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string id in ids.Split(','))
            {
                int n;
                if (int.TryParse(id.Trim(), out n))
                {
                    list.Add(n.ToString());
                }
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
        }
    }
}
