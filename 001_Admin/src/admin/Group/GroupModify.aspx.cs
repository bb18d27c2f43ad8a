/*
 * Edits one row of Lorvobex_Groups, chosen by the GroupID request value. On the first GET,
 * Page_Load reads the row and fills the form, and the OldGroupIcon label carries the current icon
 * path into the postback. Button1_Click reads the form and can replace the icon file. It
 * normalizes and truncates the text fields, rejects a name used by another group, writes
 * everything back in one update and sends a script that alerts and moves to GroupShow.aspx.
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

namespace Lorvobex.Group
{
    public partial class admin_Group_GroupModify : System.Web.UI.Page
    {

        /// <summary>
        /// Fills the controls only when the request is not a postback, so values the user typed are
        /// not replaced by the stored ones on submit.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            if (!IsPostBack)
            {
                int GroupID = LorvobexFunction.RequestIsNumber("GroupID");
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Groups] where [GroupID]=" + GroupID, null);
                // If no row matches, the controls stay empty and the reader is still closed.
                if (sdr.Read())
                {
                    GroupName.Text = LorvobexFunction.OutputText(sdr["GroupName"].ToString());
                    TopicLimit.SelectedValue = sdr["TopicLimit"].ToString();
                    PostLimit.SelectedValue = sdr["PostLimit"].ToString();
                    OldGroupIcon.Text = sdr["GroupIcon"].ToString();
                    // Tags go through LorvobexGroup.TagsNW for display here, and Button1_Click
                    // runs them through TagsWN before saving, so the two calls are paired.
                    GroupTags.Text = LorvobexFunction.OutputText(LorvobexGroup.TagsNW(sdr["GroupTags"].ToString()));
                    GroupIntro.Text = LorvobexFunction.OutputText(sdr["GroupIntro"].ToString());
                    Keywords.Text = LorvobexFunction.OutputText(sdr["Keywords"].ToString());
                    Description.Text = LorvobexFunction.OutputText(sdr["Description"].ToString());
                }
                sdr.Close();
                sdr.Dispose();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int GroupID = LorvobexFunction.RequestIsNumber("GroupID");
            string GroupName = LorvobexFunction.InputText(this.GroupName.Text.ToString());
            int TopicLimit = Convert.ToInt32(this.TopicLimit.SelectedValue.ToString());
            int PostLimit = Convert.ToInt32(this.PostLimit.SelectedValue.ToString());
            string GroupIcon = "";
            string OldGroupIcon = this.OldGroupIcon.Text.ToString();
            string GroupTags = LorvobexFunction.InputText(this.GroupTags.Text.ToString());
            string GroupIntro = LorvobexFunction.InputText(this.GroupIntro.Text.ToString());
            string Keywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string Description = LorvobexFunction.InputText(this.Description.Text.ToString());
            // With an upload, the file name must pass IsImage before anything is written. Without
            // one, the stored path from OldGroupIcon is kept.
            if (FileUpload1.HasFile)
            {
                if (!LorvobexFunction.IsImage(FileUpload1.FileName))
                {
                    Label1.Text = "图标只能是图片";
                    return;
                }
                // The old icon is deleted only after the new file is saved. Any exception in these
                // steps shows a message and returns before the database is touched.
                try
                {
                    LorvobexFunction.FolderCreat("/upfile/group/");
                    GroupIcon = "/upfile/group/" + LorvobexFunction.GetFileName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(GroupIcon));
                    FileUpload1.Dispose();
                    LorvobexFunction.FileDelete(OldGroupIcon);
                }
                catch
                {
                    Label1.Text = "图标上传失败";
                    return;
                }
            }
            else
            {
                GroupIcon = OldGroupIcon;
            }
            // Ideographic and full-width commas become ASCII commas, e.g. "a、b，c" becomes "a,b,c".
            // This runs before truncation, so the limits apply to the final text.
            GroupTags = GroupTags.Replace("、", ",");
            GroupTags = GroupTags.Replace("，", ",");
            Keywords = Keywords.Replace("、", ",");
            Keywords = Keywords.Replace("，", ",");
            // Limits passed to stringCutDb: name 80, tags 100, intro 800, keywords 100,
            // description 200.
            GroupName = LorvobexFunction.stringCutDb(GroupName, 80);
            GroupTags = LorvobexFunction.stringCutDb(GroupTags, 100);
            GroupIntro = LorvobexFunction.stringCutDb(GroupIntro, 800);
            Keywords = LorvobexFunction.stringCutDb(Keywords, 100);
            Description = LorvobexFunction.stringCutDb(Description, 200);
            GroupTags = LorvobexGroup.TagsWN(GroupTags);
            // The duplicate check uses the already truncated name, the same value the update would
            // store. It excludes this GroupID, so saving without renaming passes.
            if (Convert.ToInt32(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Groups] where  [GroupName]='" + GroupName + "' and [GroupID]<>" + GroupID, null)) > 0)
            {
                Label1.Text = "名称重复";
                return;
            }
            else
            {
                string sqlStr;
                sqlStr = "update [Lorvobex_Groups] set [GroupName]='" + GroupName + "',[TopicLimit]='" + TopicLimit + "',[PostLimit]='" + PostLimit + "',[GroupIcon]='" + GroupIcon + "',[GroupTags]='" + GroupTags + "',[GroupIntro]='" + GroupIntro + "',[Keywords]='" + Keywords + "',[Description]='" + Description + "' where [GroupID]=" + GroupID;
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlStr, null);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"编辑小组\"操作成功！\\n');window.location.href='GroupShow.aspx';</script>");
            }
        }
    }
}
