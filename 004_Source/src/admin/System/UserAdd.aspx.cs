/*
 * Creates a Lorvobex_Users row. Button1_Click reads the type from the drop-down. It passes name,
 * nickname and signature through InputText and the password through MD5, and optionally stores an
 * uploaded face image with a 180 by 180 thumbnail. A user name or nickname already present stops
 * it with a message. Otherwise it inserts the row with zero counters and the client IP, then sends
 * script that alerts and navigates to UserShow.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Blog
{
    public class admin_System_UserAdd : System.Web.UI.Page
    {
        protected DropDownList UserType;
        protected TextBox UserName;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label1;
        protected TextBox NickName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label2;
        protected TextBox UserPass1;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox UserPass2;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected CompareValidator CompareValidator1;
        protected FileUpload FileUpload1;
        protected TextBox UserSign;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // New accounts start unlocked and not expert, with zero counts and empty visit fields.
            int IsLocked = 0;
            // Convert.ToInt32 throws if the selected value is not a number, so the drop-down
            // values must be integers.
            int _UserType = Convert.ToInt32(UserType.SelectedValue.ToString());
            string _UserName = LorvobexFunction.InputText(UserName.Text.ToString());
            string _NickName = LorvobexFunction.InputText(NickName.Text.ToString());
            string UserPass = LorvobexFunction.MD5(UserPass1.Text.ToString());
            string UserFace = "";
            string _UserSign = LorvobexFunction.InputText(UserSign.Text.ToString());

            int PostCount = 0;
            int ViewCount = 0;
            int IsExpert = 0;
            string VisitDir = "";
            string VisitUrl = "";

            // The image is written before the duplicate checks, so its files stay on disk even
            // when the insert is later refused.
            if (FileUpload1.HasFile)
            {
                if (!LorvobexFunction.IsImage(FileUpload1.FileName))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n头像只能上传jpg、gif、png、bmp图片！\\n');window.location.href='UserAdd.aspx';</script>");
                    Response.End();
                }
                // Errors are swallowed and UserFace stays empty, so the account is created without
                // a face.
                try
                {
                    string fileName = "/upfile/user_face_original/" + LorvobexFunction.GetFileName(FileUpload1.FileName);
                    LorvobexFunction.FolderCreat(fileName);
                    FileUpload1.SaveAs(Server.MapPath(fileName));
                    FileUpload1.Dispose();

                    // The thumbnail keeps the original's name in the /user_face/ folder. For
                    // example, /upfile/user_face_original/b.png becomes /upfile/user_face/b.png.
                    UserFace = fileName.Replace("/user_face_original/", "/user_face/");
                    LorvobexFunction.FolderCreat(UserFace);
                    LorvobexFunction.MakeThumbnail(fileName, UserFace, 180, 180, "XT");
                }
                catch
                {
                }
            }

            // The user name is checked first and reported in Label1; a nickname clash is reported
            // in Label2. Each check returns, so at most one message shows.
            if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                    "select count(*) from [Lorvobex_Users] where [UserName]='" + _UserName + "'") > 0)
            {
                Label1.Text = "对不起，帐号/昵称重复！";
                return;
            }

            if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                    "select count(*) from [Lorvobex_Users] where [NickName]='" + _NickName + "'") > 0)
            {
                Label2.Text = "对不起，帐号/昵称重复！";
                return;
            }

            // DateTime.Now fills both AddTime and LoginTime and is turned into text by string
            // concatenation, so it follows the server's current culture format. The numeric
            // counters are sent as quoted strings.
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text,
                "insert into [Lorvobex_Users](" +
                    "[IsLocked],[UserType],[UserName],[NickName],[UserPass],[UserFace],[UserSign],[AddTime]," +
                    "[LoginIP],[LoginTime],[PostCount],[ViewCount],[IsExpert],[VisitDir],[VisitUrl]" +
                ") values(" +
                    "" + IsLocked + "," + _UserType + ",'" + _UserName + "','" + _NickName + "','" + UserPass + "','" + UserFace + "','" + _UserSign + "','" + DateTime.Now + "'," +
                    "'" + LorvobexFunction.GetClientIP() + "','" + DateTime.Now + "','" + PostCount + "','" + ViewCount + "','" + IsExpert + "','" + VisitDir + "','" + VisitUrl + "'" +
                 ")");

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"用户添加\"操作成功！\\n');window.location.href='UserShow.aspx';</script>");
        }
    }
}
