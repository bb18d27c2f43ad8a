/*
 * Edits the title, content, keywords and description of one Lorvobex_Topics row, chosen by the
 * TopicID request value. Page_Load fills the form on the first GET. Button1_Click rebuilds Intro
 * from the content and fills empty keywords and description automatically. It then updates the row
 * and sends the browser back to the TopicShow.aspx list page it came from.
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
    public partial class admin_Group_TopicModify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();
            if (!IsPostBack)
            {
                int TopicID = LorvobexFunction.RequestIsNumber("TopicID");
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Topics] where [TopicID]=" + TopicID, null);
                if (sdr.Read())
                {
                    Title.Text = LorvobexFunction.OutputText(sdr["Title"].ToString());
                    Content.Text = LorvobexFunction.OutputText(sdr["Content"].ToString());
                    Keywords.Text = LorvobexFunction.OutputText(sdr["Keywords"].ToString());
                    Description.Text = LorvobexFunction.OutputText(sdr["Description"].ToString());
                }
                sdr.Close();
                sdr.Dispose();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The list page number is read from the request so the final redirect returns to the
            // same page of TopicShow.aspx. It defaults to 1.
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            int TopicID = LorvobexFunction.RequestIsNumber("TopicID");
            string Title = LorvobexFunction.InputText(this.Title.Text.ToString());
            string Intro = "";
            string Content = LorvobexFunction.InputText(this.Content.Text.ToString());
            Title = LorvobexFunction.stringCutDb(Title, 80);
            // Intro is always regenerated from the content, with HTML removed and cut to 200, so
            // this form has no field for it.
            Intro = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(Content), 200);
            string Keywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string Description = LorvobexFunction.InputText(this.Description.Text.ToString());
            // An empty Keywords is filled by LorvobexAuto.ExtTags from the content. An empty
            // Description is filled with the HTML-free content cut to 200. Values the user entered
            // are kept.
            if (string.Compare(Keywords,"") == 0)
            {
                Keywords = LorvobexAuto.ExtTags(Content);
            }
            if (string.Compare(Description, "") == 0)
            {
                Description = LorvobexFunction.stringCutDb(LorvobexFunction.HTMLRemove(Content), 200);
            }
            // Comma normalizing and the cut to 100 run after the automatic fill, so generated
            // keywords are limited too.
            Keywords = Keywords.Replace("，", ",").Replace("、", ",");
            Keywords = LorvobexFunction.stringCutDb(Keywords, 100);
            Description = LorvobexFunction.stringCutDb(Description, 200);
            string sqlStr;
            sqlStr = "update  [Lorvobex_Topics] set [Title]='" + Title + "',[Intro]='" + Intro + "',[Content]='" + Content + "',[Keywords]='" + Keywords + "',[Description]='" + Description + "' where [TopicID]=" + TopicID;
            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sqlStr, null);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，帖子修改成功！\\n');window.location.href='TopicShow.aspx?page=" + Page + "';</script>");
        }
    }
}
