/*
 * Edits a standalone page kept in the posts table. The alias check treats these as the rows with
 * CategoryID 0. On first load it fills the alias, the comment switch, and the title, content,
 * keywords and description, with keywords passed through TagsOutput. Saving filters every field
 * and fills in missing keywords and description from the content. It then normalizes keyword
 * separators, truncates each field, and converts the keywords with TagsInput. A duplicate alias
 * rejects the save. Otherwise the row is updated, AttUpdate runs, and the page HTML is
 * regenerated.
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
    public partial class admin_Post_PageEdit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            if (!IsPostBack)
            {
                int PostID = LorvobexFunction.RequestIsNumber("PostID");
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Posts] where [PostID]=" + PostID);
                if (dr.Read())
                {
                    this.VisitFile.Text = dr["VisitFile"].ToString();
                    // Only a stored 0 unchecks the box; any other value leaves the checked state
                    // from the markup.
                    if (Convert.ToInt32(dr["IsComment"].ToString()) == 0)
                    {
                        IsComment.Checked = false;
                    }

                    Title.Text = LorvobexFunction.OutputText(dr["Title"].ToString());
                    Content.Text = LorvobexFunction.OutputText(dr["Content"].ToString());
                    Keywords.Text = LorvobexFunction.OutputText(LorvobexBlog.TagsOutput(dr["Keywords"].ToString()));
                    Description.Text = LorvobexFunction.OutputText(dr["Description"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int PostID = LorvobexFunction.RequestIsNumber("PostID");
            string Title = LorvobexFunction.InputText(this.Title.Text.ToString());
            string Content = LorvobexFunction.InputText(this.Content.Text.ToString());
            int IsComment = 0;
            if (this.IsComment.Checked)
            {
                IsComment = 1;
            }

            string Keywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string Description = LorvobexFunction.InputText(this.Description.Text.ToString());
            // The alias is trimmed before FileNameFilter, so surrounding spaces never reach the
            // filter or the database.
            string VisitFile = LorvobexFunction.FileNameFilter(this.VisitFile.Text.ToString().Trim());

            // An empty keyword field is filled by ExtTags from the filtered content.
            if (string.Compare(Keywords, "") == 0)
            {
                Keywords = LorvobexAuto.ExtTags(Content);
            }

            if (string.Compare(Description, "") == 0)
            {
                // An empty description becomes the content with HTML removed, cut to 200.
                Description = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(Content), 200);
            }

            // Full-width commas, enumeration commas and pipes all become ASCII commas, so
            // "a，b、c|d" becomes "a,b,c,d" before truncation and TagsInput.
            Keywords = Keywords.Replace("，", ",").Replace("、", ",").Replace("|", ",");

            Title = LorvobexFunction.stringCutDb(Title, 80);
            Keywords = LorvobexFunction.stringCutDb(Keywords, 100);
            Description = LorvobexFunction.stringCutDb(Description, 200);
            VisitFile = LorvobexFunction.stringCutDb(VisitFile, 80);
            // TagsInput runs after the 100 cut, so the limit applies to the comma list; on load
            // TagsOutput turns the stored form back for display.
            Keywords = LorvobexBlog.TagsInput(Keywords);
            // The current PostID is excluded, so saving a page with its own unchanged alias is not
            // a duplicate. The Chinese_PRC_CI_AI collation makes the comparison ignore case and
            // accents, so "About" and "about" clash. Only rows with CategoryID 0 are compared.
            if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where [PostID]<>" + PostID + " and [CategoryID]=0 and [VisitFile]='" + VisitFile + "' collate Chinese_PRC_CI_AI", null) > 0)
            {
                Label1.Text = "别名重复，请重新输入别名";
                return;
            }
            string sSQL = "update [Lorvobex_Posts] set [Title]='" + Title + "',[Content]='" + Content + "',[IsComment]=" + IsComment + ",[Keywords]='" + Keywords + "',[Description]='" + Description + "',[UpdateTime]='" + DateTime.Now + "',[VisitFile]='" + VisitFile + "' where [PostID]=" + PostID;
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sSQL);
            // AttUpdate and HtmlPost run only after the update succeeds, so both see the saved
            // title, content and alias.
            LorvobexBlog.AttUpdate();
            LorvobexHtml.HtmlPost(PostID);
            Response.Write("<script language='javascript'>alert('" + "\\n提示：\\n\\n恭喜您，\"页面编辑\"操作成功！\\n" + "');window.location.href='PageShow.aspx';</script>");
        }
    }
}
