/*
 * Admin page that edits the single info entry of one column, chosen by the numeric ColumnID
 * request value. On first load it puts the column name in the heading and fills the form from the
 * Lorvobex_Info row with the highest InfoID for that column, keeping that InfoID in a field. If
 * there is no such row, the title defaults to the column name. On submit, an InfoID of 0 inserts a
 * new row and regenerates both the info page and the full HTML set; any other InfoID updates that
 * row and regenerates only its page.
 */
using System;
using System.Data.SqlClient;

namespace Lorvobex.CMS
{
    public partial class admin_Info_InfoPage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both calls run on every request, postbacks included, before any data is read.
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            // Filling only on first load keeps the values posted back by the form from being
            // overwritten before Button1_Click reads them.
            if (!IsPostBack)
            {
                //填充专栏到编辑页面
                int ColumnID = LorvobexFunction.RequestIsNumber("ColumnID");
                // If no column matches, ExecuteScalar returns null, and the heading below then
                // starts with just the link.
                string titleStr = (string)LorvobexSqlHelper.ExecuteScalar("select [ColumnName] from [Lorvobex_Column] where [ColumnID]=" + ColumnID);
                pTitle.InnerHtml = titleStr + "<a href=\"javascript:igoto();\" onclick=\"javascript:iurl('InfoIndex.aspx');return false;\">返回上一级▲</a>";

                //读出新闻
                SqlDataReader inforeader = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Info] where [ColumnID]=" + ColumnID + " order by [InfoID] DESC");
                // Only the first row is read, and with descending order that is the row with the
                // highest InfoID in the column.
                if (inforeader.Read())
                {
                    Title.Text = LorvobexFunction.OutputText(inforeader["Title"].ToString());
                    Content.Text = LorvobexFunction.OutputText(inforeader["Content"].ToString());
                    Keywords.Text = LorvobexFunction.OutputText(inforeader["Keywords"].ToString());
                    Description.Text = LorvobexFunction.OutputText(inforeader["Description"].ToString());
                    InfoID.Text = inforeader["InfoID"].ToString();
                }
                else
                {
                    Title.Text = titleStr;
                }
                // Closing the reader also closes its connection, because ExecuteReader opened it
                // with CloseConnection.
                inforeader.Close();
                inforeader.Dispose();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int ColumnID = LorvobexFunction.RequestIsNumber("ColumnID");
            // This is the value stored in the field on load, and it decides below between insert
            // and update.
            int InfoID = Convert.ToInt32(this.InfoID.Text.ToString());
            string Title = LorvobexFunction.InputText(this.Title.Text.ToString());
            string Content = LorvobexFunction.InputText(this.Content.Text.ToString());
            string Keywords = LorvobexFunction.InputText(this.Keywords.Text.ToString());
            string Description = LorvobexFunction.InputText(this.Description.Text.ToString());

            // Title is cut to 80, keywords to 100 and description to 200, as stringCutDb counts
            // them; Content is stored uncut.
            Title = LorvobexFunction.stringCutDb(Title, 80);  //标题截取
            Keywords = LorvobexFunction.stringCutDb(Keywords, 100);  //关键词
            Description = LorvobexFunction.stringCutDb(Description, 200);  //概要

            if (InfoID==0)
            {
                // ColumnID is joined into the text while the fields go in as parameters; VisitFile
                // and VisitUrl start empty, and PubTime and AddTime each get DateTime.Now as a
                // string.
                String sql = "insert into [Lorvobex_Info]([ColumnID],[Title],[Content],[PubTime],[AddTime],[Keywords],[Description],[VisitFile],[VisitUrl]) values(" + ColumnID + ",@Title,@Content,@PubTime,@AddTime,@Keywords,@Description,'','')";
                LorvobexSqlHelper.ExecuteNonQuery(sql,
                    new SqlParameter("@Title", Title),
                    new SqlParameter("@Content", Content),
                    new SqlParameter("@PubTime", DateTime.Now.ToString()),
                    new SqlParameter("@AddTime", DateTime.Now.ToString()),
                    new SqlParameter("@Keywords", Keywords),
                    new SqlParameter("@Description", Description));
                // HtmlInfo gets 0 here rather than the new row's id, which the insert does not
                // read back.
                LorvobexHtml.HtmlInfo(0);
                LorvobexHtml.gHtmlAll("InfoIndex.aspx");
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，单页更新成功！\\n');window.location.href='InfoIndex.aspx';</script>");
            }
            else
            {
                // The update leaves ColumnID, both times and the visit fields unchanged.
                String sql = "update [Lorvobex_Info]  set [Title]=@Title,[Content]=@Content,[Keywords]=@Keywords,[Description]=@Description where [InfoID]=" + InfoID;
                LorvobexSqlHelper.ExecuteNonQuery(sql,
                    new SqlParameter("@Title", Title),
                    new SqlParameter("@Content", Content),
                    new SqlParameter("@Keywords", Keywords),
                    new SqlParameter("@Description", Description));
                LorvobexHtml.HtmlInfo(InfoID);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，单页更新成功！\\n');window.location.href='InfoIndex.aspx';</script>");
            }
        }
    }
}
