/*
 * Installs the database and creates the founding administrator, streaming progress to the browser
 * as it goes. Button1_Click writes the progress page first, then alternates setProgress with
 * LorvobexInstall.ExecuteSql for setup1.sql through setup4.sql. It inserts the admin row between
 * the first and second scripts and ends by emitting script that sends the browser to succeed.aspx.
 * Every database step uses Session["ConnectionString"] stored by step3.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Lorvobex.Group.Install
{
    public partial class Install_step4 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Button1_Click 下一步鼠标事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Button1_Click(object sender, EventArgs e)
        {
            // This must come before any setProgress call, because those only write script calling
            // SetPorgressBar, which has to be defined on the page already.
            LorvobexInstall.beginProgress();

            //###玩转点点通社区系统###//
            //1.创建数据库结构
            LorvobexInstall.setProgress("10", "正在创建数据库结构");
            // Runs before the insert below, which writes into Lorvobex_Users.
            LorvobexInstall.ExecuteSql("setup1.sql");

            //2.初始化管理员帐号//
            LorvobexInstall.setProgress("30", "正在创建管理初始帐号");
            // The value 9 goes into UserType, passed as a string parameter.
            int superid = 9;
            string username = LorvobexInstall.InputText(UserName.Text.ToString());
            // Stored as LorvobexInstall.MD5 output, a 48-character uppercase string, not as typed.
            string userpass = LorvobexInstall.MD5(UserPass1.Text.ToString());
            string nickname = LorvobexInstall.InputText(NickName.Text.ToString());
            String SqlStr = "insert into [Lorvobex_Users]([IsLocked],[UserType],[UserName],[UserPass],[NickName],[UserFace],[UserSign],[AddTime],[LoginIP],[LoginTime],[ViewCount],[TopicCount],[PostCount],[GroupCount],[IsExpert]) values(0,@UserType,@UserName,@UserPass,@NickName,'','网站创始人',@AddTime,@LoginIP,@LoginTime,0,0,0,0,0)";
            // Session["ConnectionString"] must have been set by step3; without it ToString on null
            // throws here.
            using (SqlConnection con = new SqlConnection(Session["ConnectionString"].ToString()))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(SqlStr, con);
                cmd.Parameters.AddWithValue("@UserType", superid.ToString());
                cmd.Parameters.AddWithValue("@UserName", username ?? "");
                cmd.Parameters.AddWithValue("@UserPass", userpass ?? "");
                cmd.Parameters.AddWithValue("@NickName", nickname ?? "");
                // Times are passed as strings in the server's culture format, leaving SQL Server
                // to convert them.
                cmd.Parameters.AddWithValue("@AddTime", DateTime.Now.ToString());
                cmd.Parameters.AddWithValue("@LoginIP", LorvobexInstall.GetClientIP() ?? "");
                cmd.Parameters.AddWithValue("@LoginTime", DateTime.Now.ToString());
                cmd.ExecuteNonQuery();
                con.Close(); con.Dispose();
            }

            //3.初始化分类数据库//
            LorvobexInstall.setProgress("39", "正在创建测试小组");
            LorvobexInstall.ExecuteSql("setup2.sql");

            //4.初始化数据库//
            LorvobexInstall.setProgress("55", "正在初始化测试数据");
            LorvobexInstall.ExecuteSql("setup3.sql");

            //5.初始化数据库//
            LorvobexInstall.setProgress("82", "正在初始化测试数据");
            LorvobexInstall.ExecuteSql("setup4.sql");

            //###完成###//
            LorvobexInstall.setProgress("91", "正在完成安装");

            LorvobexInstall.setProgress("98", "正在完成安装");
            // Only writes a SetCompleted call naming succeed.aspx; the navigation happens in the
            // browser.
            LorvobexInstall.finishProgress("succeed.aspx");
        }
    }
}
