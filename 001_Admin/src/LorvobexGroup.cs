/*
 * Builds the HTML tables for the admin pages that list groups, topics, replies, tags, members,
 * pages, attachments and group applications. It also performs the matching deletes, converts tag
 * lists between names and IDs, rebuilds cached counts, and runs the e-mail code flow. Each paged
 * list counts its table, fetches fifteen rows with a TOP / NOT IN query ordered by descending ID,
 * concatenates one table row per record, and appends a pager from LorvobexFunction.PageShow. The
 * group, topic and reply deletes end by calling CountUpdate, which zeroes the counts on topics,
 * groups and users and recomputes them from the reply and topic tables. SvcSend stores a fresh
 * code for a user and service type and mails a link carrying it; SvcGet later looks up the
 * request's id value against those stored codes. Apart from TagsNW, which swallows errors, each
 * method's catch block writes a short code and the exception message to the current response and
 * ends it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using System.Web;

namespace Lorvobex.Group
{
    /// <summary>
    /// Every member is static and the class declares no fields, so calls share state only through
    /// the database tables and HttpContext.Current.
    /// </summary>
    public class LorvobexGroup
    {
        /// <summary>
        /// The constructor does nothing; since all methods are static, an instance carries no data.
        /// </summary>
        public LorvobexGroup()
        { }

        #region 小组管理
        /// <summary>
        /// 管理 - 小组管理列表
        /// </summary>
        public static string GroupList(int currentPage)
        {
            // Html starts empty and grows by string concatenation. It is returned after the catch
            // block too, holding whatever was built before a failure.
            string Html = "";
            try
            {
                // The suffix is appended to the public links built below, giving paths of the form
                // /group/ID.suffix.
                string sfx = LorvobexHtml.gRwSuffix;
                // The page size is used both for the page-count division and for the TOP value, so
                // the two stay consistent.
                int sPageBar = 15;
                // This is a ceiling division of the row count by 15. For example, 31 groups give
                // (31 + 14) / 15 = 3 pages, 30 give 2, and an empty table gives 0. The cast to int
                // relies on count(*) coming back as an Int32.
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Groups]", null) + sPageBar - 1) / sPageBar;
                // The newest rows come first. Page p skips the 15 × (p − 1) highest IDs and takes
                // the next 15. Page 1 uses TOP 0 in the subquery, so nothing is excluded; page 3
                // excludes the 30 newest IDs. A currentPage below 1 yields a negative TOP, which
                // SQL Server rejects, sending control to the catch block.
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Groups] WHERE [GroupID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [GroupID] FROM [Lorvobex_Groups] ORDER BY [GroupID] DESC) ORDER BY  [GroupID] DESC";
                // The five header cells here must match the five cells written per row and the
                // colspan of 5 on the pager row further down.
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\" >编号</td>";
                Html = Html + "<td class=\"stitle\" >名称</td>";
                Html = Html + "<td class=\"stitle\" >话题/回复</td>";
                Html = Html + "<td class=\"stitle\" >时间</td>";
                Html = Html + "<td class=\"stitle\" >操作</td>";
                Html = Html + "</tr>\r\n";
                // The reader stays open across the whole loop and is closed only after the last
                // row has been appended.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    // Inline mouse handlers change the row background on hover; no script from
                    // elsewhere is needed for that effect.
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    Html = Html + "<td class=\"srow\">" + sdr["GroupID"].ToString() + "</td>";
                    string Tjian = "";
                    // Flags are read through ToString and Convert.ToInt32. A NULL column becomes
                    // an empty string, Convert.ToInt32 throws on it, and the catch block then ends
                    // the response.
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Tjian = Tjian + "&nbsp;&nbsp;<font color=\"#9900FF\">荐</font>"; }
                    // The group name goes through OutputText before it is placed in the markup,
                    // and it links to the public group page in a new window. The recommended badge
                    // built just above follows the link.
                    Html = Html + "<td class=\"srow\"><a href=\"/group/" + sdr["GroupID"].ToString() + "." + sfx + "\" target=\"_blank\">" + LorvobexFunction.OutputText(sdr["GroupName"].ToString()) + "</a>" + Tjian + "</td>";
                    Html = Html + "<td class=\"srow\">" + sdr["TopicCount"].ToString() + "/" + sdr["PostCount"].ToString() + "</td>";
                    // AddTime is converted to text, parsed back with the current culture, and
                    // reformatted as year-month-day hour:minute.
                    Html = Html + "<td class=\"srow\">" + Convert.ToDateTime(sdr["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm") + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    // The delete link asks for confirmation through itip and then goes to the same
                    // page with delID. Page is included so the list returns to the page the
                    // administrator was on.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该小组及其全部话题吗？','?Page=" + currentPage + "&delID=" + sdr["GroupID"].ToString() + "');return false;\" >删除</a>";
                    // Each toggle sends the opposite of the current flag. A recommended group gets
                    // a link with IsElite=0, any other group a link with IsElite=1.
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&GroupID=" + sdr["GroupID"].ToString() + "&IsElite=0');return false;\" >取消推荐</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&GroupID=" + sdr["GroupID"].ToString() + "&IsElite=1');return false;\" >设为推荐</a>"; }
                    // Editing goes to GroupModify.aspx with only the GroupID, so the current list
                    // page is not carried along.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('GroupModify.aspx?GroupID=" + sdr["GroupID"].ToString() + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                // The main reader is closed before the pager row is added; the pager needs only
                // the page counts computed at the start.
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                Html = Html + "<td colspan=\"5\" class=\"spage\">";
                // PageShow receives "?" as the base query string, the total page count from the
                // ceiling division, and the current page.
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_01<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }

        /// <summary>
        /// 管理 - 小组删除（图标、回复、话题）
        /// </summary>
        public static void GroupDel(int mGroupID)
        {
            try
            {
                // The icon path must be read before the group row is deleted below, because that
                // row is the only place the path comes from.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupIcon] from [Lorvobex_Groups] where [GroupID]=" + mGroupID, null);
                // If no group has this ID, no file is touched and the deletes below affect no
                // rows.
                if (sdr.Read())
                {
                    LorvobexFunction.FileDelete(sdr["GroupIcon"].ToString());
                }
                sdr.Close();
                sdr.Dispose();
                // Replies are removed by their own GroupID column, not through their topics.
                // Children go before parents: replies, then topics, then the group row.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete  from [Lorvobex_Posts] where [GroupID]=" + mGroupID, null);
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete  from [Lorvobex_Topics] where [GroupID]=" + mGroupID, null);
                // The group row is removed last, after its replies and topics. CountUpdate then
                // runs after the try block to bring the remaining groups' and users' totals back
                // in line.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete  from [Lorvobex_Groups] where [GroupID]=" + mGroupID, null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_02<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            //更新统计信息
            CountUpdate();
        }
        #endregion

        #region 话题管理
        /// <summary>
        /// 管理 - 话题管理列表
        /// </summary>
        public static string TopicList(int currentPage)
        {
            // This works like GroupList, but with six columns and one extra lookup per row for the
            // group name.
            string Html = "";
            try
            {
                string sfx = LorvobexHtml.gRwSuffix;
                int sPageBar = 15;
                // This is the same ceiling division over the topic table, for example 46 topics /
                // 15 = 4 pages.
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Topics]", null) + sPageBar - 1) / sPageBar;
                // The descending-ID paging matches GroupList, with TopicID as the key.
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Topics] WHERE [TopicID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [TopicID] FROM [Lorvobex_Topics] ORDER BY [TopicID] DESC) ORDER BY  [TopicID] DESC";
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">小组</td>";
                Html = Html + "<td class=\"stitle\">作者</td>";
                Html = Html + "<td class=\"stitle\">标题</td>";
                Html = Html + "<td class=\"stitle\">回复</td>";
                Html = Html + "<td class=\"stitle\">时间</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    // The topic ID is kept as text because it is only ever concatenated into links
                    // and action URLs.
                    string sID = sdr["TopicID"].ToString();
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    // This red "unknown" label stays in place when the topic's GroupID matches no
                    // group row, for example after a group row is removed by other means.
                    string ssGroup = "<font color=\"#FF0000\">未知</font>";
                    // Each topic triggers its own query for the group name, so a full page of 15
                    // topics issues up to 15 extra reads while the outer reader is still open.
                    SqlDataReader sdr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT [GroupName] FROM [Lorvobex_Groups] where [GroupID]=" + Convert.ToInt32(sdr["GroupID"].ToString()), null);
                    if (sdr2.Read()) { ssGroup = LorvobexFunction.OutputText(sdr2["GroupName"].ToString()); }
                    sdr2.Close(); sdr2.Dispose();
                    Html = Html + "<td class=\"srow\" >" + ssGroup + "</td>";
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(sdr["NickName"].ToString()) + "</td>";
                    string strTop = "";
                    // Status badges are appended in a fixed order: top, recommended, digest,
                    // flagged, locked. Each is shown only when its column holds 1.
                    if (Convert.ToInt32(sdr["IsTop"].ToString()) == 1) { strTop = strTop + "<font color=\"#FF0000\">顶</font>"; }
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { strTop = strTop + "<font color=\"#9900FF\">荐</font>"; }
                    if (Convert.ToInt32(sdr["IsDigest"].ToString()) == 1) { strTop = strTop + "<font color=\"#FF6600\">精</font>"; }
                    if (Convert.ToInt32(sdr["IsFlag"].ToString()) == 1) { strTop = strTop + "<font color=\"#009900\">标</font>"; }
                    if (Convert.ToInt32(sdr["IsLock"].ToString()) == 1) { strTop = strTop + "<font color=\"#999999\">锁</font>"; }
                    // IsAudit = 1 marks a topic waiting for review. The row then shows a red
                    // pending tag and the title without a link, and the action further down offers
                    // approval by sending IsAudit=0.
                    if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1)
                    {
                        // The title is cut to 46 by stringCut after OutputText, so the cut applies
                        // to the processed text.
                        Html = Html + "<td class=\"srow\" >" + strTop + "<font color=\"#FF0000\">[待审]</font>" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["Title"].ToString()), 46) + "</td>";
                    }
                    else
                    {
                        // The title attribute carries the full processed title for the tooltip,
                        // while the visible text is cut to 46.
                        Html = Html + "<td class=\"srow\" ><a href=\"/topic/" + sID + "." + sfx + "\" target=\"_blank\" title=\"" + LorvobexFunction.OutputText(sdr["Title"].ToString()) + "\">" + strTop + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["Title"].ToString()), 46) + "</a></td>";
                    }
                    Html = Html + "<td class=\"srow\" >" + sdr["PostCount"].ToString() + "&nbsp;条</td>";
                    Html = Html + "<td class=\"srow\" >" + Convert.ToDateTime(sdr["PubTime"].ToString()).ToString("yyyy-MM-dd HH:mm") + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    // sUrl holds the page and topic ID shared by every toggle link below; each
                    // link adds one flag with its opposite value.
                    string sUrl = "?Page=" + currentPage + "&TopicID=" + sID;
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该话题及其回复？','?Page=" + currentPage + "&delID=" + sID + "');return false;\" >删除</a>";
                    // Approve and reject are a single toggle on IsAudit: a pending topic gets
                    // IsAudit=0, a visible one IsAudit=1.
                    if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsAudit=0');return false;\" >通过</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsAudit=1');return false;\" >拒绝</a>"; }
                    if (Convert.ToInt32(sdr["IsTop"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsTop=0');return false;\" >取消置顶</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsTop=1');return false;\" >置顶</a>"; }
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsElite=0');return false;\" >取消推荐</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsElite=1');return false;\" >推荐</a>"; }
                    if (Convert.ToInt32(sdr["IsDigest"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsDigest=0');return false;\" >取消精华</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsDigest=1');return false;\" >精华</a>"; }
                    if (Convert.ToInt32(sdr["IsFlag"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsFlag=0');return false;\" >取消标记</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsFlag=1');return false;\" >标记</a>"; }
                    if (Convert.ToInt32(sdr["IsLock"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsLock=0');return false;\" >解锁</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsLock=1');return false;\" >锁定</a>"; }
                    // Unlike the group edit link, this passes Page, so the edit page can send the
                    // administrator back to the same list page.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TopicModify.aspx?Page=" + currentPage + "&TopicID=" + sID + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                // The colspan of 6 matches the six header cells of the topic table.
                Html = Html + "<td colspan=\"6\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\r\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_03<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }

        /// <summary>
        /// 管理 - 话题删除（含回复）
        /// </summary>
        public static void TopicDel(int mTopicID)
        {
            // Only the topic's replies and the topic row are deleted. Attachment rows pointing at
            // the topic are not touched here.
            try
            {
                // Replies go first so that none is left referring to a topic that no longer
                // exists.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete  from [Lorvobex_Posts] where [TopicID]=" + mTopicID, null);
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete  from [Lorvobex_Topics] where [TopicID]=" + mTopicID, null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_04<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            //更新统计信息
            CountUpdate();
        }
        #endregion

        #region 回复管理
        /// <summary>
        /// 管理 - 回复管理列表
        /// </summary>
        public static string PostList(int currentPage)
        {
            // This follows the same paging pattern over the reply table, keyed on PostID.
            string Html = "";
            try
            {
                string sfx = LorvobexHtml.gRwSuffix;
                int sPageBar = 15;
                // For example, 16 replies give (16 + 14) / 15 = 2 pages; the second page shows one
                // row.
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Posts]", null) + sPageBar - 1) / sPageBar;
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Posts] WHERE [PostID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [PostID] FROM [Lorvobex_Posts] ORDER BY [PostID] DESC) ORDER BY  [PostID] DESC";
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\" >昵称</td>";
                Html = Html + "<td class=\"stitle\" >内容</td>";
                Html = Html + "<td class=\"stitle\" >话题</td>";
                Html = Html + "<td class=\"stitle\" >时间</td>";
                Html = Html + "<td class=\"stitle\" >操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    // Reply rows also get a pointer cursor, although only the links inside them
                    // act.
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["NickName"].ToString()) + "</td>";
                    string strAudit = "";
                    // A red audit marker precedes the content when IsAudit is 1, matching the
                    // approve / reject toggle below.
                    if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1) { strAudit = "<font color=\"#FF0000\">[审]</font>"; }
                    // Content passes through OutputText, then HTMLRemove, then stringCut to 63, so
                    // the preview is a tag-free excerpt of the processed text.
                    Html = Html + "<td class=\"srow\">" + strAudit + LorvobexFunction.stringCut(LorvobexFunction.HTMLRemove(LorvobexFunction.OutputText(sdr["Content"].ToString())), 63) + "</td>\n";
                    // One extra lookup per reply fetches its topic's ID and title for the link
                    // column.
                    SqlDataReader sdr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [TopicID],[Title] from [Lorvobex_Topics] where [TopicID]=" + Convert.ToInt32(sdr["TopicID"].ToString()), null);
                    // When the topic exists, its title is cut to 30 with the full title as the
                    // tooltip. When it is gone, a red "topic lost" cell is shown instead, keeping
                    // the column count at five.
                    if (sdr2.Read()) { Html = Html + "<td class=\"srow\" ><a href=\"/topic/" + sdr2["TopicID"].ToString() + "." + sfx + "\" target=\"_blank\" title=\"" + LorvobexFunction.OutputText(sdr2["Title"].ToString()) + "\">" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr2["Title"].ToString()), 30) + "</a></td>"; } else { Html = Html + "<td class=\"srow\"><font color=\"#ff0000\">话题丢失</font></td>"; }
                    sdr2.Close();
                    sdr2.Dispose();
                    Html = Html + "<td class=\"srow\">" + Convert.ToDateTime(sdr["PubTime"].ToString()).ToString("yyyy-MM-dd HH:mm") + "</td>\n";
                    Html = Html + "<td class=\"srow\" >";
                    // The delete link confirms through itip and carries the page and the reply's
                    // ID as delID.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该回复吗？','?Page=" + currentPage + "&delID=" + sdr["PostID"].ToString() + "');return false;\" >删除</a>";
                    // This is the same audit toggle as for topics, keyed on PostID: pending
                    // replies get IsAudit=0, others IsAudit=1.
                    if (Convert.ToInt32(sdr["IsAudit"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=0');return false;\" >通过</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "&IsAudit=1');return false;\" >拒绝</a>"; }
                    // The reply edit page receives both Page and PostID.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('PostModify.aspx?Page=" + currentPage + "&PostID=" + sdr["PostID"].ToString() + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                // The colspan of 5 matches the five header cells of the reply table.
                Html = Html + "<td colspan=\"5\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_05<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }

        /// <summary>
        /// 管理 - 回复删除
        /// </summary>
        public static void PostDel(int mPostID)
        {
            try
            {
                // Only this single reply row is removed. CountUpdate afterwards lowers its
                // topic's, group's and author's reply counts.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Posts] where [PostID]=" + mPostID, null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_06<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            //更新统计信息
            CountUpdate();
        }
        #endregion

        #region 标签管理
        /// <summary>
        /// 管理 - 标签管理列表
        /// </summary>
        public static string TagList(int currentPage)
        {
            // The tag list follows the same paging pattern, with four columns and no links to
            // public pages.
            string Html = "";
            try
            {
                int sPageBar = 15;
                // For example, 15 tags give exactly (15 + 14) / 15 = 1 page.
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Tags]", null) + sPageBar - 1) / sPageBar;
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Tags] WHERE [TagID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [TagID] FROM [Lorvobex_Tags] ORDER BY [TagID] DESC) ORDER BY  [TagID] DESC";
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\" >编号</td>";
                Html = Html + "<td class=\"stitle\" >名称</td>";
                Html = Html + "<td class=\"stitle\" >小组</td>";
                Html = Html + "<td class=\"stitle\" >操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    Html = Html + "<td class=\"srow\">" + sdr["TagID"].ToString() + "</td>\n";
                    string Tjian = "";
                    // Recommended tags get the same purple badge used for groups, appended after
                    // the name.
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Tjian = Tjian + "&nbsp;&nbsp;<font color=\"#9900FF\">荐</font>"; }
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["TagName"].ToString()) + Tjian + "</td>";
                    // TagCount is the value TagsWN writes: the number of groups whose GroupTags
                    // contain this tag's {ID}. That is why it appears under the group heading.
                    Html = Html + "<td class=\"srow\">" + sdr["TagCount"].ToString() + "</td>\n";
                    Html = Html + "<td class=\"srow\" >";
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该标签吗？','?Page=" + currentPage + "&delID=" + sdr["TagID"].ToString() + "');return false;\" >删除</a>";
                    // Recommending a tag uses the same opposite-value toggle as groups, keyed on
                    // TagID.
                    if (Convert.ToInt32(sdr["IsElite"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&TagID=" + sdr["TagID"].ToString() + "&IsElite=0');return false;\" >取消推荐</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?Page=" + currentPage + "&TagID=" + sdr["TagID"].ToString() + "&IsElite=1');return false;\" >设为推荐</a>"; }
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TagModify.aspx?Page=" + currentPage + "&TagID=" + sdr["TagID"].ToString() + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                // The colspan of 4 matches the tag table's four header cells.
                Html = Html + "<td colspan=\"4\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_07<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }

        /// <summary>
        /// 公用 - 标签名称转编号（{1},{5}），没有的标签自动添加
        /// </summary>
        public static string TagsWN(string mTags)
        {
            // Html collects "{ID}," pieces and has its trailing comma removed at the end.
            string Html = "";
            try
            {
                // Only the ASCII comma separates tags. A full-width comma stays inside a tag name.
                string[] sTags = mTags.Split(',');
                foreach (string mTag in sTags)
                {
                    // Each piece is trimmed and limited by stringCutDb to 32, so the stored name
                    // and later lookups use the same shortened form.
                    string sTag = LorvobexFunction.stringCutDb(mTag.Trim(), 32);
                    // Names of length 0 or 1 are skipped. For example, "a, net , " keeps only
                    // "net": "a" is one character and the last piece is empty after trimming.
                    if (sTag.Length > 1)
                    {
                        // The name is passed as a parameter, so it is compared as a value in both
                        // lookups.
                        int existCount = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Tags]  where [TagName]=@TagName", new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                        if (existCount > 0)
                        {
                            // If several rows share the name, ExecuteScalar returns the TagID from
                            // the first row the query yields.
                            int sTagID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [TagID] from [Lorvobex_Tags]  where [TagName]=@TagName", new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                            // The braces in the LIKE pattern keep IDs apart: for tag 1, '%{1}%'
                            // matches "{1},{5}" but not "{12}". The count reflects GroupTags as
                            // stored when this runs, before the caller saves the result of this
                            // call.
                            int existCount2 = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Groups]  where [GroupTags] like '%{" + sTagID + "}%'", null);
                            // TagCount is overwritten with that fresh group count each time an
                            // existing tag is named.
                            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Tags] set [TagCount]=" + existCount2 + " where [TagID]=" + sTagID, null);
                            // An existing tag contributes its ID in braces followed by a comma.
                            Html = Html + "{" + sTagID + "},";
                        }
                        else
                        {
                            // A new tag starts with count 0 and is not recommended; its name is
                            // also written into the Keywords and Description columns.
                            string strSql = "insert into [Lorvobex_Tags]([TagName],[TagCount],[Keywords],[Description],[IsElite]) values(@TagName,0,@TagName,@TagName,0)";
                            LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                            // The newest row with this name is taken as the inserted one, by
                            // picking the highest TagID.
                            int sNewTagID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select top 1 [TagID] from [Lorvobex_Tags] where [TagName]=@TagName order by [TagID] DESC", new SqlParameter[] { new SqlParameter("@TagName", sTag) });
                            // Repeated names in the input repeat in the output. For example,
                            // "net,net" yields "{5},{5}": the first occurrence inserts the tag and
                            // the second finds it.
                            Html = Html + "{" + sNewTagID + "},";
                        }
                    }
                }
                // The result looks like "{3},{17}", or stays empty when no name survives the
                // length check.
                Html = Html.TrimEnd(',');
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_08<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }

        /// <summary>
        /// 公用 - 标签编号转名称（{1},{5} -> 名称1,名称5）
        /// </summary>
        public static string TagsNW(string mTags)
        {
            // This reverses TagsWN: "{3},{17}" becomes the two tag names joined by commas.
            string Html = "";
            try
            {
                // Removing the braces turns "{3},{17}" into "3,17" before splitting.
                mTags = mTags.Replace("{", "");
                mTags = mTags.Replace("}", "");
                string sIDs = "";
                foreach (string sID in mTags.Split(','))
                {
                    int nID;
                    // Only pieces that parse as integers are kept and re-serialized. For example,
                    // "3, x,17" gives "3,17,".
                    if (int.TryParse(sID.Trim(), out nID)) { sIDs = sIDs + nID + ","; }
                }
                sIDs = sIDs.TrimEnd(',');
                // Names come back in the order the query returns them, not necessarily the input
                // order, and IDs without a row are silently dropped. An empty ID list produces "in
                // ()", which fails and lands in the catch.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Tags]  where [TagID] in (" + sIDs + ")", null);
                while (sdr.Read())
                {
                    Html = Html + sdr["TagName"].ToString() + ",";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html.TrimEnd(',');
            }
            catch { }
            return Html;
        }
        #endregion

        #region 会员管理
        /// <summary>
        /// 管理 - 会员管理列表
        /// </summary>
        public static string UserList(int currentPage)
        {
            // The member list has six columns, with links to public profiles and role-dependent
            // actions.
            string Html = "";
            try
            {
                string sfx = LorvobexHtml.gRwSuffix;
                int sPageBar = 15;
                // This is the same ceiling division over the user table, for example 60 users give
                // exactly 4 pages.
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Users]", null) + sPageBar - 1) / sPageBar;
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Users] WHERE [UserID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [UserID] FROM [Lorvobex_Users] ORDER BY [UserID] DESC) ORDER BY  [UserID] DESC";
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">类型</td>";
                Html = Html + "<td class=\"stitle\">帐号</td>";
                Html = Html + "<td class=\"stitle\">昵称</td>";
                Html = Html + "<td class=\"stitle\">登录IP</td>";
                Html = Html + "<td class=\"stitle\">登录时间</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    string sID = sdr["UserID"].ToString();
                    // UserType 9 is shown as system, 8 as admin, and any other value as an
                    // ordinary member.
                    int sType = Convert.ToInt32(sdr["UserType"].ToString());
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    string userType = "会员";
                    if (sType == 9) { userType = "系统"; }
                    if (sType == 8) { userType = "管理"; }
                    Html = Html + "<td class=\"srow\" >" + userType + "</td>";
                    string strMark = "";
                    // The expert and locked markers are prefixed to the account name in the order
                    // expert, locked.
                    if (Convert.ToInt32(sdr["IsExpert"].ToString()) == 1) { strMark = strMark + "<font color=\"#ff0000\">达</font>"; }
                    if (Convert.ToInt32(sdr["IsLocked"].ToString()) == 1) { strMark = strMark + "<font color=\"#ff9900\">锁</font>"; }
                    Html = Html + "<td class=\"srow\" >" + strMark + LorvobexFunction.OutputText(sdr["UserName"].ToString()) + "</td>";
                    // The nickname links to the public user page built from the user ID and the
                    // rewrite suffix.
                    Html = Html + "<td class=\"srow\" ><a href=\"/user/" + sID + "." + sfx + "\" target=\"_blank\">" + LorvobexFunction.OutputText(sdr["NickName"].ToString()) + "</a></td>";
                    Html = Html + "<td class=\"srow\" >" + sdr["LoginIP"].ToString() + "</td>";
                    // Login time is shown with seconds, unlike the minute precision used in the
                    // group and topic lists.
                    Html = Html + "<td class=\"srow\" >" + Convert.ToDateTime(sdr["LoginTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    // sUrl is the base for every toggle link in this row; each link appends one
                    // field with its new value.
                    string sUrl = "?Page=" + currentPage + "&UserID=" + sID;
                    // The expert toggle is offered for every account, including type 9.
                    if (Convert.ToInt32(sdr["IsExpert"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsExpert=0');return false;\" >取消达人</a>"; }
                    else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsExpert=1');return false;\" >设为达人</a>"; }
                    // Type 9 accounts get greyed, non-clickable labels instead of the admin, lock
                    // and delete actions. UserDel also refuses them on its own.
                    if (sType == 9)
                    {
                        Html = Html + "<font color=\"#999999\">管理</font>";
                        Html = Html + "<font color=\"#999999\">锁定</font>";
                        Html = Html + "<font color=\"#999999\">删除</font>";
                    }
                    else
                    {
                        // The admin toggle switches between UserType 8 and 0, so revoking admin
                        // always sets the account back to an ordinary member.
                        if (sType == 8) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&UserType=0');return false;\" >取消管理</a>"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&UserType=8');return false;\" >设为管理</a>"; }
                        // The lock toggle sends the opposite of IsLocked. This is the same column
                        // SvcGet clears when an activation link is used.
                        if (Convert.ToInt32(sdr["IsLocked"].ToString()) == 1) { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsLocked=0');return false;\" >解锁</a>"; }
                        else { Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('" + sUrl + "&IsLocked=1');return false;\" >锁定</a>"; }
                        // Delete asks for confirmation and sends delID with the user's ID.
                        Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该会员吗？','?Page=" + currentPage + "&delID=" + sID + "');return false;\" >删除</a>";
                    }
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                Html = Html + "<td colspan=\"6\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\r\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_09<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }

        /// <summary>
        /// 管理 - 会员删除（创始人除外）
        /// </summary>
        public static void UserDel(int mUserID)
        {
            try
            {
                // The UserType<9 condition makes a request for a type 9 account match nothing, so
                // that account is never removed here. Only the user row is deleted: topics and
                // replies keep their UserID, and no recount runs.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Users] where [UserType]<9 and [UserID]=" + mUserID, null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_10<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }
        #endregion

        #region 页面管理
        /// <summary>
        /// 管理 - 页面管理列表
        /// </summary>
        public static string PageList()
        {
            // Pages are listed in full, without paging, ordered by OrderID and then PageID.
            string Html = "";
            try
            {
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\">名称</td>";
                Html = Html + "<td class=\"stitle\">别名</td>";
                Html = Html + "<td class=\"stitle\">操作</td>";
                Html = Html + "</tr>\r\n";
                // The sort lets OrderID control position, with PageID breaking ties.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select  * from [Lorvobex_Pages]  ORDER BY  [OrderID],[PageID]", null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    // The stored VisitUrl is used directly as the link target, and the title is
                    // cut to 46 after OutputText.
                    Html = Html + "<td class=\"srow\" ><a href=\"" + sdr["VisitUrl"].ToString() + "\" target=\"_blank\">" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(sdr["PageTitle"].ToString()), 46) + "</a></td>";
                    Html = Html + "<td class=\"srow\" >" + LorvobexFunction.OutputText(sdr["VisitFile"].ToString()) + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    // Only editing is offered for pages; there is no delete action in this list.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('PageModify.aspx?PageID=" + sdr["PageID"].ToString() + "');return false;\" >编辑</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "</table>\r\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_11<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }
        #endregion

        #region 附件管理
        /// <summary>
        /// 管理 - 附件管理列表
        /// </summary>
        public static string AttList(int currentPage)
        {
            // The attachment list uses the same paging pattern, keyed on AttID, with four columns.
            string Html = "";
            try
            {
                int sPageBar = 15;
                // For example, 100 attachments give (100 + 14) / 15 = 7 pages.
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Attachments]", null) + sPageBar - 1) / sPageBar;
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Attachments] WHERE [AttID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [AttID] FROM [Lorvobex_Attachments] ORDER BY [AttID] DESC) ORDER BY  [AttID] DESC";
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
                    // The stored path is read once and reused for the file-type icon.
                    string sPath = sdr["AttPath"].ToString();
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    // The icon name is the text after the last dot, lowercased: a path ending
                    // "a.JPG" uses jpg.png. With no dot, LastIndexOf returns −1, so the whole path
                    // becomes the icon name.
                    Html = Html + "<td class=\"srow\"><img src=\"../skin/fileico/" + sPath.Substring(sPath.LastIndexOf(".") + 1).ToLower() + ".png\" width=\"16\" height=\"16\" />&nbsp;&nbsp;" + LorvobexFunction.OutputText(sdr["AttName"].ToString()) + "</td>";
                    // AttSize is parsed as a double and passed to FeileSizeFormat for display.
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.FeileSizeFormat(Convert.ToDouble(sdr["AttSize"].ToString())) + "</td>\n";
                    Html = Html + "<td class=\"srow\">" + Convert.ToDateTime(sdr["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "</td>\n";
                    Html = Html + "<td class=\"srow\" >";
                    // Attachments can only be deleted from this list; there is no edit link.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该附件吗？','?Page=" + currentPage + "&delID=" + sdr["AttID"].ToString() + "');return false;\" >删除</a>";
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
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_12<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }

        /// <summary>
        /// 管理 - 附件删除（含文件）
        /// </summary>
        public static void AttDel(int mAttID)
        {
            try
            {
                // The file path comes from the row, so it has to be read before the row is deleted
                // below.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Attachments] where [AttID]=" + mAttID, null);
                if (sdr.Read())
                {
                    // The physical file is removed first. If no row has this ID, nothing is
                    // deleted and the row delete below affects no rows.
                    LorvobexFunction.FileDelete(sdr["AttPath"].ToString());
                }
                sdr.Close();
                sdr.Dispose();
                // No recount follows, since attachments are not part of the statistics CountUpdate
                // rebuilds.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Attachments] where [AttID]=" + mAttID, null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_13<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }

        /// <summary>
        /// 公用 - 附件归属话题（话题编号为0时取该会员最新话题）
        /// </summary>
        public static void AttachmentUpdate(int mUserID, int mTopicID)
        {
            try
            {
                // When the user has no topics at all, ExecuteScalar returns no value, the cast to
                // int throws, and the catch block ends the response.
                if (mTopicID == 0)
                {
                    // The latest topic is the user's highest TopicID. For example, user 7 whose
                    // newest topic is 120 gets 120.
                    mTopicID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select top 1 [TopicID] from [Lorvobex_Topics] where [UserID]=" + mUserID + " order by [TopicID] DESC", null);
                }
                // Only that user's attachments that still have TopicID 0 are claimed, so files
                // already tied to earlier topics stay where they are.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Attachments] set [TopicID]=" + mTopicID + " where [UserID]=" + mUserID + " and [TopicID]=0", null);
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_14<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }
        #endregion

        #region 申请管理
        /// <summary>
        /// 管理 - 小组申请列表
        /// </summary>
        public static string ApplyList(int currentPage)
        {
            // The application list has six columns; applicants may be guests or registered
            // members.
            string Html = "";
            try
            {
                string sfx = LorvobexHtml.gRwSuffix;
                int sPageBar = 15;
                // For example, 20 applications give (20 + 14) / 15 = 2 pages.
                int sContPage = ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Lorvobex_Applys]", null) + sPageBar - 1) / sPageBar;
                string strSql = "SELECT TOP " + sPageBar + " * FROM [Lorvobex_Applys] WHERE [AppID] NOT IN (SELECT TOP " + sPageBar * (currentPage - 1) + " [AppID] FROM [Lorvobex_Applys] ORDER BY [AppID] DESC) ORDER BY  [AppID] DESC";
                Html = Html + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                Html = Html + "<tr>";
                Html = Html + "<td class=\"stitle\" >联系人</td>";
                Html = Html + "<td class=\"stitle\" >邮箱</td>";
                Html = Html + "<td class=\"stitle\" >申请说明</td>";
                Html = Html + "<td class=\"stitle\" >申请人</td>";
                Html = Html + "<td class=\"stitle\" >时间</td>";
                Html = Html + "<td class=\"stitle\" >操作</td>";
                Html = Html + "</tr>\r\n";
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, strSql, null);
                while (sdr.Read())
                {
                    Html = Html + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    // Contact name, e-mail and description are each passed through OutputText
                    // before display.
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["AppCall"].ToString()) + "</td>";
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["AppEmail"].ToString()) + "</td>";
                    Html = Html + "<td class=\"srow\">" + LorvobexFunction.OutputText(sdr["AppIntro"].ToString()) + "</td>";
                    // UserID 0 stands for an application made without logging in, shown as a
                    // guest.
                    string ssUser = "游客";
                    int sUserID = Convert.ToInt32(sdr["UserID"].ToString());
                    if (sUserID != 0)
                    {
                        // A non-zero UserID with no matching user row shows a red "unknown" label
                        // instead of a link.
                        ssUser = "<font color=\"#FF0000\">未知</font>";
                        SqlDataReader sdr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "SELECT [NickName] FROM [Lorvobex_Users] where [UserID]=" + sUserID, null);
                        // When the user exists, the nickname links to the public user page.
                        if (sdr2.Read()) { ssUser = "<a href=\"/user/" + sUserID + "." + sfx + "\" target=\"_blank\">" + LorvobexFunction.OutputText(sdr2["NickName"].ToString()) + "</a>"; }
                        sdr2.Close(); sdr2.Dispose();
                    }
                    Html = Html + "<td class=\"srow\">" + ssUser + "</td>";
                    Html = Html + "<td class=\"srow\">" + Convert.ToDateTime(sdr["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm") + "</td>";
                    Html = Html + "<td class=\"srow\" >";
                    // Applications can only be deleted from this list; there is no approve action.
                    Html = Html + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该申请吗？','?Page=" + currentPage + "&delID=" + sdr["AppID"].ToString() + "');return false;\" >删除</a>";
                    Html = Html + "</td>";
                    Html = Html + "</tr>\r\n";
                }
                sdr.Close();
                sdr.Dispose();
                Html = Html + "<tr>";
                // The colspan of 6 matches the six header cells of the application table.
                Html = Html + "<td colspan=\"6\" class=\"spage\">";
                Html = Html + LorvobexFunction.PageShow("?", sContPage, currentPage);
                Html = Html + "</td>";
                Html = Html + "</tr>\r\n";
                Html = Html + "</table>\n";
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_15<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return Html;
        }
        #endregion

        #region 统计
        /// <summary>
        /// 管理 - 更新统计（先清零，再按分组重新统计）
        /// </summary>
        public static void CountUpdate()
        {
            try
            {
                // Counts are zeroed first because the grouped queries below return only IDs that
                // still have children. A topic with no replies left would otherwise keep its old
                // count.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [PostCount]=0", null);
                // The group topic and reply counts are reset together, then filled in by the two
                // separate passes below.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Groups] set [TopicCount]=0,[PostCount]=0", null);
                // User counts are reset the same way, then recomputed from topics and replies by
                // author.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [TopicCount]=0,[PostCount]=0", null);
                //话题回复数
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [TopicID],count([PostID]) as cPost from [Lorvobex_Posts] group by [TopicID]", null);
                while (sdr.Read())
                {
                    // Each update runs while the grouped reader is still open. For example, a
                    // topic with 5 replies ends with PostCount 5.
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Topics] set [PostCount]=" + Convert.ToInt32(sdr["cPost"].ToString()) + " where [TopicID]=" + Convert.ToInt32(sdr["TopicID"].ToString()), null);
                }
                sdr.Close();
                sdr.Dispose();
                //小组话题数
                SqlDataReader sdr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupID],count([TopicID]) as cTopic from [Lorvobex_Topics] group by [GroupID]", null);
                while (sdr2.Read())
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Groups] set [TopicCount]=" + Convert.ToInt32(sdr2["cTopic"].ToString()) + " where [GroupID]=" + Convert.ToInt32(sdr2["GroupID"].ToString()), null);
                }
                sdr2.Close();
                sdr2.Dispose();
                //小组回复数
                SqlDataReader sdr3 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupID],count([PostID]) as cPost from [Lorvobex_Posts] group by [GroupID]", null);
                while (sdr3.Read())
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Groups] set [PostCount]=" + Convert.ToInt32(sdr3["cPost"].ToString()) + " where [GroupID]=" + Convert.ToInt32(sdr3["GroupID"].ToString()), null);
                }
                sdr3.Close();
                sdr3.Dispose();
                //会员话题数
                SqlDataReader sdr4 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID],count([TopicID]) as cTopic from [Lorvobex_Topics] group by [UserID]", null);
                while (sdr4.Read())
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [TopicCount]=" + Convert.ToInt32(sdr4["cTopic"].ToString()) + " where [UserID]=" + Convert.ToInt32(sdr4["UserID"].ToString()), null);
                }
                sdr4.Close();
                sdr4.Dispose();
                //会员回复数
                SqlDataReader sdr5 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID],count([PostID]) as cPost from [Lorvobex_Posts] group by [UserID]", null);
                while (sdr5.Read())
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [PostCount]=" + Convert.ToInt32(sdr5["cPost"].ToString()) + " where [UserID]=" + Convert.ToInt32(sdr5["UserID"].ToString()), null);
                }
                sdr5.Close();
                sdr5.Dispose();
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Grp_16<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }
        #endregion

        #region 邮件服务
        /// <summary>
        /// 公用 - 发送邮件（0 帐号激活，1 找回密码）
        /// </summary>
        public static void SvcSend(int mUserID, int mSvcType)
        {
            try
            {
                // The "N" format gives 32 hex digits without hyphens; this code is what the mailed
                // link carries.
                string sCode = Guid.NewGuid().ToString("N");
                // Any earlier code for the same user and type is deleted first, so only the newest
                // link of that type is found by SvcGet.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Svcs] where [UserID]=" + mUserID + " and [SvcType]=" + mSvcType, null);
                // AddTime is written as DateTime.Now converted to text with the current culture,
                // inside quotes in the statement.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "insert into [Lorvobex_Svcs]([UserID],[SvcType],[SvcCode],[AddTime]) values(" + mUserID + "," + mSvcType + ",'" + sCode + "','" + DateTime.Now + "')", null);
                string sUserName = "";
                string sNickName = "";
                // UserName is used below as the recipient address. If the user row is missing,
                // both names stay empty.
                SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserName],[NickName] from [Lorvobex_Users] where [UserID]=" + mUserID, null);
                if (sdr.Read())
                {
                    sUserName = LorvobexFunction.OutputText(sdr["UserName"].ToString());
                    sNickName = LorvobexFunction.OutputText(sdr["NickName"].ToString());
                }
                sdr.Close();
                sdr.Dispose();
                //网站与邮件设置
                string sSiteUrl = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteUrl")).TrimEnd('/');
                string sSiteName = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteName"));
                string sSmtp = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ServerSmtp"));
                string sMailUser = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ServerUserName"));
                string sMailPass = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ServerPassword"));
                // Activation is the default: any type other than 1 gets the activation subject and
                // link.
                string sSubject = "帐号激活";
                // With suffix "html", the link is the site address followed by /active.html?id=
                // and the code.
                string sLink = sSiteUrl + "/active." + LorvobexHtml.gRwSuffix + "?id=" + sCode;
                if (mSvcType == 1)
                {
                    sSubject = "找回密码";
                    // Type 1 switches both the subject and the target page, to the password-reset
                    // page.
                    sLink = sSiteUrl + "/setpass." + LorvobexHtml.gRwSuffix + "?id=" + sCode;
                }
                // The nickname, already passed through OutputText, is HTML-encoded again for the
                // mail body.
                string sBody = "<p>" + HttpUtility.HtmlEncode(sNickName) + "，您好：</p>";
                sBody = sBody + "<p>请点击下面的链接" + sSubject + "：</p>";
                sBody = sBody + "<p><a href=\"" + sLink + "\" target=\"_blank\">" + sLink + "</a></p>";
                sBody = sBody + "<p>" + HttpUtility.HtmlEncode(sSiteName) + "</p>";
                // The sender is the configured SMTP user name; the recipient is the member's
                // UserName.
                MailMessage sMail = new MailMessage(sMailUser, sUserName);
                sMail.Subject = sSubject + " - " + sSiteName;
                sMail.Body = sBody;
                sMail.IsBodyHtml = true;
                // Body and subject are sent as UTF-8 so the Chinese text stays intact.
                sMail.BodyEncoding = System.Text.Encoding.UTF8;
                sMail.SubjectEncoding = System.Text.Encoding.UTF8;
                //服务器：host 或 host:port
                string sHost = sSmtp;
                // The server setting may be "host" or "host:port". For example, "host:587" gives
                // host "host" and port 587; without a colon, port 25 is used.
                int sPort = 25;
                // The check is IndexOf > 0, so a colon in the first position is not treated as a
                // separator and the whole string is used as the host.
                if (sSmtp.IndexOf(":") > 0)
                {
                    sHost = sSmtp.Substring(0, sSmtp.IndexOf(":"));
                    // A non-numeric port makes Convert.ToInt32 throw, which ends in the catch
                    // block.
                    sPort = Convert.ToInt32(sSmtp.Substring(sSmtp.IndexOf(":") + 1));
                }
                SmtpClient sClient = new SmtpClient(sHost, sPort);
                // Credentials are attached only when a password is configured; otherwise the mail
                // is sent without authentication.
                if (string.Compare(sMailPass, "") != 0)
                {
                    sClient.Credentials = new NetworkCredential(sMailUser, sMailPass);
                }
                sClient.Send(sMail);
                // The message is disposed only after a successful send; a failure goes straight to
                // the catch block.
                sMail.Dispose();
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Svc_A01<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
        }

        /// <summary>
        /// 公用 - 读取邮件链接（返回会员编号，无效返回0；激活时解锁帐号）
        /// </summary>
        public static int SvcGet()
        {
            // 0 is returned when there is no id value, no matching code, or an error.
            int returnID = 0;
            try
            {
                // The id value is taken from the request indexer, which searches the query string,
                // the form, cookies and server variables.
                if (HttpContext.Current.Request["id"] != null)
                {
                    int sUserID = 0;
                    int sSvcType = 0;
                    // The code is matched as a parameter against SvcCode. If no row matches, the
                    // user ID and type both stay 0.
                    SqlDataReader sdr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Svcs] where [SvcCode]=@SvcCode", new SqlParameter[] { new SqlParameter("@SvcCode", HttpContext.Current.Request["id"].ToString()) });
                    if (sdr.Read())
                    {
                        sUserID = Convert.ToInt32(sdr["UserID"].ToString());
                        sSvcType = Convert.ToInt32(sdr["SvcType"].ToString());
                    }
                    sdr.Close();
                    sdr.Dispose();
                    // Only activation codes (type 0) are acted on here. A reset code (type 1) is
                    // left in place and its user ID is still returned.
                    if (sUserID > 0 && sSvcType == 0)
                    {
                        // Activation clears IsLocked on the member, then deletes the code, so the
                        // same activation link finds nothing a second time.
                        LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [IsLocked]=0 where [UserID]=" + sUserID, null);
                        LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "delete from [Lorvobex_Svcs] where [SvcCode]=@SvcCode", new SqlParameter[] { new SqlParameter("@SvcCode", HttpContext.Current.Request["id"].ToString()) });
                    }
                    // The user ID is returned for either type, letting the caller tell which
                    // account the link belongs to.
                    returnID = sUserID;
                }
            }
            catch (Exception ex) { HttpContext.Current.Response.Write("Svc_A02<br/>" + ex.Message.ToString()); HttpContext.Current.Response.End(); }
            return returnID;
        }
        #endregion
    }
}
