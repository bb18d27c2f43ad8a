/*
 * Edits one row of Lorvobex_Users, picked by the numeric UserID request value. Page_Load fills the
 * form from that row on first load, and keeps the stored avatar path in the OldUserFace label.
 * Button1_Click may save a new avatar and make a 180×180 thumbnail, then replaces the old files.
 * It updates the row only if no other user has the same name or nickname, and it sets a new
 * password only when one was typed.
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
    public partial class admin_System_UserEdit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();    //内框架风险检测
            LorvobexVersion.Copyright();       //版权
            if (!IsPostBack)
            {
                int UserID = LorvobexFunction.RequestIsNumber("UserID");
                // UserID is an int from RequestIsNumber, so only a number is concatenated into the
                // query.
                SqlDataReader Reader = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users] where [UserID]=" + UserID + "", null);
                // If no row matches, the form stays empty.
                if (Reader.Read())
                {
                    UserType.SelectedValue = Reader["UserType"].ToString();
                    UserName.Text = LorvobexFunction.OutputText(Reader["UserName"].ToString());
                    NickName.Text = LorvobexFunction.OutputText(Reader["NickName"].ToString());
                    // The stored avatar path is kept here so Button1_Click can reuse it or delete
                    // its files.
                    OldUserFace.Text = Reader["UserFace"].ToString();
                    UserSign.Text = LorvobexFunction.OutputText(Reader["UserSign"].ToString());
                }
                Reader.Close();
                Reader.Dispose();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Page carries the list page number so the redirect returns to the same page of
            // UserShow.aspx; a value that is not numeric makes Convert.ToInt32 throw.
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            int UserID = LorvobexFunction.RequestIsNumber("UserID");
            int _UserType = Convert.ToInt32(UserType.SelectedValue.ToString());
            string _UserName = LorvobexFunction.InputText(UserName.Text.ToString());
            // The password is read as typed; an empty value means the stored password is left
            // unchanged.
            string UserPass = UserPass1.Text.ToString();
            string _NickName = LorvobexFunction.InputText(NickName.Text.ToString());
            string UserFace = "";
            string OldFace = OldUserFace.Text.ToString();
            string _UserSign = LorvobexFunction.InputText(UserSign.Text.ToString());

            if (FileUpload1.HasFile)
            {
                if (!LorvobexFunction.IsImage(FileUpload1.FileName))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n头像只能上传jpg、gif、png、bmp图片！\\n');window.location.href='UserEdit.aspx?Page=" + Page + "&UserID=" + UserID + "';</script>");
                    // Ends the request here, so a file that is not an image never reaches the save
                    // or the database update.
                    Response.End();
                }
                // Any failure in saving, resizing or deleting falls back to the old avatar path,
                // so the row never points to a missing new file.
                try
                {
                    //上传图片
                    string filepath = "/upfile/user_face_original/" + LorvobexFunction.GetFileName(FileUpload1.FileName);
                    LorvobexFunction.FolderCreat(filepath);
                    FileUpload1.SaveAs(Server.MapPath(filepath));
                    FileUpload1.Dispose();

                    //生成缩略图
                    UserFace = filepath.Replace("/user_face_original/", "/user_face/");
                    LorvobexFunction.FolderCreat(UserFace);
                    LorvobexFunction.MakeThumbnail(filepath, UserFace, 180, 180, "XT");

                    //删除原图片和小图片
                    LorvobexFunction.FileDelete(OldFace);
                    // OldFace is the thumbnail path, so the reverse swap finds its original file.
                    LorvobexFunction.FileDelete(OldFace.Replace("/user_face/", "/user_face_original/"));
                }
                catch { UserFace = OldFace; }
            }
            else
            {
                UserFace = OldFace;
            }

            SqlParameter[] nameParms = { new SqlParameter("@UserName", _UserName) };
            SqlParameter[] nickParms = { new SqlParameter("@NickName", _NickName) };
            // The count excludes this UserID so a user can keep their own name; a nickname is
            // checked only after the name passes, and each clash shows on its own label.
            if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Users] where [UserID]<>" + UserID + " and [UserName]=@UserName", nameParms) > 0)
            {
                Label1.Text = "对不起，帐号/昵称重复！";
            }
            else if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Users] where [UserID]<>" + UserID + " and [NickName]=@NickName", nickParms) > 0)
            {
                Label2.Text = "对不起，帐号/昵称重复！";
            }
            else
            {
                string str = "";
                SqlParameter[] parms;
                // With no new password, the UPDATE leaves out the UserPass column; otherwise the
                // MD5 of the new password is stored.
                if (String.Compare(UserPass, "") == 0)
                {
                    str = "update [Lorvobex_Users] set [UserType]=" + _UserType + ",[UserName]=@UserName,[NickName]=@NickName,[UserFace]=@UserFace,[UserSign]=@UserSign  where [UserID]=" + UserID + "";
                    parms = new SqlParameter[] {
                        new SqlParameter("@UserName", _UserName),
                        new SqlParameter("@NickName", _NickName),
                        new SqlParameter("@UserFace", UserFace),
                        new SqlParameter("@UserSign", _UserSign)
                    };
                }
                else
                {
                    str = "update [Lorvobex_Users] set [UserType]=" + _UserType + ",[UserName]=@UserName,[NickName]=@NickName,[UserPass]=@UserPass,[UserFace]=@UserFace,[UserSign]=@UserSign  where [UserID]=" + UserID + "";
                    parms = new SqlParameter[] {
                        new SqlParameter("@UserName", _UserName),
                        new SqlParameter("@NickName", _NickName),
                        new SqlParameter("@UserPass", LorvobexFunction.MD5(UserPass)),
                        new SqlParameter("@UserFace", UserFace),
                        new SqlParameter("@UserSign", _UserSign)
                    };
                }
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, str, parms);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"用户添加\"操作成功！\\n');window.location.href='UserShow.aspx?page=" + Page + "';</script>");
            }
        }
    }
}
