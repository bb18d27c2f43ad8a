/*
 * Lets a logged-in user replace their avatar and signature, behind the same login guard and form
 * output as the password page. On act=save it reads the user's current UserFace path. If the first
 * uploaded file has a name, it deletes the old image, saves the upload under /upfile/userface/
 * with an original_ prefix and builds a 180 by 180 thumbnail at the new path. The signature goes
 * through InputText and stringCutDb, and both values are written with SQL parameters.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Lorvobex.Group;
using System.Data.SqlClient;
using System.IO;

namespace Lorvobex.Group
{
    public partial class user_profile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
            if (Request.Cookies["fUser"] == null || Session["fUserID"] == null)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，请先登录！\\n');window.location.href='/login." + LorvobexHtml.gRwSuffix + "';</script>");
                Response.End();
            }

            Response.Write(LorvobexHtml.out_user_profile());

            if (Request["act"] != null && string.Compare(Request["act"].ToString(), "save") == 0)
            {
                string uUserFace = "";
                string uUserSign = "";
                HttpFileCollection uploadFiles = HttpContext.Current.Request.Files;
                string LocalPath = "";
                HttpPostedFile postedFile;
                // Any exception in this block, such as a request with no file, is swallowed, so
                // the profile update below still runs with whatever UserFace value was set before
                // the failure.
                try
                {
                    uUserFace = (string)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserFace] from [Lorvobex_Users] where [UserID]=" + (int)Session["fUserID"], null);
                    postedFile = uploadFiles[0];
                    LocalPath = "";
                    LocalPath = Path.GetFileName(postedFile.FileName).ToString();

                    // An empty file input posts an empty name, which leaves the avatar path as
                    // read from the database.
                    if (LocalPath != "")
                    {

                        LorvobexFunction.FileDelete(uUserFace);
                        LorvobexFunction.FolderCreat("/upfile/userface/");
                        uUserFace = "/upfile/userface/" + LorvobexFunction.GetFileName(LocalPath);
                        // For example, /upfile/userface/a.jpg gives
                        // /upfile/userface/original_a.jpg for the full-size upload, and the
                        // thumbnail takes the unprefixed name.
                        string tempFile = uUserFace.Replace("/userface/", "/userface/original_");
                        postedFile.SaveAs(Server.MapPath(tempFile));
                        LorvobexFunction.MakeThumbnail(tempFile, uUserFace, 180, 180, "XT");
                    }
                }
                catch { }

                if (Request["iUserSign"] != null)
                {
                    uUserSign = LorvobexFunction.InputText(Request["iUserSign"].ToString());
                }
                // The signature is cut by stringCutDb to 199 even when it was not posted.
                uUserSign = LorvobexFunction.stringCutDb(uUserSign, 199);
                string sql = "update [Lorvobex_Users]  set [UserFace]=@UserFace,[UserSign]=@UserSign where [UserID]=" + (int)Session["fUserID"];
                // A null from either value is stored as an empty string.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sql, new SqlParameter[] { new SqlParameter("@UserFace", uUserFace ?? ""), new SqlParameter("@UserSign", uUserSign ?? "") });
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，修改个人信息成功！\\n');window.location.href='/user/profile." + LorvobexHtml.gRwSuffix + "';</script>");
            }

        }
    }
}
