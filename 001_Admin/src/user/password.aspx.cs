/*
 * Lets a logged-in site user change their password. Any request lacking either the fUser cookie or
 * the fUserID session value gets an alert and is sent to the login page. The form from
 * out_user_password is written first. When act=save, the stored hash for the session's user must
 * match the MD5 of the old password, and the new password must be at least six characters; the new
 * MD5 is then written back. On success the fUser cookie and the session keys are cleared, so the
 * user must log in again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Lorvobex.Group;
using System.Data.SqlClient;

namespace Lorvobex.Group
{
    public partial class user_password : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (Request.Cookies["fUser"] == null || Session["fUserID"] == null)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请先登录！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                // Response.End stops the request here, so everything below runs only for a
                // logged-in user.
                Response.End();
            }

            // The form markup is written before any save handling, so the alert scripts below are
            // appended after it.
            Response.Write(LorvobexHtml.out_user_password());

            if (Request["act"] != null && string.Compare(Request["act"].ToString(), "save") == 0)
            {
                string uOldUserPass = "";
                // A missing new-password field stays empty and fails the length check below.
                string uUserPass1 = "";
                if (Request["iOldUserPass"] != null)
                {
                    uOldUserPass = Request["iOldUserPass"].ToString();
                }
                if (Request["iUserPass1"] != null)
                {
                    uUserPass1 = Request["iUserPass1"].ToString();
                }

                SqlDataReader rs = null;
                // The session value is cast to int, so it must have been stored as an int.
                rs = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users]  where [UserID]=" + (int)Session["fUserID"], null);
                if (!rs.Read())
                {
                    // All three failure branches show the same message, so the user is not told
                    // which check failed.
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n修改密码失败！\\n');window.location.href='password." + LorvobexHtml.gRwSuffix + "';</script>");
                    rs.Close();
                    Response.End();
                }
                else
                {
                    if (string.Compare(rs["UserPass"].ToString(), LorvobexFunction.MD5(uOldUserPass)) != 0)
                    {
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n修改密码失败！\\n');window.location.href='password." + LorvobexHtml.gRwSuffix + "';</script>");
                        rs.Close();
                        Response.End();
                    }
                    else
                    {

                        // This is only a minimum length: "abc12" (5 characters) fails and "abc123"
                        // passes.
                        if (uUserPass1.Length < 6)
                        {
                            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n修改密码失败！\\n');window.location.href='password." + LorvobexHtml.gRwSuffix + "';</script>");
                            rs.Close();
                            Response.End();
                        }
                        else
                        {
                            string sql = "update [Lorvobex_Users]  set [UserPass]='" + LorvobexFunction.MD5(uUserPass1) + "' where [UserID]=" + (int)Session["fUserID"];
                            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sql, null);
                            if (Request.Cookies["fUser"] != null)
                            {
                                Response.Cookies["fUser"].Expires = System.DateTime.Now.AddDays(-88);
                                Session.Remove("fUserID");
                                Session.Remove("fUserType");
                            }

                            // The user is sent to the login page rather than back to this page,
                            // because the login state was just cleared.
                            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，修改密码成功！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");

                        }

                    }
                }
                // Each failure branch closes the reader before Response.End, so only the success
                // path reaches these lines.
                rs.Close();
                rs.Dispose();
            }

        }
    }
}
