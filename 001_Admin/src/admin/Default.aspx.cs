/*
 * Admin login page. On the first load it fills the user name from the remUserName cookie. On
 * submit it checks the name's format, looks the account up by name, and then applies three checks
 * in turn: the failure-count limit, the user-type threshold and a comparison against the MD5 of
 * the typed password. Only when all pass does it call LoginSuccess and redirect to main.aspx with
 * an id from LoginSecurityID. Any failed check sets a message label instead, and the page renders
 * again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using Lorvobex.Group;

namespace Lorvobex.Group
{
    public partial class admin_Default : System.Web.UI.Page
    {
        #region "常规函数"
        protected void Page_Load(object sender, EventArgs e)
        {
            // The cookie fills the box only on the first request, so a name typed before a
            // postback is not overwritten.
            if (!IsPostBack && Request.Cookies["remUserName"]!=null)
            {
                UserName.Text = Request.Cookies["remUserName"].Value.ToString();
            }

        }
        #endregion

        #region "【登录】按钮"
        protected void Button1_Click(object sender, EventArgs e)
        {
            string uUserName = LorvobexFunction.InputText(UserName.Text.ToString());
            string uUserPass = LorvobexFunction.MD5(UserPass.Text.ToString());
            string uUserIP = LorvobexFunction.GetClientIP();
            // The failure count is read before the lookup but checked only after the account is
            // found, so an unknown name gets the not-found message whatever its count.
            int uLoginFailNum = LorvobexSystem.LoginFailNum(uUserName);

            // The format test runs on the OutputText form of the name, and a non-email name ends
            // the response here before any database call.
            if (!LorvobexFunction.IsEmail(LorvobexFunction.OutputText(uUserName)))
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }

            SqlDataReader rs = null;
            rs = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users] where [UserName]=@UserName", new SqlParameter[] { new SqlParameter("@UserName", uUserName) });
            if (!rs.Read())
            {
                Label1.Text = "帐号不存在";
            }
            else
            {
                // The limit is strictly greater than five: with a count of 5 the password is still
                // compared, and with 6 the wait message is shown without a comparison.
                if (uLoginFailNum > 5)
                {
                    Label1.Text = "尝试次数太多，请稍后";
                }
                else
                {
                    int uUserType = Convert.ToInt32(rs["UserType"].ToString());
                    // Only accounts with UserType 8 or higher may enter the admin area.
                    if (uUserType < 8)
                    {
                        Label1.Text = "帐号限制";
                    }
                    else
                    {
                        if (string.Compare(rs["UserPass"].ToString(), uUserPass) != 0)
                        {

                            Label2.Text = "密码不正确";
                            // The current count is passed in so the stored failure record can be
                            // advanced from it.
                            LorvobexSystem.LoginFailAdd(uUserName, uLoginFailNum);

                        }
                        else
                        {

                            LorvobexSystem.LoginSuccess(Convert.ToInt32(rs["UserID"].ToString()), uUserName, CheckBox1.Checked);
                            // The reader is closed here because Response.Redirect ends the
                            // request, so the Close and Dispose at the bottom are not reached on
                            // success.
                            rs.Close();
                            Response.Redirect("main.aspx?id=" + LorvobexSystem.LoginSecurityID());

                        }
                    }
                }
            }
            rs.Close();
            rs.Dispose();
        }
        #endregion

    }
}
