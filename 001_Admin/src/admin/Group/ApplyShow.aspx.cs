/*
 * Admin page showing one page of group applications; a delID query value deletes that application
 * row, then redirects to the same page.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    ///<summary>
    ///  代码后台 ApplyShow 类 。
    ///</summary>
    public partial class admin_Group_ApplyShow : System.Web.UI.Page
    {
        /// <summary>Page_Load 方法</summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            int Page;
            Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }

            // Rendered before any deletion; the redirect reloads the list without the removed row.
            show_content.InnerHtml = LorvobexGroup.ApplyList(Page);
            if (Request["delID"] != null)
            {
                // delID is parsed as an integer first; non-numeric input throws.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Applys] where [AppID]=" + Convert.ToString(Convert.ToInt32(Request["delID"].ToString())));
                Response.Redirect("ApplyShow.aspx?page=" + Page);
            }
        }
    }
}
