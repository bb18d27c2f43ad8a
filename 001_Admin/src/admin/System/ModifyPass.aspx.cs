/*
 * Lets the signed-in user change their password. Page_Load only runs the shared LorvobexSystem
 * calls. Button1_Click hashes the old and new passwords with LorvobexFunction.MD5, then reads the
 * Lorvobex_Users row named by the tUser cookie and compares its stored hash with the old one. On a
 * match it writes the new hash and sends the browser to sysHome.aspx. A missing row or a wrong old
 * password is reported in Label1 instead.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;


namespace Lorvobex.Group
{
    public partial class admin_System_ModifyPass : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Both inputs are hashed first because the stored UserPass column is compared with,
            // and overwritten by, MD5 output rather than plain text.
            string MD5oldUserPass = LorvobexFunction.MD5(oldUserPass.Text.ToString());
            string MD5UserPass1 = LorvobexFunction.MD5(UserPass1.Text.ToString());

            string sql;




            // Without a tUser cookie the click does nothing and shows no message.
            if (Request.Cookies["tUser"] != null)
            {
                SqlParameter[] selectParms = new SqlParameter[] {
                    new SqlParameter("@UserName", LorvobexFunction.InputText(Request.Cookies["tUser"]["tUserName"].ToString()))
                };
                SqlDataReader rdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [Lorvobex_Users] WHERE [UserName]=@UserName", selectParms);




                if (!rdr.Read())
                {

                    Label1.Text = "读取信息失败";

                }
                else
                {


                    // string.Compare here is case-sensitive, so the stored hash and the MD5 output
                    // must use the same letter case to count as equal.
                    if (string.Compare(rdr["UserPass"].ToString(), MD5oldUserPass) != 0)
                    {
                        Label1.Text = "您的旧密码不正确!";

                    }
                    else
                    {
                        sql = "UPDATE [Lorvobex_Users] set [UserPass]=@UserPass where [UserName]=@UserName";

                        SqlParameter[] updateParms = new SqlParameter[] {
                            new SqlParameter("@UserPass", MD5UserPass1),
                            new SqlParameter("@UserName", LorvobexFunction.InputText(Request.Cookies["tUser"]["tUserName"].ToString()))
                        };
                        LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sql, updateParms);

                        Response.Write("<script language='javascript'>alert('" + @"\n" + @"提示：" + @"\n" + @"\n" + "恭喜您，\"修改密码\"操作成功！" + @"\n" + "');window.location.href='../sysHome.aspx';</script>");
                    }

                }
                rdr.Close();
                rdr.Dispose();
            }
        }
    }
}
