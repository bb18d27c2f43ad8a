/*
 * Lets the signed-in user edit their own Lorvobex_Users row, found by the tUserName value of the
 * tUser cookie. Page_Load fills the form on the first load and keeps the stored face path in the
 * OldUserFace label, which Button1_Click reads back on postback. On submit, an uploaded image is
 * saved as an original plus a thumbnail and replaces the old pair of files. The password changes
 * only when a new one was typed. The row is then updated and the browser goes to ../sysHome.aspx.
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

namespace Lorvobex.Blog
{
    public class admin_System_Profile : System.Web.UI.Page
    {
        protected TextBox UserName;
        protected TextBox NickName;
        protected TextBox UserPass1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox UserPass2;
        protected CompareValidator CompareValidator1;
        protected FileUpload FileUpload1;
        protected Label OldUserFace;
        protected TextBox UserSign;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            if (!IsPostBack)
            {
                // The page expects the tUser cookie with a tUserName key; both this query and the
                // update index it directly.
                SqlDataReader dr;
                dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                     "select * from [Lorvobex_Users] where [UserName]=@UserName",
                     new SqlParameter[] { new SqlParameter("@UserName", LorvobexFunction.InputText(Request.Cookies["tUser"]["tUserName"].ToString())) });
                if (dr.Read())
                {
                    UserName.Text = LorvobexFunction.OutputText(dr["UserName"].ToString());
                    NickName.Text = LorvobexFunction.OutputText(dr["NickName"].ToString());
                    // The raw path is kept, without OutputText, because Button1_Click reuses it as
                    // the face value or deletes the files at that path.
                    OldUserFace.Text = dr["UserFace"].ToString();
                    UserSign.Text = LorvobexFunction.OutputText(dr["UserSign"].ToString());

                    // Name and nickname are shown read-only, and the update below never writes
                    // either column.
                    UserName.ReadOnly = true;
                    NickName.ReadOnly = true;
                }
                dr.Close();
                dr.Dispose();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string UserPass = UserPass1.Text.ToString();
            string UserFace = "";
            string OldFace = OldUserFace.Text.ToString();
            string _UserSign = LorvobexFunction.InputText(UserSign.Text.ToString());

            if (FileUpload1.HasFile)
            {
                // A file name that IsImage rejects gets an alert and ends the response, so nothing
                // after this runs.
                if (!LorvobexFunction.IsImage(FileUpload1.FileName))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n头像只能上传jpg、gif、png、bmp图片！\\n');window.location.href='Profile.aspx';</script>");
                    Response.End();
                }
                try
                {
                    // The original goes under /upfile/user_face_original/ and the thumbnail under
                    // the same name in /user_face/. For example, /upfile/user_face_original/a.jpg
                    // maps to /upfile/user_face/a.jpg, made at 180 by 180 with mode "XT".
                    string fileName = "/upfile/user_face_original/" + LorvobexFunction.GetFileName(FileUpload1.FileName);
                    LorvobexFunction.FolderCreat(fileName);
                    FileUpload1.SaveAs(Server.MapPath(fileName));
                    FileUpload1.Dispose();
                                    
                    UserFace = fileName.Replace("/user_face_original/", "/user_face/");
                    LorvobexFunction.FolderCreat(UserFace);
                    LorvobexFunction.MakeThumbnail(fileName, UserFace, 180, 180, "XT");

                    // The old thumbnail and its original are deleted only after the new files are
                    // written. If any step in the block throws, the catch falls back to the old
                    // path.
                    LorvobexFunction.FileDelete(OldFace);
                    LorvobexFunction.FileDelete(OldFace.Replace("/user_face/", "/user_face_original/"));
                }
                catch
                {
                    UserFace = OldFace;
                }
            }
            else
            {
                // With no upload, the stored face path is written back unchanged.
                UserFace = OldFace;
            }

            string updSql = "";
            // An empty password box keeps the current password. Otherwise the value from
            // LorvobexFunction.MD5 replaces it.
            if (String.Compare(UserPass, "") == 0)
            {
                updSql = "update [Lorvobex_Users] set [UserFace]='" + UserFace + "',[UserSign]='" + _UserSign + "'  where  [UserName]=@UserName";
            }
            else
            {
                updSql = "update [Lorvobex_Users] set [UserPass]='" + LorvobexFunction.MD5(UserPass) + "',[UserFace]='" + UserFace + "',[UserSign]='" + _UserSign + "'  where  [UserName]=@UserName";
            }

            // The row is chosen by the cookie name again, passed as the @UserName parameter.
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, updSql,
                new SqlParameter[] { new SqlParameter("@UserName", LorvobexFunction.InputText(Request.Cookies["tUser"]["tUserName"].ToString())) });
            
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"个人资料更新\"操作成功！\\n');window.location.href='../sysHome.aspx';</script>");
        }
    }
}
