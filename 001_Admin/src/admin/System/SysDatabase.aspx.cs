/*
 * Shows the database backup list and handles two query-string actions. backup asks DatabaseBackup
 * for a new backup and alerts success or failure from its boolean result. delID removes the backup
 * with that id through DatabaseDel.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Group
{
    public partial class admin_System_SysDatabase : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
		LorvobexSystem.security_ifrm();        
		LorvobexVersion.Copyright();
        show_content.InnerHtml = LorvobexSystem.DatabaseData();
        // The list is rendered before either action, so both branches reload the page to show the
        // change.
        if (Request["backup"] != null)
        {
            if (LorvobexSystem.DatabaseBackup())
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"创建数据库备份\"操作成功！\\n');window.location.href='SysDatabase.aspx';</script>");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，\"创建数据库备份\"操作失败！\\n已经存在有相同日期的备份(按天计算)，请先删除备份后在尝试备份！\\n');window.location.href='SysDatabase.aspx';</script>");
            }
        }     
        if (Request["delID"] != null)
        {
            LorvobexSystem.DatabaseDel(Convert.ToInt32(Request["delID"].ToString()));
            Response.Redirect("SysDatabase.aspx");
        }
        }
    }
}
