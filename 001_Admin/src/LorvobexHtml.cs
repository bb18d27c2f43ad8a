/*
 * Builds the forum's front-end pages as HTML strings. Each one loads a theme template, swaps
 * page-specific placeholder tokens for markup built from SQL query rows, and passes the result to
 * SiteE last so site-wide tokens get filled. That last step matters because GroupE and FaceE emit
 * the {site:theme} token, and only SiteE resolves it. All methods share the static rewrite suffix,
 * theme path and page size. RewriterFile writes the URL rewrite rules, and PageCreate renders one
 * page to a static file and stores its link for PagesE. Most failures write a short error code and
 * message to the response and end it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorvobex.Group
{
    /// <summary>
    /// Lorvobex.Group Html 的摘要说明。
    /// </summary>
    public class LorvobexHtml
    {
        #region 基础信息--

        /// <summary>
        /// Read once when the type is first used, so later changes to the config file are not seen
        /// here. Every generated link appends it: with "html", topic 5 becomes "/topic/5.html".
        /// RewriterFile takes its suffix as a parameter instead of reading this field.
        /// </summary>
        public static string gRwSuffix = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.RwSuffix"));    // 伪静态后缀
        /// <summary>
        /// Virtual path prefix for templates and the value of {site:theme}. It is joined directly
        /// to "template/", so it must end with a slash. It is shared by all requests until
        /// UpThemePath replaces it.
        /// </summary>
        static string gThemePath = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ThemePath"));          // 主题目录
        /// <summary>
        /// Used by PageSql for the TOP size and skip count, and by PageNum to turn a row count into
        /// a page count. The link window in PagingE does not depend on it.
        /// </summary>
        static int gPageSize = 20;          // 每页条数

        /// <summary>
        /// 更新主题目录
        /// </summary>
        /// <param name="mThemePath">主题目录</param>
        public static void UpThemePath(string mThemePath)
        {
            // The field is static, so the new theme applies to every later render in the process,
            // not just the current request.
            gThemePath = mThemePath;
        }

        #endregion

        #region 文件读写--

        /// <summary>
        /// 读取指定文件
        /// </summary>
        /// <param name="HtmlPath">模板路径</param>
        static string HtmlRead(string HtmlPath)
        {
            // Returned unchanged when the file is missing or unreadable. The message then stands
            // in for the template text and still goes through every later token replacement.
            string Result = "模板不存在!";
            try
            {
                // The virtual path is mapped against the site root and the file is decoded as
                // UTF-8.
                StreamReader sr = new StreamReader(HttpContext.Current.Server.MapPath(HtmlPath), Encoding.GetEncoding("utf-8"));
                Result = sr.ReadToEnd();
                sr.Close();
            }
            catch
            {
            }
            return Result;
        }

        /// <summary>
        /// 读取当前主题的模板，并包含头部、底部
        /// </summary>
        /// <param name="mName">模板名称</param>
        static string TemplateRead(string mName)
        {
            // The path is the theme prefix plus "template/" plus the name, so "topic" reads
            // "<theme>template/topic.html". Header and footer are inserted before any other
            // replacement, so tokens inside them are filled by the same later passes as the body.
            string strHtml = HtmlRead(gThemePath + "template/" + mName + ".html");
            // Replace substitutes every occurrence. Header and footer are re-read from disk on
            // each call; nothing is cached.
            strHtml = strHtml.Replace("{inc:header}", HtmlRead(gThemePath + "template/header.html"));
            strHtml = strHtml.Replace("{inc:footer}", HtmlRead(gThemePath + "template/footer.html"));
            return strHtml;
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fileContent">文件内容</param>
        /// <param name="filePath">创建路径</param>
        static void HtmlCreate(string fileContent, string filePath)
        {
            try
            {
                // FolderCreat receives the same virtual path before the writer opens the mapped
                // file.
                LorvobexFunction.FolderCreat(filePath);
                // The append flag is false, so an existing file is overwritten rather than
                // extended.
                StreamWriter sr = new StreamWriter(HttpContext.Current.Server.MapPath(filePath), false, Encoding.GetEncoding("utf-8"));
                sr.Write(fileContent);
                sr.Flush();
                sr.Close();
            }
            catch (Exception er)
            {
                // Htm_A02 identifies this method in the output. Response.End stops the request, so
                // callers such as RewriterFile and PageCreate do not carry on after a failed
                // write.
                HttpContext.Current.Response.Write("Htm_A02<br/>" + er.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 按后缀生成URL重写规则 /xml/rewriter.config
        /// </summary>
        /// <param name="mSuffix">伪静态后缀</param>
        public static void RewriterFile(string mSuffix)
        {
            // Escaping makes regex metacharacters in the suffix literal, so a suffix containing
            // "." matches only a literal dot.
            string S = Regex.Escape(mSuffix);
            string strxml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<rewriter>\r\n";
            // With suffix "html", "/topic/42.html" matches this pattern and is sent to
            // "/topic.aspx?tid=42". The (\d+) group allows only digits, so "/topic/abc.html" gets
            // no rule.
            strxml += RuleE("^/topic/(\\d+)\\." + S + "$", "/topic.aspx?tid=$1");
            strxml += RuleE("^/group/(\\d+)\\." + S + "$", "/group.aspx?gid=$1");
            strxml += RuleE("^/tag/(\\d+)\\." + S + "$", "/tag.aspx?tid=$1");
            strxml += RuleE("^/user/(\\d+)\\." + S + "$", "/user.aspx?uid=$1");
            // aspx 后缀时单页即为真实文件
            if (String.Compare(mSuffix, "aspx", true) != 0)
            {
                // The case-insensitive compare skips these rules for "aspx" or "ASPX", because
                // "/index.aspx" then already names the real file. With "html",
                // "/user/profile.html" maps to "/user/profile.aspx".
                strxml += RuleE("^/user/(profile|password)\\." + S + "$", "/user/$1.aspx");
                // "/search.html" maps to "/search.aspx". Page names not in this alternation get no
                // rule, so adding a new front page means extending it.
                strxml += RuleE("^/(index|explore|rank|search|login|register|quit|getpass|setpass|active|apply|topic_add|topic_edit)\\." + S + "$", "/$1.aspx");
            }
            strxml += "</rewriter>";
            // The whole rules file is rebuilt and overwritten on each call. A write failure ends
            // the response through HtmlCreate with Htm_A02.
            HtmlCreate(strxml, "/xml/rewriter.config");
        }

        /// <summary>
        /// Concatenates the pattern and target verbatim into one rule element followed by CRLF.
        /// RewriterFile appends these in order between the root tags.
        /// </summary>
        static string RuleE(string mLookFor, string mSendTo)
        {
            return "<rule><lookfor>" + mLookFor + "</lookfor><sendto>" + mSendTo + "</sendto></rule>\r\n";
        }

        #endregion

        #region 替换标签函数--

        /// <summary>
        /// 替换系统参数
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        static string SiteE(string strHtml)
        {
            try
            {
                // Member and page-link markup goes in first. {site:theme} comes last, after all
                // inserted markup, so default icon and face paths already placed by the list
                // builders are resolved.
                strHtml = strHtml.Replace("{func:member}", MemberE());
                strHtml = strHtml.Replace("{func:pages}", PagesE());
                // Site values are read from the XML config on every call, so rendered pages follow
                // the current config, unlike the cached gRwSuffix.
                strHtml = strHtml.Replace("{site:url}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteUrl")));
                strHtml = strHtml.Replace("{site:name}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteName")));
                strHtml = strHtml.Replace("{site:keywords}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteKey")));
                strHtml = strHtml.Replace("{site:description}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteDes")));
                strHtml = strHtml.Replace("{site:suffix}", gRwSuffix);
                // This must stay after every other insertion, including those done by callers
                // before SiteE. FaceE and GroupE emit this token instead of a real path.
                strHtml = strHtml.Replace("{site:theme}", gThemePath);
            }
            catch (Exception ex)
            {
                // Htm_E01 marks a failure here, including a database error raised inside PagesE.
                HttpContext.Current.Response.Write("Htm_E01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 当前登录会员ID，未登录为0
        /// </summary>
        static int UserE()
        {
            // 0 is the not-logged-in value; MemberE, out_topic and out_user_profile all test
            // against it.
            int Result = 0;
            try
            {
                // Only the UserID subkey is read. A missing subkey makes ToString throw and a
                // non-numeric value makes Convert throw; both are swallowed, leaving 0.
                if (HttpContext.Current.Request.Cookies["fUser"] != null)
                {
                    Result = Convert.ToInt32(HttpContext.Current.Request.Cookies["fUser"]["UserID"].ToString());
                }
            }
            catch
            {
            }
            return Result;
        }

        /// <summary>
        /// 会员登录状态
        /// </summary>
        static string MemberE()
        {
            // UserE runs again below for the user link. Both calls read the same cookie, so they
            // yield the same ID.
            if (UserE() == 0)
            {
                return "<a href=\"/login." + gRwSuffix + "\">登录</a> <a href=\"/register." + gRwSuffix + "\">注册</a>";
            }
            HttpCookie fUser = HttpContext.Current.Request.Cookies["fUser"];
            // The NickName subkey is URL-decoded for display. With user 7 and suffix "html", the
            // first link is "/user/7.html".
            return "<a href=\"/user/" + UserE() + "." + gRwSuffix + "\">" + HttpUtility.UrlDecode(fUser["NickName"]) + "</a> <a href=\"/user/profile." + gRwSuffix + "\">个人设置</a> <a href=\"/user/password." + gRwSuffix + "\">修改密码</a> <a href=\"/quit." + gRwSuffix + "\">退出</a>";
        }

        /// <summary>
        /// 单页链接
        /// </summary>
        static string PagesE()
        {
            string Result = "";
            // Rows are ordered by OrderID, with ties falling back to ascending PageID. VisitUrl is
            // the path PageCreate stores when it writes the static file.
            SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Pages] order by [OrderID],[PageID]");
            while (dr.Read())
            {
                // Each link is followed by a space. An empty table yields an empty string.
                Result += "<a href=\"" + dr["VisitUrl"].ToString() + "\">" + LorvobexFunction.OutputText(dr["PageTitle"].ToString()) + "</a> ";
            }
            // There is no try here, so a query failure propagates to SiteE's catch and is reported
            // as Htm_E01.
            dr.Close();
            dr.Dispose();
            return Result;
        }

        /// <summary>
        /// 时间格式
        /// </summary>
        static string TimeE(object mTime)
        {
            try
            {
                // Produces a 24-hour "yyyy-MM-dd HH:mm" string. Any value that cannot be
                // converted, such as a DBNull column, lands in the catch and renders as empty.
                return Convert.ToDateTime(mTime).ToString("yyyy-MM-dd HH:mm");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 会员头像，未上传用主题默认头像
        /// </summary>
        static string FaceE(string mFace)
        {
            // Returns a token rather than a path, so the result must pass through SiteE to become
            // a real URL. Only an exactly empty string triggers the default.
            return String.Compare(mFace, "") == 0 ? "{site:theme}images/face.png" : mFace;
        }

        #endregion

        #region 列表函数--

        /// <summary>
        /// 话题列表
        /// </summary>
        /// <param name="mSql">查询语句</param>
        static string TopicE(string mSql)
        {
            string Result = "";
            try
            {
                // mSql runs as given. It must return IsTop, IsDigest, IsElite, TopicID, Title,
                // UserID, NickName, PostCount, ViewCount and UpdateTime, which select * on
                // Lorvobex_Topics supplies.
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, mSql);
                while (dr.Read())
                {
                    string xFlag = "";
                    // Each flag shows its mark only when it equals 1. An empty or non-numeric
                    // value fails conversion and ends the response with Htm_F01. The marks are
                    // appended in the fixed order top, digest, elite.
                    if (Convert.ToInt32(dr["IsTop"].ToString()) == 1) { xFlag += " <em>顶</em>"; }
                    if (Convert.ToInt32(dr["IsDigest"].ToString()) == 1) { xFlag += " <em>精</em>"; }
                    if (Convert.ToInt32(dr["IsElite"].ToString()) == 1) { xFlag += " <em>荐</em>"; }
                    // Each row becomes one list item ending in CRLF. With no rows the result is
                    // empty, leaving the template's list empty.
                    Result += "<li><a href=\"/topic/" + dr["TopicID"].ToString() + "." + gRwSuffix + "\">" + LorvobexFunction.OutputText(dr["Title"].ToString()) + "</a>" + xFlag;
                    Result += " <span><a href=\"/user/" + dr["UserID"].ToString() + "." + gRwSuffix + "\">" + LorvobexFunction.OutputText(dr["NickName"].ToString()) + "</a> 回复" + dr["PostCount"].ToString() + " 浏览" + dr["ViewCount"].ToString() + " " + TimeE(dr["UpdateTime"]) + "</span></li>\r\n";
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_F01. Any rows already built are discarded because the response ends.
                HttpContext.Current.Response.Write("Htm_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 小组列表
        /// </summary>
        /// <param name="mSql">查询语句</param>
        static string GroupE(string mSql)
        {
            string Result = "";
            try
            {
                // Needs GroupIcon, GroupID, GroupName, TopicCount and PostCount from each row.
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, mSql);
                while (dr.Read())
                {
                    string xIcon = dr["GroupIcon"].ToString();
                    // An empty icon falls back to the theme token, which SiteE later turns into
                    // the theme's default group image.
                    if (String.Compare(xIcon, "") == 0) { xIcon = "{site:theme}images/group.png"; }
                    Result += "<li><a href=\"/group/" + dr["GroupID"].ToString() + "." + gRwSuffix + "\"><img src=\"" + xIcon + "\" width=\"48\" height=\"48\" alt=\"\" />" + LorvobexFunction.OutputText(dr["GroupName"].ToString()) + "</a> <span>话题" + dr["TopicCount"].ToString() + " 回复" + dr["PostCount"].ToString() + "</span></li>\r\n";
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_F02 marks a failure in the group list.
                HttpContext.Current.Response.Write("Htm_F02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 会员列表
        /// </summary>
        /// <param name="mSql">查询语句</param>
        static string UserListE(string mSql)
        {
            string Result = "";
            try
            {
                // Needs UserID, UserFace, NickName, TopicCount and PostCount. The avatar goes
                // through FaceE, so its default also waits for SiteE.
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, mSql);
                while (dr.Read())
                {
                    Result += "<li><a href=\"/user/" + dr["UserID"].ToString() + "." + gRwSuffix + "\"><img src=\"" + FaceE(dr["UserFace"].ToString()) + "\" width=\"48\" height=\"48\" alt=\"\" />" + LorvobexFunction.OutputText(dr["NickName"].ToString()) + "</a> <span>话题" + dr["TopicCount"].ToString() + " 回复" + dr["PostCount"].ToString() + "</span></li>\r\n";
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_F03 marks a failure in the member list.
                HttpContext.Current.Response.Write("Htm_F03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 标签列表
        /// </summary>
        /// <param name="mSql">查询语句</param>
        static string TagE(string mSql)
        {
            string Result = "";
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, mSql);
                while (dr.Read())
                {
                    // Tags come out as inline anchors separated by spaces, not list items, so
                    // templates place them straight into running text.
                    Result += "<a href=\"/tag/" + dr["TagID"].ToString() + "." + gRwSuffix + "\">" + LorvobexFunction.OutputText(dr["TagName"].ToString()) + "</a> ";
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_F04 marks a failure in the tag list.
                HttpContext.Current.Response.Write("Htm_F04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 分页查询语句
        /// </summary>
        static string PageSql(string mTable, string mKey, string mWhere, string mOrder, int currentPage)
        {
            // Page numbers below 1 are treated as page 1. There is no upper clamp: a page past the
            // end returns an empty list.
            if (currentPage < 1) { currentPage = 1; }
            // Pages by exclusion. For page 3 with size 20, the inner query takes the first 40 keys
            // in mOrder order and the outer query takes the next 20 not among them; page 1 uses
            // "top 0", which excludes nothing. mWhere appears twice and is followed by " and ", so
            // it must be a non-empty condition. mOrder is used in both places so the skipped keys
            // are exactly the earlier pages.
            return "select top " + gPageSize + " * from [" + mTable + "] where " + mWhere + " and [" + mKey + "] not in (select top " + gPageSize * (currentPage - 1) + " [" + mKey + "] from [" + mTable + "] where " + mWhere + " order by " + mOrder + ") order by " + mOrder;
        }

        /// <summary>
        /// 总页数
        /// </summary>
        static int PageNum(string mTable, string mWhere)
        {
            // Counts with the same table and condition that PageSql pages over, so the page total
            // matches the list.
            int xCount = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [" + mTable + "] where " + mWhere);
            // Ceiling division: 45 rows give (45+19)/20 = 3 pages, 40 give 2 and 0 give 0.
            return (xCount + gPageSize - 1) / gPageSize;
        }

        /// <summary>
        /// 生成翻页函数
        /// </summary>
        /// <param name="SiteURL">页面URL，后接页码</param>
        /// <param name="PageCount">总页数</param>
        /// <param name="CurrentPage">当前页码</param>
        static string PagingE(string SiteURL, int PageCount, int CurrentPage)
        {
            string Result = "";
            // Half-width of the window of numbered links around the current page.
            int Nums = 5;       // 循环5页
            // The window starts up to 5 pages before the current one, never below 1.
            int I = Math.Max(1, CurrentPage - Nums);
            // The window ends 5 past the current page but reaches at least page 11, capped at
            // PageCount. For page 8 of 20, I=3 and II=13, giving links 3 to 13. For page 1 of 20,
            // I=1 and II=11. For page 20 of 20, I=15 and II=20.
            int II = Math.Min(PageCount, Math.Max(CurrentPage + Nums, 2 * Nums + 1));
            if (CurrentPage > 1)
            {
                // SiteURL ends with the page parameter and "=", so the number is appended
                // directly, as in "?pn=7". On the first page, the previous link is shown as plain
                // text instead.
                Result += "<a href=\"" + SiteURL + (CurrentPage - 1) + "\">上一页</a>";
            }
            else
            {
                Result += "<font>上一页</font>";
            }
            // The upper bound is inclusive. With PageCount 0, II is 0 and no numbers are written.
            for (int i = I; i < II + 1; i++)
            {
                if (i == CurrentPage)
                {
                    // The current page is shown as a span, not a link.
                    Result += "<span>" + i + "</span>&nbsp;";
                }
                else
                {
                    Result += "<a href=\"" + SiteURL + i + "\">" + i + "</a>&nbsp;";
                }
            }
            // When PageCount is 0 or the current page is the last, the next link is shown as plain
            // text.
            if (CurrentPage < PageCount)
            {
                Result += "<a href=\"" + SiteURL + (CurrentPage + 1) + "\">下一页</a>";
            }
            else
            {
                Result += "<font>下一页</font>";
            }
            return Result;
        }

        /// <summary>
        /// 分页话题列表：替换 {func:topics}、{func:paging}
        /// </summary>
        static string TopicPageE(string strHtml, string mWhere, string mOrder, int currentPage, string mUrl)
        {
            // The list and the page total use the same mWhere, so they agree. mUrl must end with
            // the page parameter name and "=" for PagingE.
            strHtml = strHtml.Replace("{func:topics}", TopicE(PageSql("Lorvobex_Topics", "TopicID", mWhere, mOrder, currentPage)));
            strHtml = strHtml.Replace("{func:paging}", PagingE(mUrl, PageNum("Lorvobex_Topics", mWhere), currentPage));
            return strHtml;
        }

        #endregion

        #region 前台页面--

        /// <summary>
        /// 首页
        /// </summary>
        public static string out_index()
        {
            // Every list is inserted before SiteE so the {site:theme} defaults inside group and
            // user markup get resolved.
            string strHtml = TemplateRead("index");
            // Up to 8 elite groups, newest GroupID first.
            strHtml = strHtml.Replace("{func:elitegroups}", GroupE("select top 8 * from [Lorvobex_Groups] where [IsElite]=1 order by [GroupID] DESC"));
            strHtml = strHtml.Replace("{func:groups}", GroupE("select top 12 * from [Lorvobex_Groups] order by [UpdateTime] DESC,[GroupID] DESC"));
            // Public topic lists show only rows with IsAudit=0; every topic query in this class
            // filters the same way.
            strHtml = strHtml.Replace("{func:newtopics}", TopicE("select top 10 * from [Lorvobex_Topics] where [IsAudit]=0 order by [TopicID] DESC"));
            strHtml = strHtml.Replace("{func:tags}", TagE("select top 30 * from [Lorvobex_Tags] where [IsElite]=1 order by [TagID] DESC"));
            strHtml = strHtml.Replace("{func:experts}", UserListE("select top 8 * from [Lorvobex_Users] where [IsExpert]=1 order by [UserID] DESC"));
            return SiteE(strHtml);
        }

        /// <summary>
        /// 发现话题
        /// </summary>
        public static string out_explore()
        {
            string strHtml = TemplateRead("explore");
            // Three lists from one table: the newest 20, the newest 10 marked elite or digest, and
            // the 10 most viewed with TopicID as the tiebreak.
            strHtml = strHtml.Replace("{func:newtopics}", TopicE("select top 20 * from [Lorvobex_Topics] where [IsAudit]=0 order by [TopicID] DESC"));
            strHtml = strHtml.Replace("{func:elitetopics}", TopicE("select top 10 * from [Lorvobex_Topics] where [IsAudit]=0 and ([IsElite]=1 or [IsDigest]=1) order by [TopicID] DESC"));
            strHtml = strHtml.Replace("{func:hottopics}", TopicE("select top 10 * from [Lorvobex_Topics] where [IsAudit]=0 order by [ViewCount] DESC,[TopicID] DESC"));
            return SiteE(strHtml);
        }

        /// <summary>
        /// 排行榜
        /// </summary>
        public static string out_rank()
        {
            string strHtml = TemplateRead("rank");
            // Groups rank by PostCount, then TopicCount, then ascending GroupID, so equal counts
            // keep a stable order.
            strHtml = strHtml.Replace("{func:rankgroups}", GroupE("select top 10 * from [Lorvobex_Groups] order by [PostCount] DESC,[TopicCount] DESC,[GroupID]"));
            // Members rank by TopicCount, then PostCount, then ascending UserID.
            strHtml = strHtml.Replace("{func:rankusers}", UserListE("select top 10 * from [Lorvobex_Users] order by [TopicCount] DESC,[PostCount] DESC,[UserID]"));
            strHtml = strHtml.Replace("{func:experts}", UserListE("select top 10 * from [Lorvobex_Users] where [IsExpert]=1 order by [UserID] DESC"));
            return SiteE(strHtml);
        }

        /// <summary>
        /// 小组页
        /// </summary>
        /// <param name="mGroupID">小组ID</param>
        /// <param name="currentPage">当前页码</param>
        public static string out_group(int mGroupID, int currentPage)
        {
            // Returned as the whole page when no group row matches, with no template or site
            // tokens.
            string strHtml = "小组不存在!";
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Groups] where [GroupID]=" + mGroupID);
                if (dr.Read())
                {
                    strHtml = TemplateRead("group");
                    string xIcon = dr["GroupIcon"].ToString();
                    if (String.Compare(xIcon, "") == 0) { xIcon = "{site:theme}images/group.png"; }
                    string xTags = "";
                    // GroupTags holds tag IDs in braces: "{3}{7}" runs one TagE query for 3 and
                    // then one for 7, concatenating the links in that order. Text outside braces
                    // is ignored, and an ID with no tag row adds nothing.
                    foreach (Match m in Regex.Matches(dr["GroupTags"].ToString(), @"\{(\d+)\}"))
                    {
                        xTags += TagE("select * from [Lorvobex_Tags] where [TagID]=" + m.Groups[1].Value);
                    }
                    // Group tokens are filled before TopicPageE and SiteE. Those later passes then
                    // fill the topic list, paging and site tokens.
                    strHtml = strHtml.Replace("{group:id}", mGroupID.ToString());
                    strHtml = strHtml.Replace("{group:name}", LorvobexFunction.OutputText(dr["GroupName"].ToString()));
                    strHtml = strHtml.Replace("{group:icon}", xIcon);
                    strHtml = strHtml.Replace("{group:intro}", LorvobexFunction.OutputText(dr["GroupIntro"].ToString()));
                    strHtml = strHtml.Replace("{group:keywords}", LorvobexFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{group:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    strHtml = strHtml.Replace("{group:topics}", dr["TopicCount"].ToString());
                    strHtml = strHtml.Replace("{group:posts}", dr["PostCount"].ToString());
                    strHtml = strHtml.Replace("{group:views}", dr["ViewCount"].ToString());
                    strHtml = strHtml.Replace("{group:tags}", xTags);
                    // Pinned topics come first, then the most recently updated. Paging links use
                    // the Page parameter, as in "/group/5.html?Page=2".
                    strHtml = TopicPageE(strHtml, "[IsAudit]=0 and [GroupID]=" + mGroupID, "[IsTop] DESC,[UpdateTime] DESC,[TopicID] DESC", currentPage, "/group/" + mGroupID + "." + gRwSuffix + "?Page=");
                    strHtml = SiteE(strHtml);
                }
                // The reader stays open while the nested tag, topic and count queries run, and is
                // closed only after rendering.
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_G01 marks a failure while rendering a group page.
                HttpContext.Current.Response.Write("Htm_G01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 话题页
        /// </summary>
        /// <param name="mTopicID">话题ID</param>
        /// <param name="currentPage">回复页码</param>
        public static string out_topic(int mTopicID, int currentPage)
        {
            // Returned as the whole page when the topic ID has no row.
            string strHtml = "话题不存在!";
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Topics] where [TopicID]=" + mTopicID);
                if (dr.Read())
                {
                    strHtml = TemplateRead("topic");
                    // The current user ID is read once and reused for the author tools and each
                    // reply's delete link.
                    int xUserID = UserE();
                    string xTools = "";
                    // & evaluates both sides, so the topic's UserID is converted even for
                    // anonymous visitors. The tools appear only when a logged-in user is the
                    // author.
                    if (xUserID > 0 & xUserID == Convert.ToInt32(dr["UserID"].ToString()))
                    {
                        xTools = "<a href=\"/topic_edit." + gRwSuffix + "?id=" + mTopicID + "\">编辑</a> <a href=\"/common/del.aspx?act=t&delid=" + mTopicID + "\" onclick=\"return confirm('确认删除吗');\">删除</a>";
                    }
                    // The locked notice is the default. The reply form replaces it only when
                    // IsLock is exactly 0.
                    string xForm = "<p class=\"locked\">话题已锁定，不能回复。</p>";
                    if (Convert.ToInt32(dr["IsLock"].ToString()) == 0)
                    {
                        // The form posts back to the topic's own rewritten URL, with act=save and
                        // the reply text in iContent.
                        xForm = "<form action=\"/topic/" + mTopicID + "." + gRwSuffix + "\" method=\"post\"><input type=\"hidden\" name=\"act\" value=\"save\" /><textarea name=\"iContent\" rows=\"6\" cols=\"70\"></textarea><br /><input type=\"submit\" value=\"发表回复\" /></form>";
                    }
                    strHtml = strHtml.Replace("{topic:id}", mTopicID.ToString());
                    strHtml = strHtml.Replace("{topic:title}", LorvobexFunction.OutputText(dr["Title"].ToString()));
                    strHtml = strHtml.Replace("{topic:content}", LorvobexFunction.OutputText(dr["Content"].ToString()));
                    strHtml = strHtml.Replace("{topic:nickname}", LorvobexFunction.OutputText(dr["NickName"].ToString()));
                    strHtml = strHtml.Replace("{topic:userid}", dr["UserID"].ToString());
                    strHtml = strHtml.Replace("{topic:time}", TimeE(dr["PubTime"]));
                    strHtml = strHtml.Replace("{topic:views}", dr["ViewCount"].ToString());
                    strHtml = strHtml.Replace("{topic:posts}", dr["PostCount"].ToString());
                    strHtml = strHtml.Replace("{topic:keywords}", LorvobexFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{topic:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    strHtml = strHtml.Replace("{group:id}", dr["GroupID"].ToString());
                    // The group name comes from a separate scalar query. Convert.ToString turns a
                    // null result into an empty name.
                    strHtml = strHtml.Replace("{group:name}", LorvobexFunction.OutputText(Convert.ToString(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupName] from [Lorvobex_Groups] where [GroupID]=" + dr["GroupID"].ToString()))));
                    strHtml = strHtml.Replace("{func:tools}", xTools);
                    strHtml = strHtml.Replace("{func:replyform}", xForm);

                    // 回复列表
                    string xWhere = "[IsAudit]=0 and [TopicID]=" + mTopicID;
                    string xPosts = "";
                    // A second reader is opened while dr is still open, and runs over the same
                    // paging helper as the topic lists.
                    SqlDataReader drp = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, PageSql("Lorvobex_Posts", "PostID", xWhere, "[PostID]", currentPage));
                    while (drp.Read())
                    {
                        xPosts += "<div class=\"post\"><p><a href=\"/user/" + drp["UserID"].ToString() + "." + gRwSuffix + "\">" + LorvobexFunction.OutputText(drp["NickName"].ToString()) + "</a> <span>" + TimeE(drp["PubTime"]) + "</span>";
                        // A delete link appears only on the viewer's own replies, using the same
                        // two-sided check as the topic tools.
                        if (xUserID > 0 & xUserID == Convert.ToInt32(drp["UserID"].ToString()))
                        {
                            xPosts += " <a href=\"/common/del.aspx?act=p&delid=" + drp["PostID"].ToString() + "\" onclick=\"return confirm('确认删除吗');\">删除</a>";
                        }
                        xPosts += "</p>" + LorvobexFunction.OutputText(drp["Content"].ToString()) + "</div>\r\n";
                    }
                    drp.Close();
                    drp.Dispose();
                    strHtml = strHtml.Replace("{func:posts}", xPosts);
                    // The page total comes from the same xWhere as the reply list, with links like
                    // "/topic/9.html?Page=2".
                    strHtml = strHtml.Replace("{func:paging}", PagingE("/topic/" + mTopicID + "." + gRwSuffix + "?Page=", PageNum("Lorvobex_Posts", xWhere), currentPage));
                    strHtml = SiteE(strHtml);
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_T01 marks a failure while rendering a topic page.
                HttpContext.Current.Response.Write("Htm_T01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 发表话题
        /// </summary>
        /// <param name="mGroupID">小组ID</param>
        public static string out_topic_add(int mGroupID)
        {
            string strHtml = TemplateRead("topic_add");
            strHtml = strHtml.Replace("{group:id}", mGroupID.ToString());
            // The group's existence is not checked: a missing group only leaves {group:name}
            // empty.
            strHtml = strHtml.Replace("{group:name}", LorvobexFunction.OutputText(Convert.ToString(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [GroupName] from [Lorvobex_Groups] where [GroupID]=" + mGroupID))));
            return SiteE(strHtml);
        }

        /// <summary>
        /// 编辑话题
        /// </summary>
        /// <param name="mTopicID">话题ID</param>
        public static string out_topic_edit(int mTopicID)
        {
            string strHtml = TemplateRead("topic_edit");
            // There is no try here. If the topic has no row, the topic tokens stay in the page as
            // literal text.
            SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Topics] where [TopicID]=" + mTopicID);
            if (dr.Read())
            {
                strHtml = strHtml.Replace("{topic:id}", mTopicID.ToString());
                // HtmlEncode runs after OutputText because these values go into form fields for
                // editing, where markup must show as text.
                strHtml = strHtml.Replace("{topic:title}", HttpUtility.HtmlEncode(LorvobexFunction.OutputText(dr["Title"].ToString())));
                strHtml = strHtml.Replace("{topic:content}", HttpUtility.HtmlEncode(LorvobexFunction.OutputText(dr["Content"].ToString())));
            }
            dr.Close();
            dr.Dispose();
            return SiteE(strHtml);
        }

        /// <summary>
        /// 标签页
        /// </summary>
        /// <param name="currentPage">当前页码</param>
        /// <param name="mTagID">标签ID</param>
        public static string out_tag(int currentPage, int mTagID)
        {
            // Returned as the whole page when the tag ID has no row.
            string strHtml = "标签不存在!";
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Tags] where [TagID]=" + mTagID);
                if (dr.Read())
                {
                    strHtml = TemplateRead("tag");
                    strHtml = strHtml.Replace("{tag:id}", mTagID.ToString());
                    strHtml = strHtml.Replace("{tag:name}", LorvobexFunction.OutputText(dr["TagName"].ToString()));
                    strHtml = strHtml.Replace("{tag:keywords}", LorvobexFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{tag:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    // Groups are matched by the brace-wrapped ID, the same format out_group
                    // parses. The braces keep tag 1 from matching "{12}".
                    strHtml = strHtml.Replace("{func:groups}", GroupE("select * from [Lorvobex_Groups] where [GroupTags] like '%{" + mTagID + "}%' order by [GroupID] DESC"));
                    // Topics are matched by the tag's name as a substring of Keywords, not by ID,
                    // so any keyword containing the name counts. Paging uses the pn parameter.
                    strHtml = TopicPageE(strHtml, "[IsAudit]=0 and [Keywords] like '%" + dr["TagName"].ToString() + "%'", "[TopicID] DESC", currentPage, "/tag/" + mTagID + "." + gRwSuffix + "?pn=");
                    strHtml = SiteE(strHtml);
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_G02 marks a failure while rendering a tag page.
                HttpContext.Current.Response.Write("Htm_G02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 话题搜索
        /// </summary>
        /// <param name="currentPage">当前页码</param>
        /// <param name="mKeys">搜索关键词（已InputText）</param>
        public static string Search(int currentPage, string mKeys)
        {
            string strHtml = TemplateRead("search");
            // A topic matches when Title, Intro or Keywords contains the term. The same condition
            // drives the total count, the list and the page total.
            string xWhere = "[IsAudit]=0 and ([Title] like '%" + mKeys + "%' or [Intro] like '%" + mKeys + "%' or [Keywords] like '%" + mKeys + "%')";
            strHtml = strHtml.Replace("{search:wd}", LorvobexFunction.OutputText(mKeys));
            // The total number of matches is shown separately from the paged list.
            strHtml = strHtml.Replace("{search:count}", LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Topics] where " + xWhere).ToString());
            // The paging URL carries the URL-encoded term, so each page link repeats the same
            // search.
            strHtml = TopicPageE(strHtml, xWhere, "[TopicID] DESC", currentPage, "/search." + gRwSuffix + "?wd=" + HttpUtility.UrlEncode(LorvobexFunction.OutputText(mKeys)) + "&pn=");
            return SiteE(strHtml);
        }

        /// <summary>
        /// 会员登录
        /// </summary>
        /// <param name="backurl">返回地址</param>
        public static string out_login(string backurl)
        {
            string strHtml = TemplateRead("login");
            string xEmail = "";
            // The login form's email field is prefilled from the remEmail cookie when present, and
            // left empty otherwise.
            if (HttpContext.Current.Request.Cookies["remEmail"] != null)
            {
                xEmail = HttpContext.Current.Request.Cookies["remEmail"].Value;
            }
            // The return address is attribute-encoded because it is placed inside an attribute
            // value.
            strHtml = strHtml.Replace("{login:backurl}", HttpUtility.HtmlAttributeEncode(backurl));
            strHtml = strHtml.Replace("{login:email}", xEmail);
            return SiteE(strHtml);
        }

        /// <summary>
        /// 会员注册
        /// </summary>
        /// <param name="backurl">返回地址</param>
        public static string out_register(string backurl)
        {
            return SiteE(TemplateRead("register").Replace("{register:backurl}", HttpUtility.HtmlAttributeEncode(backurl)));
        }

        /// <summary>
        /// 找回密码
        /// </summary>
        public static string out_getpass()
        {
            return SiteE(TemplateRead("getpass"));
        }

        /// <summary>
        /// 重设密码
        /// </summary>
        /// <param name="mID">邮件中的验证码</param>
        public static string out_setpass(string mID)
        {
            // The code from the email is URL-encoded before it is placed into the template.
            return SiteE(TemplateRead("setpass").Replace("{setpass:id}", HttpUtility.UrlEncode(mID)));
        }

        /// <summary>
        /// 申请创建小组
        /// </summary>
        public static string out_apply()
        {
            return SiteE(TemplateRead("apply"));
        }

        /// <summary>
        /// 会员主页
        /// </summary>
        /// <param name="mUserID">会员ID</param>
        /// <param name="currentPage">当前页码</param>
        public static string out_user(int mUserID, int currentPage)
        {
            // Returned as the whole page when the user ID has no row.
            string strHtml = "会员不存在!";
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users] where [UserID]=" + mUserID);
                if (dr.Read())
                {
                    strHtml = TemplateRead("user");
                    strHtml = strHtml.Replace("{user:id}", mUserID.ToString());
                    strHtml = strHtml.Replace("{user:nickname}", LorvobexFunction.OutputText(dr["NickName"].ToString()));
                    strHtml = strHtml.Replace("{user:face}", FaceE(dr["UserFace"].ToString()));
                    strHtml = strHtml.Replace("{user:sign}", LorvobexFunction.OutputText(dr["UserSign"].ToString()));
                    strHtml = strHtml.Replace("{user:topics}", dr["TopicCount"].ToString());
                    strHtml = strHtml.Replace("{user:posts}", dr["PostCount"].ToString());
                    strHtml = strHtml.Replace("{user:views}", dr["ViewCount"].ToString());
                    strHtml = strHtml.Replace("{user:addtime}", TimeE(dr["AddTime"]));
                    // The member's audited topics, newest first, paged with the pn parameter.
                    strHtml = TopicPageE(strHtml, "[IsAudit]=0 and [UserID]=" + mUserID, "[TopicID] DESC", currentPage, "/user/" + mUserID + "." + gRwSuffix + "?pn=");
                    strHtml = SiteE(strHtml);
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_U01 marks a failure while rendering a member page.
                HttpContext.Current.Response.Write("Htm_U01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 个人设置：头像、签名
        /// </summary>
        public static string out_user_profile()
        {
            string strHtml = TemplateRead("user_profile");
            // Uses the logged-in user. An anonymous visitor gives UserID 0, which matches no row
            // and leaves the profile tokens unreplaced.
            SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users] where [UserID]=" + UserE());
            if (dr.Read())
            {
                strHtml = strHtml.Replace("{user:face}", FaceE(dr["UserFace"].ToString()));
                // The signature is HTML-encoded after OutputText because it is edited in a form
                // field.
                strHtml = strHtml.Replace("{user:sign}", HttpUtility.HtmlEncode(LorvobexFunction.OutputText(dr["UserSign"].ToString())));
            }
            dr.Close();
            dr.Dispose();
            return SiteE(strHtml);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public static string out_user_password()
        {
            return SiteE(TemplateRead("user_password"));
        }

        #endregion

        #region 单页生成--

        /// <summary>
        /// 生成单页静态文件 /page/别名.html
        /// </summary>
        /// <param name="mPageID">单页ID，0为最新添加</param>
        public static void PageCreate(int mPageID)
        {
            try
            {
                // 0 selects the highest PageID, the latest added. On an empty table the scalar
                // result cannot be cast, which ends the response with Htm_P01.
                if (mPageID == 0)
                {
                    mPageID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select top 1 [PageID] from [Lorvobex_Pages] order by [PageID] DESC");
                }
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Pages] where [PageID]=" + mPageID);
                if (dr.Read())
                {
                    string mVisitFile = dr["VisitFile"].ToString();
                    // An empty VisitFile falls back to the ID, so page 12 is written to
                    // "/page/12.html". A VisitFile of "about" gives "/page/about.html".
                    if (String.Compare(mVisitFile, "") == 0)
                    {
                        mVisitFile = mPageID.ToString();       // 自定义生成文件名
                    }
                    string VisitUrl = "/page/" + mVisitFile + ".html";
                    string strHtml = TemplateRead("page");
                    strHtml = strHtml.Replace("{page:title}", LorvobexFunction.OutputText(dr["PageTitle"].ToString()));
                    strHtml = strHtml.Replace("{page:content}", LorvobexFunction.OutputText(dr["PageContent"].ToString()));
                    strHtml = strHtml.Replace("{page:keywords}", LorvobexFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{page:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    // Blanked before SiteE because the file is static and served to every visitor.
                    // Otherwise the generating user's login links would be baked into it.
                    strHtml = strHtml.Replace("{func:member}", "");
                    // VisitUrl is updated before SiteE runs, so {func:pages} in this file already
                    // lists the new link for this page.
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Pages] set [VisitUrl]=@VisitUrl where [PageID]=" + mPageID, new SqlParameter("@VisitUrl", VisitUrl));
                    // The file is written only after SiteE has filled the site tokens. A write
                    // failure ends the response with Htm_A02.
                    HtmlCreate(SiteE(strHtml), VisitUrl);
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Htm_P01 marks a failure while looking up or rendering the page.
                HttpContext.Current.Response.Write("Htm_P01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        #endregion
    }
}
