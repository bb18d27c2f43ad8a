/*
 * Builds the HTML fragments for the blog's admin pages and does a few maintenance writes, all as
 * static methods over SQL Server tables reached through LorvobexSqlHelper with
 * LorvobexSqlHelper.DbConnectionString. Each list builder follows the same path: it opens a
 * SqlDataReader, concatenates one table row per record, and adds action anchors. Those anchors
 * call the page's JavaScript helpers igoto, iurl and itip with query strings such as delID, Page,
 * IsTop, IsElite, IsAudit and Order. Paged lists end with a pager row from
 * LorvobexFunction.PageShow. Several methods read a tUser cookie and narrow their queries to that
 * user's rows when its tUserType is 7. TagsInput and TagsOutput convert between comma-separated
 * tag names and the braced tag-ID form stored with posts.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Lorvobex.Blog
{
    /// <summary>
    /// Every member is static. The empty public constructor gives an instance with no state, so
    /// callers use the methods directly on the type.
    /// </summary>
    public class LorvobexBlog
    {
        public LorvobexBlog()
        { }

        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 分类管理列表
        /// </summary>
        public static string CategoryList()
        {
            // Builds the category table in OrderID then CategoryID order. CategoryOrder searches
            // in the same order, so the up and down links move a row to the neighbour shown on
            // screen when OrderID values are distinct.
            string Html = "";
            try
            {
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">名称</td>";
                Html = Html + "<td class=\"stitle\">别名</td>";
                Html = Html + "<td class=\"stitle\">日记</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                // staRowCount numbers the rendered rows from 1, and staAllCount is the total
                // counted before reading. Comparing the two tells the first and last rows apart:
                // with 4 categories, row 1 gets a grey up label and row 4 a grey down label.
                int staRowCount = 0;
                // The count comes from ExecuteScalar, which returns the first column of the first
                // row; count(*) always yields one row, so the int cast has a value even for an
                // empty table.
                int staAllCount = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Categorys]", null);
                string strSql = "select * from [Lorvobex_Categorys]  order by  [OrderID],[CategoryID]";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    staRowCount = staRowCount + 1;
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    string strNav = "";
                    // An IsOnTop value of 1 adds a red navigation marker after the linked name.
                    // The same flag later decides which navigation toggle link is shown.
                    if (Convert.ToInt32(sdr["IsOnTop"].ToString()) == 1) { strNav = strNav + "&nbsp;&nbsp;<font color=\"#FF0000\">导航</font>"; }
                    Html = Html + "<td class=\"srow\" ><a href=\"" + sdr["VisitUrl"].ToString() + "\" target=\"_blank\">" + LorvobexFunction.OutputText(sdr["CategoryName"].ToString()) + strNav + "</a></td>";
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(sdr["CategoryDir"].ToString()) + "</td>";
                    // PostCount is written as stored. CountUpdate is the method in this class that
                    // recomputes it from the posts table.
                    Html = Html + "<td class=\"srow\" >" + sdr["PostCount"] + "&nbsp;篇</td>";

                    Html = Html + "<td class=\"srow\" >";
                    // Each action is an anchor whose onClick calls iurl or itip with a relative
                    // URL and returns false, so the browser does not follow the href itself. This
                    // link hands the category ID to generate.aspx with create=category.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('generate.aspx?create=category&cid=" + sdr["CategoryID"].ToString() + "');return false;\" >生成栏目</a>";
                    // Only categories with a CategoryID above 1 get a delete link that asks for
                    // confirmation through itip. CategoryID 1, or any lower ID, shows a grey
                    // unclickable label instead.
                    if (Convert.ToInt32(sdr["CategoryID"].ToString()) > 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该分类吗？','?delID=" + sdr["CategoryID"].ToString() + "');return false;\" >删除</a>"; }
                    else { Html = Html + "<font color=\"#999999\">删除</font>"; }
                    // The toggle sends the opposite of the current flag: a category already on top
                    // gets IsOnTop=0, any other gets IsOnTop=1.
                    if (Convert.ToInt32(sdr["IsOnTop"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?CategoryID=" + sdr["CategoryID"].ToString() + "&IsOnTop=0');return false;\" >取消导航</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?CategoryID=" + sdr["CategoryID"].ToString() + "&IsOnTop=1');return false;\" >加入导航</a>"; }
                    // The first rendered row has no row above it, so it shows a grey up label
                    // rather than an Order=up link.
                    if (staRowCount != 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?CategoryID=" + sdr["CategoryID"].ToString() + "&Order=up');return false;\" >上移&uarr;</a>"; }
                    else { Html = Html + "<font color=\"#999999\">上移&uarr;</font>"; }
                    // The last row is known because staRowCount has reached the total read before
                    // the loop. It shows a grey down label rather than an Order=down link.
                    if (staRowCount != staAllCount) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?CategoryID=" + sdr["CategoryID"].ToString() + "&Order=down');return false;\" >下移&darr;</a>"; }
                    else { Html = Html + "<font color=\"#999999\">下移&darr;</font>"; }
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('CategoryEdit.aspx?CategoryID=" + sdr["CategoryID"].ToString() + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                // The reader is closed only after every row has been appended; the table closes
                // after it.
                sdr.Close(); sdr.Dispose();
                Html = Html + "</table>\r\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D01<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }

            // When an exception occurs, the catch writes D01 and the exception message and calls
            // Response.End, which ends the ASP.NET request by throwing. So this return is reached
            // only when the table was built without error.
            return Html;
        }


        /// <summary>
        /// 管理 - 分类管理排序
        /// </summary>
        public static void CategoryOrder(string mOrder, int yindexID)
        {
            // Swaps the OrderID of the chosen category with that of its neighbour: for down, the
            // first row with a larger OrderID; for up, the last row with a smaller one. This first
            // lookup sits outside any try. An unknown yindexID gives a null scalar, and the int
            // cast of that null throws to the caller.
            int renum1 = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Lorvobex_Categorys] where [CategoryID]=" + yindexID + "", null);
            // renum2 and rID stay 0 unless a neighbour is found; the check after the search
            // depends on that default.
            int renum2 = 0; int rID = 0;
            // Only an mOrder exactly equal to "down" (case-sensitive compare) moves the row down.
            // Any other value, including null or an empty string, is treated as up.
            if (String.Compare(mOrder, "down") == 0)
            { try { rID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [CategoryID] from [Lorvobex_Categorys] where  [OrderID]>" + renum1 + " order by [OrderID],[CategoryID]", null); renum2 = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Lorvobex_Categorys] where  [OrderID]>" + renum1 + " order by [OrderID],[CategoryID]", null); } catch { } }
            else { try { rID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [CategoryID] from [Lorvobex_Categorys] where  [OrderID]<" + renum1 + " order by [OrderID] DESC,[CategoryID] DESC", null); renum2 = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Lorvobex_Categorys] where  [OrderID]<" + renum1 + " order by [OrderID] DESC,[CategoryID] DESC", null); } catch { } }
            // The swap runs only when a neighbour was found. A neighbour whose own OrderID is 0
            // looks the same as none, so nothing moves.
            if (renum2 != 0)
            {
                // Continuing the example, the moved category takes OrderID 7 and then category 3
                // takes 5. The two updates are separate statements run one after the other.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Categorys] set [OrderID]=" + renum2 + " where [CategoryID]=" + yindexID, null);
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Categorys] set [OrderID]=" + renum1 + " where [CategoryID]=" + rID, null);
            }
        }


        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 日记文章列表
        /// </summary>
        public static string PostList(int currentPage)
        {
            // Lists posts 10 per page, newest PostID first. Rows with CategoryID 0 are left out;
            // PageList shows those rows as standalone pages.
            string Html = "";
            try
            {
                int nid = 0; int nType = 0;
                // Without a tUser cookie, nid and nType stay 0 and the unrestricted branch is
                // used. A cookie that lacks tUserID or tUserType, or holds non-numeric text, makes
                // this line throw into the catch.
                if (HttpContext.Current.Request.Cookies["tUser"] != null) { nid = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString()); nType = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserType"].ToString()); }
                // sPageBar is the page size. It feeds the page count, the TOP of the outer query
                // and the number of rows skipped.
                int sPageBar = 10;
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">分类</td>";
                Html = Html + "<td class=\"stitle\">作者</td>";
                Html = Html + "<td class=\"stitle\">标题</td>";
                Html = Html + "<td class=\"stitle\">评论</td>";
                Html = Html + "<td class=\"stitle\">时间</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                int sContPage = 0;
                string strSql = "";
                // When tUserType is 7, both the count and the page query add UserID equal to the
                // cookie's tUserID, so only that user's posts are counted and listed.
                if (nType == 7)
                {
                    // The page count is the ceiling of rows over sPageBar, from integer division
                    // after adding sPageBar - 1. For example, 25 matching posts give (25 + 9) / 10
                    // = 3 pages, and 0 posts give 0.
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where [UserID]=" + nid + " and [CategoryID]<>0", null) + sPageBar - 1) / sPageBar;
                    // Paging uses NOT IN to skip the newest sPageBar * (currentPage - 1) PostIDs
                    // and then takes the next 10. Page 3 skips 20 and shows rows 21 to 30; page 1
                    // uses TOP 0 and skips nothing. The inner and outer queries need the same
                    // filter and ordering for pages to line up.
                    strSql = "select top " + sPageBar + " * from [Lorvobex_Posts] where [UserID]=" + nid + " and   [CategoryID]<>0 and  ([PostID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [PostID] from [Lorvobex_Posts] where [UserID]=" + nid + " and  [CategoryID]<>0  ORDER BY [PostID] DESC)) ORDER BY  [PostID] DESC";
                }
                else
                {
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where [CategoryID]<>0", null) + sPageBar - 1) / sPageBar;
                    strSql = "select top " + sPageBar + " * from [Lorvobex_Posts] where  [CategoryID]<>0 and  ([PostID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [PostID] from [Lorvobex_Posts] where [CategoryID]<>0  ORDER BY [PostID] DESC)) ORDER BY  [PostID] DESC";
                }
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    // These red placeholders remain when the lookups below find no category or no
                    // user for the post.
                    string ssCategory = "<font color=\"#FF0000\">未知</font>";
                    string ssAuthor = "<font color=\"#FF0000\">未知</font>";
                    // Each post row runs two more lookups, one for the category name and one for
                    // the author's NickName, read with their own readers. Each lookup reader is
                    // closed straight after its single Read.
                    SqlDataReader sdr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT [CategoryName] FROM [Lorvobex_Categorys] where [CategoryID]=" + Convert.ToInt32(sdr["CategoryID"].ToString()), null);
                    if (sdr2.Read()) { ssCategory = sdr2["CategoryName"].ToString(); }
                    sdr2.Close(); sdr2.Dispose();
                    SqlDataReader sdr3 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT [NickName] FROM [Lorvobex_Users] where [UserID]=" + Convert.ToInt32(sdr["UserID"].ToString()), null);
                    if (sdr3.Read()) { ssAuthor = sdr3["NickName"].ToString(); }
                    sdr3.Close(); sdr3.Dispose();

                    // The category and author text, placeholder or real, both go through
                    // OutputText before being placed in the cell.
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(ssCategory) + "</td>";
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(ssAuthor) + "</td>";
                    string strTop = "";
                    // IsTop and IsElite add red and purple markers that go in front of the title
                    // text.
                    if (Convert.ToInt32(sdr["IsTop"].ToString()) == 1) { strTop = strTop + "<font color=\"#FF0000\">顶</font>"; }
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { strTop = strTop + "<font color=\"#9900FF\">荐</font>"; }
                    // A post with IsAudit 1 gets a [待审] marker and no link in its title cell.
                    // Other posts link to VisitUrl in a new window, with the full title as tooltip
                    // and the visible title shortened by stringCut to 46.
                    if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1)
                    {
                        Html = Html + "<td class=\"srow\" >" + strTop + "<font color=\"#FF0000\">[待审]</font>" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["Title"].ToString()), 46) + "</td>";
                    }
                    else
                    {
                        Html = Html + "<td class=\"srow\" ><a href=\"" + sdr["VisitUrl"].ToString() + "\" target=\"_blank\" title=\"" + LorvobexFunction.OutputText(sdr["Title"].ToString()) + "\">" + strTop + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["Title"].ToString()), 46) + "</a></td>";
                    }
                    Html = Html + "<td class=\"srow\" >" + sdr["CommentCount"].ToString() + "&nbsp;条</td>";
                    // The tooltip uses the format "hh", a 12-hour hour with no AM/PM marker, so a
                    // 14:05 post shows 02:05 there; the cell itself shows only the date.
                    Html = Html + "<td class=\"srow\" title=\"时间：" + Convert.ToDateTime(sdr["AddTime"].ToString()).ToString("yyyy-MM-dd hh:mm:ss") + "\" >" + Convert.ToDateTime(sdr["AddTime"].ToString()).ToString("yyyy-MM-dd") + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    // A type 7 user gets only delete and edit. Every other type also gets the top
                    // and recommend toggles, plus an audit toggle when LorvobexHtml.gPostAudit is
                    // 1. Each link carries Page so the list can come back to the same page.
                    if (nType == 7)
                    {
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该文章？','?Page=" + currentPage + "&delID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('PostEdit.aspx?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >编辑</a>";
                    }
                    else
                    {
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该文章？','?Page=" + currentPage + "&delID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                        // Each toggle sends the opposite of the current flag. A post already on
                        // top gets a 取消 link with IsTop=0; any other post gets 置顶 with IsTop=1.
                        if (Convert.ToInt32(sdr["IsTop"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsTop=0');\" >取消</a>"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsTop=1');\" >置顶</a>"; }
                        if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsElite=0');return false;\" >取消</a>"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsElite=1');return false;\" >推荐</a>"; }
                        if (LorvobexHtml.gPostAudit == 1)
                        {
                            // IsAudit 1 marks a post as waiting, so the link offered is 通过 with
                            // IsAudit=0. A post already passed gets 拒绝 with IsAudit=1.
                            if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=0');return false;\" >通过</a>"; }
                            else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=1');return false;\" >拒绝</a>"; }
                        }
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('PostEdit.aspx?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >编辑</a>";
                    }
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                // The pager row spans all 6 columns of the header.
                Html = Html + "<td colspan=\"6\" class=\"spage\">";
                // PageShow receives the base "?", the page count computed before the query and the
                // current page.
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\r\n";

            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D02<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }


        /// <summary>
        /// 管理 - 日记文章分类列表
        /// </summary>
        public static string CategoryDrop(int mCategoryID)
        {
            // Builds a select named CategoryID that lists every category in display order. The
            // option whose ID equals mCategoryID is marked selected; when none matches, nothing is
            // marked and the browser shows the first option. Names are written as read from the
            // table, without OutputText.
            string Html = "";
            try
            {
                Html = Html + "<select name=\"CategoryID\" id=\"CategoryID\" class=\"swa\">\r\n";
                string strCommand = "select * from [Lorvobex_Categorys]  order by  [OrderID],[CategoryID]";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strCommand, null);
                while (sdr.Read())
                {
                    if (Convert.ToInt32(sdr["CategoryID"].ToString()) == mCategoryID)
                    {
                        Html = Html + "<option value=\"" + sdr["CategoryID"].ToString() + "\"  selected=\"selected\">" + sdr["CategoryName"].ToString() + "</option>\r\n";
                    }
                    else
                    {
                        Html = Html + "<option value=\"" + sdr["CategoryID"].ToString() + "\">" + sdr["CategoryName"].ToString() + "</option>\r\n";
                    }
                }
                sdr.Close(); sdr.Dispose();
                Html = Html + "</select>\r\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D03<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }

            return Html;
        }


        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 附件管理列表
        /// </summary>
        public static string AttList(int currentPage)
        {
            // Lists attachments 10 per page, newest AttID first, with the same ceiling page count
            // and NOT IN paging as PostList. A type 7 user sees only rows with their own UserID.
            string Html = "";
            try
            {
                int nid = 0; int nType = 0;
                if (HttpContext.Current.Request.Cookies["tUser"] != null) { nid = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString()); nType = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserType"].ToString()); }
                int sPageBar = 10;
                int sContPage = 0;
                string strSql = "";
                if (nType == 7)
                {
                    // Example: 11 attachments for the user give (11 + 9) / 10 = 2 pages, and page
                    // 2 skips the newest 10 and shows the oldest one.
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Attachments] where  [UserID]=" + nid, null) + sPageBar - 1) / sPageBar;
                    strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Attachments] WHERE  [UserID]=" + nid + " and  [AttID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [AttID] FROM [Lorvobex_Attachments] where  [UserID]=" + nid + "  ORDER BY [AttID] DESC) ORDER BY  [AttID] DESC";
                }
                else
                {
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Attachments]", null) + sPageBar - 1) / sPageBar;
                    strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Attachments] WHERE [AttID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [AttID] FROM [Lorvobex_Attachments] ORDER BY [AttID] DESC) ORDER BY  [AttID] DESC";
                }
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\" >文件名</td>";
                Html = Html + "<td class=\"stitle\" >大小</td>";
                Html = Html + "<td class=\"stitle\" >时间</td>";
                Html = Html + "<td class=\"stitle\" >操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    // The icon name is the text after the last dot of AttPath. For
                    // "files/a.tar.gz", LastIndexOf gives 11 and Length is 14, so Substring(12, 2)
                    // yields "gz" and the icon is gz.png. A path with no dot gives index -1, so
                    // the whole path becomes the icon name.
                    Html = Html + "<td class=\"srow\"><img src=\"../skin/fileico/" + sdr["AttPath"].ToString().Substring(sdr["AttPath"].ToString().LastIndexOf(".") + 1, Convert.ToInt32(sdr["AttPath"].ToString().Length) - 1 - Convert.ToInt32(sdr["AttPath"].ToString().LastIndexOf("."))) + ".png\" width=\"16\" height=\"16\" />&nbsp;&nbsp;" + sdr["AttName"].ToString() + "</td>";
                    // AttSize is converted to a double and formatted by FeileSizeFormat. A
                    // non-numeric value makes the conversion throw into the catch.
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.FeileSizeFormat(Convert.ToDouble(sdr["AttSize"].ToString())) + "</td>\n";
                    // The full timestamp uses the 12-hour "hh" hour without an AM/PM marker.
                    Html = Html + "<td class=\"srow\">" + Convert.ToDateTime(sdr["AddTime"].ToString()).ToString("yyyy-MM-dd hh:mm:ss") + "</td>\n";
                    Html = Html + "<td class=\"srow\" >";
                    // The delete link confirms through itip and passes Page, so the list can
                    // return to the same page after removal.
                    Html = Html + "<a href=\"javascript:iurl();\" onClick=\"javascript:itip('确定要删除该附件吗？','?Page=" + currentPage + "&delID=" + sdr["AttID"].ToString() + "');return false;\" >删除</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close(); sdr.Dispose();
                Html = Html + "<tr>";
                Html = Html + "<td colspan=\"4\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D04<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }


        /// <summary>
        /// 管理 - 附件管理更新
        /// </summary>
        public static void AttUpdate()
        {
            try
            {
                // Binds uploads not yet tied to a post (PostID 0) to the current user's newest
                // post. It must run after that post is inserted, because the highest PostID of the
                // user is taken as the target. Without a tUser cookie, nid defaults to 1.
                int nid = 1;
                if (HttpContext.Current.Request.Cookies["tUser"] != null) { nid = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString()); }
                // If the user has no posts, the scalar is null, the int cast throws, and the catch
                // reports D05 and ends the response. Example: for user 4 whose newest post is 120,
                // every attachment with UserID 4 and PostID 0 gets PostID 120.
                int sLastID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select top 1 [PostID] from [Lorvobex_Posts] where [UserID]=" + nid + " order by [PostID] DESC", null);
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Attachments] set [PostID]=" + sLastID + " where [UserID]=" + nid + " and [PostID]=0", null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D05<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }


        /// <summary>
        /// 管理 - 附件管理删除
        /// </summary>
        public static void AttDel(int mAttID)
        {
            try
            {
                // Reads the attachment row first because the file path is stored only there. Its
                // file is removed through FileDelete before the row is deleted.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Attachments] where [AttID]=" + mAttID, null);
                // An unknown mAttID skips the file step. The delete below then matches no rows and
                // nothing else changes.
                if (sdr.Read())
                {
                    LorvobexFunction.FileDelete(sdr["AttPath"].ToString());
                }
                sdr.Close();
                sdr.Dispose();
                // The row is deleted only after the reader is closed, so the file path has already
                // been used by this point.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Attachments] where [AttID]=" + mAttID, null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D06<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }


        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 标签管理列表
        /// </summary>
        public static string TagList(int currentPage)
        {
            string Html = "";
            try
            {
                // Lists tags 10 per page, newest TagID first, for every user, with the same
                // ceiling page count as the other lists. For example, 31 tags give (31 + 9) / 10 =
                // 4 pages.
                int sPageBar = 10;
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Tags]", null) + sPageBar - 1) / sPageBar;
                // Paging skips the newest sPageBar * (currentPage - 1) TagIDs through NOT IN. Page
                // 2 skips 10 and shows the next 10.
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Tags] WHERE [TagID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [TagID] FROM [Lorvobex_Tags] ORDER BY [TagID] DESC) ORDER BY  [TagID] DESC";
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\" >编号</td>";
                Html = Html + "<td class=\"stitle\" >名称</td>";
                Html = Html + "<td class=\"stitle\" >外链</td>";
                Html = Html + "<td class=\"stitle\" >使用/检索</td>";
                Html = Html + "<td class=\"stitle\" >操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    Html = Html + "<td class=\"srow\">" + sdr["TagID"].ToString() + "</td>\n";
                    string Tjian = "";
                    // The purple 荐 marker for a tag with IsElite 1 is built once and appended to
                    // both the name cell and the link cell.
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Tjian = Tjian + "&nbsp;&nbsp;<font color=\"#9900FF\">荐</font>"; }
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["TagName"].ToString()) + Tjian + "</td>";
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["LinkUrl"].ToString()) + Tjian + "</td>";
                    // Shows UseCount and ViewCount separated by a slash; for example, 12/340 means
                    // 12 uses and 340 views.
                    Html = Html + "<td class=\"srow\">" + sdr["UseCount"].ToString() + "/" + sdr["ViewCount"].ToString() + "</td>\n";
                    Html = Html + "<td class=\"srow\" >";
                    Html = Html + "<a href=\"javascript:iurl();\" onClick=\"javascript:itip('确定要删除该标签词吗？','?Page=" + currentPage + "&delID=" + sdr["TagID"].ToString() + "');return false;\" >删除</a>";
                    // The recommend toggle sends the opposite of IsElite along with Page and
                    // TagID.
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&TagID=" + sdr["TagID"].ToString() + "&IsElite=0');return false;\" >取消推荐</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&TagID=" + sdr["TagID"].ToString() + "&IsElite=1');return false;\" >设为推荐</a>"; }
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TagEdit.aspx?Page=" + currentPage + "&TagID=" + sdr["TagID"].ToString() + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                Html = Html + "<td colspan=\"5\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D07<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }

            return Html;
        }


        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 饰件管理列表
        /// </summary>
        public static string LabelList()
        {
            // Lists every label in LabelID order on one page, with no paging.
            string Html = "";
            try
            {
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">类型</td>";
                Html = Html + "<td class=\"stitle\">名称</td>";
                Html = Html + "<td class=\"stitle\">饰件</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                string strCommand = "SELECT  * FROM [Lorvobex_Labels]  ORDER BY  [LabelID]";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strCommand, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    // A row with IsSystem 1 is labelled 系统, and its delete action below is a grey
                    // label. Every other value is labelled 用户 and gets a working delete link.
                    if (Convert.ToInt32(sdr["IsSystem"].ToString()) == 1) { Html = Html + "<td class=\"srow\" >系统</td>"; }
                    else { Html = Html + "<td class=\"srow\" >用户</td>"; }
                    // LabelTitle is written as read, without OutputText.
                    Html = Html + "<td class=\"srow\" >" + sdr["LabelTitle"] + "</td>";
                    // The third cell shows the placeholder form of the label, the LabelName
                    // wrapped as {label_ and }.
                    Html = Html + "<td class=\"srow\" >{label_" + sdr["LabelName"] + "}</td>";
                    Html = Html + "<td class=\"srow\" >";
                    if (Convert.ToInt32(sdr["IsSystem"].ToString()) == 0) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('你确定要删除该饰件吗？','?delID=" + sdr["LabelID"].ToString() + "');return false;\" >删除</a>"; }
                    else { Html = Html + "<font color=\"#999999\">删除</font>"; }
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('LabelEdit.aspx?LabelID=" + sdr["LabelID"].ToString() + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "</table>\r\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D08<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }

            return Html;
        }


        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 页面管理列表
        /// </summary>
        public static string PageList()
        {
            // Lists posts with CategoryID 0, the rows that PostList, PostSearch and CategoryDrop's
            // categories leave out. They appear in PostID order with no paging, each with a title
            // link, its VisitFile and delete and edit links.
            string Html = "";
            try
            {
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">名称</td>";
                Html = Html + "<td class=\"stitle\">别名</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                string strCommand = "select  * from [Lorvobex_Posts] where  [CategoryID]=0  ORDER BY  [PostID]";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strCommand, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    // The title is passed through OutputText and shortened by stringCut to 46
                    // before it is placed inside the VisitUrl link.
                    Html = Html + "<td class=\"srow\" ><a href=\"" + sdr["VisitUrl"].ToString() + "\" target=\"_blank\">" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["Title"].ToString()), 46) + "</a></td>";
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(sdr["VisitFile"].ToString()) + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该页面？','?delID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('PageEdit.aspx?PostID=" + sdr["PostID"].ToString() + "');return false;\" >编辑</a>";

                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "</table>\r\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D09<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }

            return Html;
        }


        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 评论管理列表
        /// </summary>
        public static string CommentList(int currentPage)
        {
            // Lists comments 10 per page, newest CommentID first, with the ceiling page count and
            // NOT IN paging used in the other lists.
            string Html = "";
            try
            {
                int nid = 0; int nType = 0;
                if (HttpContext.Current.Request.Cookies["tUser"] != null) { nid = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString()); nType = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserType"].ToString()); }
                int sPageBar = 10;
                int sContPage = 0;
                string strSql = "";
                if (nType == 7)
                {
                    // For a type 7 user, the count and both parts of the page query keep only
                    // comments whose PostID belongs to a post by the cookie's user, through the
                    // same IN subquery. A mismatch between them would misalign the page count and
                    // the rows.
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Comments] where [PostID] in (select [PostID] from [Lorvobex_Posts] where [UserID]=" + nid + ")", null) + sPageBar - 1) / sPageBar;
                    strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Comments] WHERE ( [PostID] in (select [PostID] from [Lorvobex_Posts] where [UserID]=" + nid + ")) and [CommentID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [CommentID] FROM [Lorvobex_Comments] where  [PostID] in (select [PostID] from [Lorvobex_Posts] where [UserID]=" + nid + ")  ORDER BY [CommentID] DESC) ORDER BY  [CommentID] DESC";
                }
                else
                {
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Comments]", null) + sPageBar - 1) / sPageBar;
                    strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Comments] WHERE [CommentID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [CommentID] FROM [Lorvobex_Comments] ORDER BY [CommentID] DESC) ORDER BY  [CommentID] DESC";
                }
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\" >昵称</td>";
                Html = Html + "<td class=\"stitle\" >内容</td>";
                Html = Html + "<td class=\"stitle\" >文章</td>";
                Html = Html + "<td class=\"stitle\" >时间</td>";
                Html = Html + "<td class=\"stitle\" >操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["NickName"].ToString()) + "</td>";
                    string Tjian = "";
                    // IsElite 1 appends a purple [荐] after the comment text.
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Tjian = Tjian + "&nbsp;&nbsp;<font color=\"#9900FF\">[荐]</font>"; }
                    string strAudit = "";
                    // IsAudit 1 puts a red [审] marker before the text.
                    if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1) { strAudit = "<font color=\"#FF0000\">[审]</font>"; }
                    string strReply = "";
                    // A non-empty ReplyContent adds an answered marker after the audit marker.
                    if (String.Compare(sdr["ReplyContent"].ToString(), "") != 0) { strReply = "<font color=\"#FF0000\">[已回复]</font>"; }
                    // The comment text is passed through OutputText and shortened by stringCut to
                    // 63.
                    Html = Html + "<td class=\"srow\">" + strAudit + strReply + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["Content"].ToString()), 63) + Tjian + "</td>\n";
                    // Looks up the commented post for its title and link. If the post no longer
                    // exists, the cell shows 文章丢失 in red instead.
                    SqlDataReader sdr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [PostID],[Title],[VisitUrl] from [Lorvobex_Posts] where [PostID]=" + Convert.ToInt32(sdr["PostID"].ToString()), null);
                    // The visible title is cut to 30 here, shorter than in the post lists, while
                    // the tooltip carries the full title.
                    if (sdr2.Read()) { Html = Html + "<td class=\"srow\" ><a href=\"" + sdr2["VisitUrl"].ToString() + "\" target=\"_blank\" title=\"" + LorvobexFunction.OutputText(sdr2["Title"].ToString()) + "\">" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr2["Title"].ToString()), 30) + "</a></td>"; } else { Html = Html + "<td class=\"srow\"><font color=\"#ff0000\">文章丢失</font></td>"; }
                    sdr2.Close();
                    sdr2.Dispose();
                    // PubTime appears twice: the full 12-hour "hh" timestamp in the tooltip and
                    // the date alone in the cell.
                    Html = Html + "<td class=\"srow\" title=\"时间：" + Convert.ToDateTime(sdr["PubTime"].ToString()).ToString("yyyy-MM-dd hh:mm:ss") + "\">" + Convert.ToDateTime(sdr["PubTime"].ToString()).ToString("yyyy-MM-dd") + "</td>\n";
                    Html = Html + "<td class=\"srow\" >";
                    // Both branches offer delete, the audit toggle and reply, and each passes
                    // PostID along with CommentID. Only non-7 users also get the recommend toggle,
                    // which omits PostID.
                    if (nType == 7)
                    {
                        Html = Html + "<a href=\"javascript:iurl();\" onClick=\"javascript:itip('确定要删除该评论吗？','?Page=" + currentPage + "&delID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                        // IsAudit 1 offers 通过 with IsAudit=0, and any other value offers 拒绝 with
                        // IsAudit=1, the same rule used for posts.
                        if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=0');return false;\" >通过</a>"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=1');return false;\" >拒绝</a>"; }
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('CommentEdit.aspx?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >回复</a>";
                    }
                    else
                    {
                        Html = Html + "<a href=\"javascript:iurl();\" onClick=\"javascript:itip('确定要删除该评论吗？','?Page=" + currentPage + "&delID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                        if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=0');return false;\" >通过</a>"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=1');return false;\" >拒绝</a>"; }
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('CommentEdit.aspx?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >回复</a>";
                        if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&IsElite=0');return false;\" >取消</a>"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&CommentID=" + sdr["CommentID"].ToString() + "&IsElite=1');return false;\" >推荐</a>"; }
                    }
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                Html = Html + "<td colspan=\"5\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D10<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }


        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 管理 - 搜索栏目
        /// </summary>
        public static string PostSearch(string mkey, int currentPage)
        {
            // Searches post titles and lists matches 10 per page, newest first, excluding
            // CategoryID 0 rows. It uses the same type 7 narrowing and NOT IN paging as PostList.
            string Html = "";
            try
            {
                int nid = 0; int nType = 0;
                if (HttpContext.Current.Request.Cookies["tUser"] != null) { nid = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString()); nType = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserType"].ToString()); }
                int sPageBar = 10;
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">分类</td>";
                Html = Html + "<td class=\"stitle\">作者</td>";
                Html = Html + "<td class=\"stitle\">标题</td>";
                Html = Html + "<td class=\"stitle\">评论</td>";
                Html = Html + "<td class=\"stitle\">时间</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                int sContPage = 0;
                string strSql = "";
                if (nType == 7)
                {
                    // The key goes through InputText, is wrapped in % and is sent as the @skey
                    // parameter, so LIKE matches titles that contain it anywhere. For example,
                    // "net" gives "%net%".
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where [UserID]=" + nid + " and  [CategoryID]<>0 and [Title] like @skey ", new SqlParameter[] { new SqlParameter("@skey", "%" + LorvobexFunction.InputText(mkey) + "%") }) + sPageBar - 1) / sPageBar;
                    // @skey appears in both the outer query and the NOT IN subquery. Each helper
                    // call passes its own SqlParameter array with the same value.
                    strSql = "select top " + sPageBar + " * from [Lorvobex_Posts] where [UserID]=" + nid + " and   [CategoryID]<>0 and [Title] like @skey and  ([PostID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [PostID] from [Lorvobex_Posts] where [UserID]=" + nid + " and  [CategoryID]<>0  and [Title] like @skey  ORDER BY [PostID] DESC)) ORDER BY  [PostID] DESC";
                }
                else
                {
                    sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where [CategoryID]<>0 and [Title] like @skey ", new SqlParameter[] { new SqlParameter("@skey", "%" + LorvobexFunction.InputText(mkey) + "%") }) + sPageBar - 1) / sPageBar;
                    strSql = "select top " + sPageBar + " * from [Lorvobex_Posts] where  [CategoryID]<>0 and [Title] like @skey and  ([PostID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [PostID] from [Lorvobex_Posts] where [CategoryID]<>0  and [Title] like @skey  ORDER BY [PostID] DESC)) ORDER BY  [PostID] DESC";
                }
                // A fresh parameter array is built here rather than reused from the count call.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, new SqlParameter[] { new SqlParameter("@skey", "%" + LorvobexFunction.InputText(mkey) + "%") });
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    // Here the category and author names come from ExecuteScalar cast to string. A
                    // missing row gives null rather than the 未知 placeholder that PostList uses.
                    string ssCategory = (string)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT [CategoryName] FROM [Lorvobex_Categorys] where [CategoryID]=" + Convert.ToInt32(sdr["CategoryID"].ToString()), null);
                    string ssAuthor = (string)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT [NickName] FROM [Lorvobex_Users] where [UserID]=" + Convert.ToInt32(sdr["UserID"].ToString()), null);
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(ssCategory) + "</td>";
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(ssAuthor) + "</td>";
                    string strTop = "";
                    // In this list, the top and recommend markers go after the title link rather
                    // than before it.
                    if (Convert.ToInt32(sdr["IsTop"].ToString()) == 1) { strTop = strTop + "&nbsp;&nbsp;<font color=\"#FF0000\">顶</font>"; }
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { strTop = strTop + "&nbsp;&nbsp;<font color=\"#9900FF\">荐</font>"; }
                    // Highlighting replaces each exact, case-sensitive occurrence of mkey in the
                    // title, after stringCut and OutputText, with a red font span. So only text
                    // that survives that processing is marked. An empty mkey makes string.Replace
                    // throw as soon as a row is read, and the catch then reports D11.
                    Html = Html + "<td class=\"srow nsrow\" ><a href=\"" + sdr["VisitUrl"].ToString() + "\" target=\"_blank\">" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["Title"].ToString()), 46).Replace(mkey, "<font color=\"#FF0000\">" + mkey + "</font>") + "</a>" + strTop + "</td>";
                    Html = Html + "<td class=\"srow\" >" + sdr["CommentCount"].ToString() + "&nbsp;条</td>";
                    Html = Html + "<td class=\"srow\" >" + Convert.ToDateTime(sdr["AddTime"].ToString()).ToString("yyyy-MM-dd") + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    if (nType == 7)
                    {
                        // Every link carries the URL-encoded key as skey along with Page, so the
                        // target page can rebuild the same search after the action.
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该日记？','?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&delID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('PostEdit.aspx?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >编辑</a>";
                    }
                    else
                    {
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该日记？','?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&delID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                        // The toggles send the opposite of the current IsTop or IsElite value, as
                        // in PostList.
                        if (Convert.ToInt32(sdr["IsTop"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsTop=0');\" >取消置顶</a>&nbsp;&nbsp;"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsTop=1');\" >设为置顶</a>&nbsp;&nbsp;"; }
                        if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsElite=0');\" >取消推荐</a>&nbsp;&nbsp;"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsElite=1');\" >设为推荐</a>&nbsp;&nbsp;"; }
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('PostEdit.aspx?skey=" + HttpUtility.UrlEncode(mkey) + "&Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >编辑</a>";
                    }
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                Html = Html + "<td colspan=\"6\" class=\"spage\">";
                // The pager base keeps the encoded search key and ends with "&". PageShow can then
                // append its page parameter without losing the search.
                Html = Html + LorvobexFunction.PageShow("?skey=" + HttpUtility.UrlEncode(mkey) + "&", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\r\n";

            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D11<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }


        //----------------------------------------------------------------------------------------------------
        /// <summary>
        /// 管理 - 更新统计
        /// </summary>
        public static void CountUpdate()
        {
            // Recomputes three stored counters from the source tables, in this order: comments per
            // post, posts per category and posts per user. Each pass reads grouped counts and
            // issues one UPDATE per group.
            try
            {
                // Only posts with at least one comment appear in the grouped result, so only those
                // posts get a new CommentCount. For example, a post with 3 comment rows gets
                // CommentCount 3.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [PostID],count([CommentID]) as cComment from [Lorvobex_Comments] group by [PostID]", null);
                while (sdr.Read())
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Posts] set [CommentCount]=" + Convert.ToInt32(sdr["cComment"].ToString()) + " where [PostID]=" + Convert.ToInt32(sdr["PostID"].ToString()), null);
                }
                sdr.Close();
                sdr.Dispose();

                // The grouping also includes CategoryID 0, the page rows. That group updates a
                // category only if one has ID 0.
                SqlDataReader sdr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [CategoryID],count([PostID]) as cPost from [Lorvobex_Posts] group by [CategoryID]", null);
                while (sdr2.Read())
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Categorys] set [PostCount]=" + Convert.ToInt32(sdr2["cPost"].ToString()) + " where [CategoryID]=" + Convert.ToInt32(sdr2["CategoryID"].ToString()), null);
                }
                sdr2.Close();
                sdr2.Dispose();

                // Counts every post of each user, whatever its category, so pages with CategoryID
                // 0 count toward a user's PostCount.
                SqlDataReader sdr3 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID],count([PostID]) as cPost from [Lorvobex_Posts] group by [UserID]", null);
                while (sdr3.Read())
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [PostCount]=" + Convert.ToInt32(sdr3["cPost"].ToString()) + " where [UserID]=" + Convert.ToInt32(sdr3["UserID"].ToString()), null);
                }
                sdr3.Close();
                sdr3.Dispose();

            }
            catch (Exception ex) { HttpContext.Current.Response.Write("D12<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }

        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// 公用 - 标签处理
        /// </summary>
        public static string TagsInput(string mTags)
        {
            // Turns a comma-separated list of tag names into a list of braced tag IDs such as
            // "{3},{8}", creating tags that do not exist yet. Any exception is swallowed, and
            // whatever was built up to that point is returned without the final trim.
            string Html = "";
            try
            {
                // Splitting on commas only, with no trimming, keeps spaces as part of a name: "a,
                // b" yields "a" and " b".
                string[] sTags = mTags.Split(',');
                foreach (string mTag in sTags)
                {
                    // Each name is shortened by stringCut to 32 before it is checked or stored.
                    string sTag = LorvobexFunction.stringCut(mTag, 32);
                    // Names of one character or less after the cut are dropped. An empty input
                    // splits into one empty part and returns "".
                    if (sTag.Length > 1)
                    {
                        // The lookup is by exact TagName through a parameter. It decides between
                        // refreshing an existing tag and inserting a new one.
                        int existCount = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Tags]  where [TagName]=@TagName", new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                        if (existCount > 0)
                        {
                            int sTagID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [TagID] from [Lorvobex_Tags]  where [TagName]=@TagName", new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                            // Counts posts whose Keywords contain the braced ID. The braces keep
                            // {3} from matching inside {13}.
                            int existCount2 = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts]  where [Keywords] like '%{" + sTagID + "}%'", null);
                            // That count replaces the stored UseCount.
                            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Tags] set [UseCount]=" + existCount2 + " where [TagName]=@TagName", new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                            Html = Html + "{" + sTagID + "},";
                        }
                        else
                        {
                            // A new tag starts with its name copied into TagName, Keywords and
                            // Description, UseCount 1, ViewCount 0 and no link or icon.
                            string strSql = "insert into [Lorvobex_Tags]([SortID],[TagIcon],[TagName],[Keywords],[Description],[UseCount],[ViewCount],[LinkUrl],[IsElite]) values(0,'',@TagName,@TagName,@TagName,1,0,'',0)";
                            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                            // The new tag's ID is read back as the highest TagID in the table. A
                            // name repeated in the input, such as "aa,aa", is inserted once and
                            // then found as existing, giving "{5},{5}".
                            int sCha = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select top 1 [TagID] from [Lorvobex_Tags] order by [TagID] DESC", null);
                            Html = Html + "{" + sCha + "},";
                        }
                    }
                }
                // Removes the comma left after the last braced ID.
                Html = Html.TrimEnd(',');
            }
            catch { }

            // Because of the empty catch, callers get a string in every case, possibly partial or
            // empty, and never an exception.
            return Html;
        }

        public static string TagsOutput(string mTags)
        {
            // Turns the braced-ID form produced by TagsInput back into comma-separated tag names.
            // The names come in whatever order the database returns, since the query has no ORDER
            // BY.
            string Html = "";
            try
            {
                // Stripping the braces turns "{3},{8}" into "3,8" so each part can be parsed as a
                // number.
                mTags = mTags.Replace("{", "");
                mTags = mTags.Replace("}", "");
                string sIDs = "";
                foreach (string sID in mTags.Split(','))
                {
                    int nID;
                    // Only parts that parse as integers reach the IN list, so any non-numeric text
                    // is dropped. Each accepted value is written back from the parsed int.
                    if (int.TryParse(sID.Trim(), out nID)) { sIDs = sIDs + nID + ","; }
                }
                sIDs = sIDs.TrimEnd(',');
                // When no part parses, the IN list is empty, the query fails, and the empty catch
                // leaves the result as "".
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Tags]  where [TagID] in (" + sIDs + ")", null);
                while (sdr.Read())
                {
                    // Each name found is followed by a comma, and the last one is trimmed
                    // afterwards. For example, IDs 3 and 8 give a result such as "asp,sql".
                    Html = Html + sdr["TagName"].ToString() + ",";

                }
                sdr.Close();
                sdr.Dispose();
                Html = Html.TrimEnd(',');
            }
            catch { }

            // Like TagsInput, this returns a string even after an error, so callers cannot tell a
            // failed lookup from a post with no tags.
            return Html;
        }
    }
}
