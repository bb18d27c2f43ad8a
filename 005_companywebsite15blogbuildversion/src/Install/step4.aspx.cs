/*
 * Runs the database part of the install inside one streamed response. It first checks that step3
 * left a connection string in Session, then starts the progress page and runs setup1.sql. Next it
 * inserts the administrator account, and only when CheckBox1 is ticked it loads setup2 to setup4.
 * Finally it tells the browser to open succeed.aspx. Progress messages are flushed between steps,
 * so the browser sees them while the scripts run.
 */
using System;

using System.Data.SqlClient;


namespace Lorvobex.Blog.Install
{
    public partial class Install_step4 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // ExecuteSql reads the same Session key and would throw without it, so this check runs
            // before any output is sent.
            if (Session["ConnectionString"] == null) { Response.Write("<script language='javascript'>alert('数据库连接失败');window.location.href='step3.aspx';</script>"); return; }
            LorvobexInstall.beginProgress();
            LorvobexInstall.setProgress("10", "正在创建数据库结构");
            LorvobexInstall.ExecuteSql("setup1.sql");

            LorvobexInstall.setProgress("35", "正在创建管理初始帐号");

            int Locked = 0;
            int userType = 9;
            // The user name and nickname are stored after InputText rewriting, e.g. "editor"
            // becomes "edit┱or┱", and the password as the LorvobexInstall.MD5 string.
            string username = LorvobexInstall.InputText(UserName.Text.ToString());
            string userpass = LorvobexInstall.MD5(UserPass1.Text.ToString());
            string nickname = LorvobexInstall.InputText(NickName.Text.ToString());

            string executesql = "insert into [Lorvobex_Users]([IsLocked],[UserType],[UserName],[NickName],[UserPass],[UserFace],[UserSign],[AddTime],[LoginIP],[LoginTime],[ViewCount],[PostCount],[IsExpert],[VisitDir],[VisitUrl]) values(@IsLocked,@UserType,@UserName,@NickName,@UserPass,'','',@AddTime,@LoginIP,@LoginTime,0,0,0,'','')";


            using (SqlConnection Connection2 = new SqlConnection(Session["ConnectionString"].ToString()))
            {
                Connection2.Open();
                SqlCommand Command2 = new SqlCommand(executesql, Connection2);
                Command2.Parameters.AddWithValue("@IsLocked", Locked);
                Command2.Parameters.AddWithValue("@UserType", userType);
                Command2.Parameters.AddWithValue("@UserName", username);
                Command2.Parameters.AddWithValue("@NickName", nickname);
                Command2.Parameters.AddWithValue("@UserPass", userpass);
                Command2.Parameters.AddWithValue("@AddTime", DateTime.Now);
                // GetClientIP may return null, and a null parameter value would make the insert
                // fail for a missing parameter, so an empty string is stored instead.
                Command2.Parameters.AddWithValue("@LoginIP", LorvobexInstall.GetClientIP() ?? "");
                Command2.Parameters.AddWithValue("@LoginTime", DateTime.Now);
                Command2.ExecuteNonQuery();
                Connection2.Close();
                Connection2.Dispose();
            }

            if (CheckBox1.Checked)
            {

                LorvobexInstall.setProgress("39", "正在创建测试栏目");
                LorvobexInstall.ExecuteSql("setup2.sql");
                LorvobexInstall.setProgress("55", "正在初始化测试数据");
                LorvobexInstall.ExecuteSql("setup3.sql");
                LorvobexInstall.setProgress("90", "正在初始化测试数据");
                LorvobexInstall.ExecuteSql("setup4.sql");
            }
            LorvobexInstall.setProgress("95", "正在完成安装");

            // Output has already been flushed, so a server redirect is no longer possible and the
            // browser is moved by script.
            LorvobexInstall.finishProgress("succeed.aspx");

        }
    }
}
