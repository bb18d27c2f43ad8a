/*
 * Handles member sign-up. The RegisterType setting in the site XML config closes registration when
 * 0 and makes new accounts wait for approval when 2. The form HTML is written first. When
 * act=save, the captcha, e-mail, nickname and password are checked in turn, and each failure
 * writes an alert script that returns to register.aspx. Duplicate e-mail and nickname checks
 * follow, and then a user row is inserted with the password stored as an MD5 hash.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Drawing.Imaging;

namespace Lorvobex.Blog
{
    public class register : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // With a setting of 0, Response.End stops the request, so the form below is never
            // written.
            if (Convert.ToInt32(LorvobexFunction.XMLRead(@"/xml/webconfig.config", "configuration.RegisterType")) == 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，本站禁止注册会员！\\n');window.location.href='/';</script>");
                Response.End();
            }
            // Because the form is written before the save handling, every alert script below is
            // appended after the form markup.
            Response.Write(LorvobexHtml.out_register());
            if (Request["act"] != null && String.Compare(Request["act"].ToString(), "save") == 0)
            {
                //判断验证码
                string icode="";
                if (Request["icode"] != null)
                {
                    // The typed code is lowercased to match the lowercase session value stored by
                    // the code image, so the check ignores case.
                    icode=Request["icode"].ToString().ToLower();
                }
                // Convert.ToString turns a missing session value into "", which the next check
                // refuses, so a save without first loading the code image fails.
                string vCode = Convert.ToString(Session["vCode"]);
                if (vCode == "" || String.Compare(icode, vCode) != 0)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，验证码错误！\\n');window.location.href='register.aspx';</script>");
                    Response.End();
                }
                //判断类型
                int iLocked = 0;
                // A setting of 2 stores the account with IsLocked 1 and shows the "awaiting
                // administrator approval" message. Any other non-zero value stores it unlocked.
                if (Convert.ToInt32(LorvobexFunction.XMLRead(@"/xml/webconfig.config", "configuration.RegisterType")) == 2)
                {
                    iLocked = 1;
                }
                // Every account created through this page gets UserType 7.
                int iUserType = 7;
                string iUserName = "";
                string iUserPass = "";
                string iNickName = "";
                if (Request["iUserName"] != null)
                {
                    iUserName = Request["iUserName"].ToString();
                }
                if (Request["iNickName"] != null)
                {
                    iNickName = Request["iNickName"].ToString();
                }
                if (Request["iUserPass1"] != null)
                {
                    iUserPass = Request["iUserPass1"].ToString();
                }
                // The nickname is cut to 24 by stringCutDb before IsNickName checks it.
                iNickName = LorvobexFunction.stringCutDb(iNickName, 24);
                if (!LorvobexFunction.IsEmail(iUserName))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入正确的邮箱格式！\\n');window.location.href='register.aspx';</script>");
                    Response.End(); 
                }
                if (!LorvobexFunction.IsNickName(iNickName))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入4～24字节正确的昵称格式！\\n');window.location.href='register.aspx';</script>");
                    Response.End();
                }
                if (!LorvobexFunction.IsPass(iUserPass))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，请输入6～20字节正确的密码格式！\\n');window.location.href='register.aspx';</script>");
                    Response.End();
                }
                
                // InputText and MD5 are applied after the format checks and before the duplicate
                // queries, so the duplicates are looked up using the same stored forms.
                iUserName = LorvobexFunction.InputText(iUserName);
                iUserPass = LorvobexFunction.MD5(iUserPass);
                iNickName = LorvobexFunction.InputText(iNickName);
                

                if (Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString,CommandType.Text,"select count(*) from [Lorvobex_Users] where [UserName]=@UserName", new SqlParameter[] { new SqlParameter("@UserName", iUserName) }))>0)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，邮箱已注册过！\\n');window.location.href='register.aspx';</script>");
                    // The duplicate branches use return instead of Response.End. The request still
                    // ends here because nothing follows in Page_Load.
                    return;
                }
                if (Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Users] where [NickName]=@NickName", new SqlParameter[] { new SqlParameter("@NickName", iNickName) })) > 0)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n对不起，昵称已存在！\\n');window.location.href='register.aspx';</script>");
                    return;
                }
                //写入数据库
                string strSql = "insert into [Lorvobex_Users]([IsLocked],[UserType],[UserName],[NickName],[UserPass],[UserFace],[UserSign],[AddTime],[LoginIP],[LoginTime],[PostCount],[ViewCount],[IsExpert],[VisitDir],[VisitUrl]) values(@IsLocked,@UserType,@UserName,@NickName,@UserPass,'','',@AddTime,@LoginIP,@LoginTime,0,0,0,'','')";
                SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@IsLocked", iLocked),
                    new SqlParameter("@UserType", iUserType),
                    new SqlParameter("@UserName", iUserName),
                    new SqlParameter("@NickName", iNickName),
                    new SqlParameter("@UserPass", iUserPass),
                    new SqlParameter("@AddTime", System.DateTime.Now),
                    new SqlParameter("@LoginIP", LorvobexFunction.GetClientIP()),
                    new SqlParameter("@LoginTime", System.DateTime.Now)
                };
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, parms);
                // A locked account gets the approval notice and is sent to the home page. An
                // unlocked account is sent to the admin login page, whose folder name is read from
                // the config.
                if (iLocked == 1)
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n帐号注册完成，管理员审核后即可使用！\\n');window.location.href='/';</script>");
                    Response.End();
                }
                else
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，新注册会员成功！\\n');window.location.href='/" + LorvobexFunction.XMLRead(@"/xml/webconfig.config", "configuration.AdminPath") + "/Default.aspx';</script>");
                    Response.End();
                }
            }
        }

    }
}
