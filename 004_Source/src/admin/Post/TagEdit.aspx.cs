/*
 * Edits one tag. On first load it reads the tag by numeric TagID and shows its name, keywords,
 * description and link, with a title link back to the tag list at the same page. Saving filters
 * every field, normalizes keyword separators and cuts each field to its limit. It then requires a
 * name longer than one character and refuses a name another tag already uses. Only then does it
 * update the row and return to the list with an alert.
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
    public partial class admin_Post_TagEdit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both calls run on every request, including postbacks, before the tag is read.
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            if (!IsPostBack)
            {
                int TagID = LorvobexFunction.RequestIsNumber("TagID");
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Tags] where [TagID]=" + TagID);
                if (dr.Read())
                {
                    TagName.Text = LorvobexFunction.OutputText(dr["TagName"].ToString());
                    Keywords.Text = LorvobexFunction.OutputText(dr["Keywords"].ToString());
                    Description.Text = LorvobexFunction.OutputText(dr["Description"].ToString());
                    LinkUrl.Text = LorvobexFunction.OutputText(dr["LinkUrl"].ToString());
                }
                dr.Close();
                dr.Dispose();
                // The page number only feeds the back link; a non-numeric value throws in
                // Convert.ToInt32.
                int page = 1;
                if (Request["Page"] != null)
                {
                    page = Convert.ToInt32(Request["Page"].ToString());
                }
                ftitle.InnerHtml = "编辑标签&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('TagShow.aspx?page=" + page + "');\" >返回管理</a>";
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int TagID = LorvobexFunction.RequestIsNumber("TagID");
            string TagName = LorvobexFunction.InputText(this.TagName.Text.ToString());
            string Keywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string Description = LorvobexFunction.InputText(this.Description.Text.ToString());
            string LinkUrl = LorvobexFunction.InputText(this.LinkUrl.Text.ToString());

            // Full-width commas, enumeration commas and pipes become ASCII commas before the 100
            // cut, so "a、b|c" is stored as "a,b,c".
            Keywords = Keywords.Replace("，", ",").Replace("、", ",").Replace("|", ",");
            // Name, keywords and description use stringCutDb with limits 32, 100 and 200. The link
            // uses stringCut with 100.
            TagName = LorvobexFunction.stringCutDb(TagName, 32);
            Keywords = LorvobexFunction.stringCutDb(Keywords, 100);
            Description = LorvobexFunction.stringCutDb(Description, 200);
            LinkUrl = LorvobexFunction.stringCut(LinkUrl, 100);
            // The length is checked after filtering and cutting, so a name that is empty or one
            // character long after InputText goes to the failure message.
            if (TagName.Length > 1)
            {
                // The tag's own TagID is excluded, so keeping the same name is allowed; any other
                // tag with an equal name blocks the save.
                if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Tags] where [TagID]<>" + TagID + " and [TagName]='" + TagName + "'", null) > 0)
                {
                    Label1.Text = "名称已经存在！";
                    return;
                }
                string sSQL = "update [Lorvobex_Tags] set [TagName]='" + TagName + "',[Keywords]='" + Keywords + "',[Description]='" + Description + "',[LinkUrl]='" + LinkUrl + "'  where [TagID]=" + TagID;
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sSQL);
                // The page is read again here because it was not kept from the first load; the
                // redirect returns to the same list page.
                int page = 1;
                if (Request["Page"] != null)
                {
                    page = Convert.ToInt32(Request["Page"].ToString());
                }
                Response.Write("<script language='javascript'>alert('" + "\\n提示：\\n\\n恭喜您，\"编辑标签\"操作成功！\\n" + "');window.location.href='TagShow.aspx?page=" + page + "';</script>");
            }
            else
            {
                Label1.Text = "标签不复合要求！";
            }

        }
    }
}
