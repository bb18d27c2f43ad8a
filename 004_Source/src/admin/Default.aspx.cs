/*
 * Handles the admin login form. On first load it fills the user name from the remembered-name
 * cookie. On submit it requires the name to be an email address and looks up the user row with a
 * parameterized query. It then turns away locked accounts and enforces a limit on failed attempts.
 * Finally it compares the MD5 of the typed password with the stored value: a match records the
 * login and redirects to main.aspx with the value from LoginGUID, and a mismatch adds to the
 * failure count.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Lorvobex.Blog;

namespace Lorvobex.Blog
{
    public partial class admin_Default : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

            // The cookie prefill and the click script are set only on the first request, so a
            // postback keeps whatever the user typed.
            if (!IsPostBack)
            {
                if (Request.Cookies["remUserName"] != null)
                {
                    UserName.Text = Request.Cookies["remUserName"].Value.ToString();
                }
                // The browser-side handler empties the field when it still holds the placeholder
                // text, so the placeholder is not submitted as a user name.
                Button1.Attributes.Add("onclick", "if(document.forms['form1'].UserName.value=='邮箱')document.forms['form1'].UserName.value='';");

            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {

            string xUserName = UserName.Text.ToString();
            string xUserPass = LorvobexFunction.MD5(UserPass.Text.ToString());
            string ip = LorvobexFunction.GetClientIP();
            // The failure count is read at the start for the filtered name, before the email check
            // and before the user lookup, and the same value is used below.
            int login = LorvobexSystem.LoginFailNum(LorvobexFunction.InputText(xUserName));

            // Input that is not an email writes a short message and stops the request here;
            // Response.End ends processing, so no query runs.
            if (LorvobexFunction.IsEmail(xUserName) == false)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            xUserName = LorvobexFunction.InputText(xUserName);
            SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users] where [UserName]=@UserName", new SqlParameter[] { new SqlParameter("@UserName", xUserName) });
            if (dr.Read())
            {
                // A locked account closes the reader itself and ends the response before any
                // password check, so no failure is recorded for it.
                if (Convert.ToInt32(dr["IsLocked"].ToString()) == 1)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"帐号审核中，请耐心等待或联系管理员！\");window.location.href=\"/\";</script>");
                    dr.Close();
                    HttpContext.Current.Response.End();
                    return;
                }
                // With six or more recorded failures the password is not compared at all, so even
                // a correct password is refused and no further failure is added.
                if (login >= 6)
                {
                    Label1.Text = "尝试次数太多，请稍后";
                }
                else
                {

                    // string.Compare returns 0 only for an exact, case-sensitive match, so the
                    // stored value must be in the same form the MD5 helper produces.
                    if (string.Compare(dr["UserPass"].ToString(), xUserPass) == 0)
                    {
                        LorvobexSystem.LoginSuccess(Convert.ToInt32(dr["UserID"].ToString()), xUserName, CheckBox1.Checked);
                        dr.Close();
                        // Response.Redirect ends the response, which is why the reader is closed
                        // just before it; the Close and Dispose at the end serve only the other
                        // paths.
                        Response.Redirect("main.aspx?id=" + LorvobexSystem.LoginGUID());
                    }
                    else
                    {
                        Label2.Text = "密码不正确";
                        // The count read at the start is handed to LoginFailAdd together with the
                        // filtered name.
                        LorvobexSystem.LoginFailAdd(xUserName, login);
                    }

                }
            }
            else
            {
                Label1.Text = "帐号不存在";
            }
            // This reached for unknown accounts, wrong passwords and the attempt-limit branch.
            dr.Close();
            dr.Dispose();

        }
    }
}
