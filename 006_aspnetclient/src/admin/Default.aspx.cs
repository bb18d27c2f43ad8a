/*
 * Handles the admin sign-in form. On the first request it pre-fills the name box from a
 * remembered-name cookie. On submit it hashes the typed password, insists the name looks like an
 * e-mail address and looks up the admin row by name. It then either rejects the login, applies the
 * failure limit or compares hashes. Failures go to LorvobexSystem.LoginFailAdd, and success goes
 * to LoginSuccess and then to main.aspx with an ID from LoginSecurityID.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Lorvobex.CMS
{
    public class admin_Default : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox AdminName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Label Label1;
        protected TextBox AdminPass;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label2;
        protected CheckBox CheckBox1;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only on the first GET, so a postback never overwrites the name the user has just
            // typed.
            if (!IsPostBack)
            {
                if (Request.Cookies["remAdminName"] != null)
                {
                    AdminName.Text = Request.Cookies["remAdminName"].Value.ToString();
                }
            }
        }




        /* button */
        protected void Button1_Click(object sender, EventArgs e)
        {
            string xAdminName = AdminName.Text.ToString();
            /*md5*/
            string xAdminPass = LorvobexFunction.MD5(AdminPass.Text.ToString());

            string ClientIP = LorvobexFunction.GetClientIP();
            // The failure count is read with the filtered name before any other check, so it is
            // ready for the lockout branch.
            int NumLoginFail = LorvobexSystem.LoginFailNum(LorvobexFunction.InputText(xAdminName));

            // A name that fails the e-mail check ends the response with plain text instead of a
            // label message, and the database is never queried.
            if (!LorvobexFunction.IsEmail(xAdminName))
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
                return;
            }

            xAdminName = LorvobexFunction.InputText(xAdminName);
            SqlDataReader rsAdmin = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Admin] where [AdminName]='" + xAdminName + "'");
            if (!rsAdmin.Read())
            {
                Label1.Text = "帐号/密码错误";
            }
            else if (NumLoginFail > 5)
            {
                // The limit is checked only once the name is known to exist and before the
                // password is compared. An unknown name never adds a failure, and a stored count
                // of 6 or more blocks even the correct password.
                Label1.Text = "尝试次数太多，请稍后";
            }
            else
            {
                if (string.Compare(rsAdmin["AdminPass"].ToString(), xAdminPass) != 0)
                {
                    Label2.Text = "帐号/密码错误";
                    // Failures are recorded only for an existing name with a wrong password,
                    // passing the current count in.
                    LorvobexSystem.LoginFailAdd(xAdminName, NumLoginFail);
                }
                else
                {
                    /*success*/
                    LorvobexSystem.LoginSuccess(xAdminName, CheckBox1.Checked);
                    Response.Redirect("main.aspx?id=" + LorvobexSystem.LoginSecurityID());
                }
            }

            rsAdmin.Close();
            rsAdmin.Dispose();
        }

    }

}
