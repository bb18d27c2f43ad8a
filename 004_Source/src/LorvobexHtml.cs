/*
 * Builds the blog's static HTML by filling theme templates with database rows and XML site
 * settings, writing the results to files whose paths come from configurable URL patterns. Settings
 * are cached in static fields and refreshed only by UpBuild or UpThemePath. Rendering is a fixed
 * chain: HtmlRead turns newlines into a marker, FuncE expands repeating {func:…} blocks row by
 * row, SiteE fills settings and labels, CategoryE, UserE, PNextE and PostE fill single-record
 * tags, and HtmlCreate restores newlines and writes the file. HtmlPost, HtmlList and HtmlIndex run
 * this for posts, lists and the home page; Search, Tag and out_register return pages instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorvobex.Blog
{
    /// <summary>
    /// Lorvobex.Blog Html 的摘要说明。
    /// </summary>
    public class LorvobexHtml
    {
        #region 基础信息--

        /// <summary>
        /// These values are read from /xml/webconfig.config once, when the class is first used;
        /// later edits to that file have no effect here until UpBuild runs.
        /// </summary>
        public static int gPostAudit = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.PostAudit"));           // 文章审核
        public static int gCommentAudit = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CommentAudit"));     // 评论审核
        public static int gExtPic = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ExtPic"));                 // 提取内容图片
        public static int gCutPic = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CutPic"));                 // 生成缩略图
        public static int gCutWidth = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CutWidth"));             // 缩略图宽
        public static int gCutHeight = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CutHeight"));           // 缩略图高
        /// <summary>
        /// Theme folder prefix. Template paths are built as gThemePath + "template/" + file name,
        /// so the value needs a trailing '/'.
        /// </summary>
        static string gThemePath = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ThemePath"));    // 主题目录
        /// <summary>
        /// When 1, the public HtmlPost also regenerates the post's category list, author list and
        /// home page.
        /// </summary>
        static int gCreateAuto = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CreateAuto"));                // 自动生成
        /// <summary>
        /// URL patterns with {dir:…} placeholders that GetFileUrl fills in. Like the theme path,
        /// they pass through OutputText to undo InputText's encoding.
        /// </summary>
        static string gModelPost = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPost"));    // 文章链接规则
        static string gModelPage = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPage"));    // 页面链接规则
        static string gModelCategory = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelCategory"));  // 分类链接规则
        static string gModelUser = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelUser"));    // 作者链接规则

        /// <summary>
        /// 更新基础配置信息
        /// </summary>
        public static void UpBuild()
        {
            // Re-reads every cached setting, including the non-public ones; call it after the
            // settings file changes so that generated pages use the new values.
            gPostAudit = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.PostAudit"));
            gCommentAudit = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CommentAudit"));
            gExtPic = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ExtPic"));
            gCutPic = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CutPic"));
            gCutWidth = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CutWidth"));
            gCutHeight = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CutHeight"));
            gThemePath = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ThemePath"));
            gCreateAuto = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CreateAuto"));
            gModelPost = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPost"));
            gModelPage = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPage"));
            gModelCategory = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelCategory"));
            gModelUser = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelUser"));
        }

        /// <summary>
        /// 更新主题目录
        /// </summary>
        /// <param name="themePath">主题目录</param>
        public static void UpThemePath(string themePath)
        {
            // Changes only the theme folder, taken as given without OutputText, and leaves every
            // other cached setting as it was.
            gThemePath = themePath;
        }

        #endregion

        #region 文件读写--

        /// <summary>
        /// 获取生成文件目录
        /// </summary>
        /// <param name="mType">1:文章；2:页面；3:分类；4:作者</param>
        /// <param name="mCategoryDir">分类别名</param>
        /// <param name="mAddTime">文章添加时间</param>
        /// <param name="mVisitFile">自定义文件名</param>
        /// <param name="mUserID">作者ID</param>
        /// <returns>访问路径</returns>
        static string GetFileUrl(int mType, string mCategoryDir, DateTime mAddTime, string mVisitFile, int mUserID)
        {
            string mFileUrl = "";
            try
            {
                // mType selects the pattern: 1 post, 2 page, 3 category, 4 author. Any other value
                // leaves an empty pattern, so "" is returned.
                if (mType == 1) { mFileUrl = gModelPost; }
                if (mType == 2) { mFileUrl = gModelPage; }
                if (mType == 3) { mFileUrl = gModelCategory; }
                if (mType == 4) { mFileUrl = gModelUser; }
                // Placeholders missing from the pattern are ignored, so the date and user
                // arguments matter only when the pattern uses them. Example:
                // "/{dir:category}/{dir:fname}.html" with category "news" and file "hello" gives
                // "/news/hello.html".
                mFileUrl = mFileUrl.Replace("{dir:category}", mCategoryDir);
                mFileUrl = mFileUrl.Replace("{dir:year}", mAddTime.ToString("yyyy"));
                mFileUrl = mFileUrl.Replace("{dir:month}", mAddTime.ToString("MM"));
                mFileUrl = mFileUrl.Replace("{dir:day}", mAddTime.ToString("dd"));
                mFileUrl = mFileUrl.Replace("{dir:fname}", mVisitFile);
                mFileUrl = mFileUrl.Replace("{dir:user}", mUserID.ToString());
                // An empty category or file name leaves doubled slashes, which these two replaces
                // collapse, e.g. "//hello.html" becomes "/hello.html".
                mFileUrl = mFileUrl.Replace("///", "/").Replace("//", "/");
            }
            catch
            {
            }
            return mFileUrl;
        }

        /// <summary>
        /// 获取生成文件路径
        /// </summary>
        /// <param name="mFileUrl">访问路径</param>
        /// <param name="mPage">分页数</param>
        /// <returns>生成文件路径</returns>
        static string GetFilePath(string mFileUrl, int mPage)
        {
            string mFilePath = "";
            try
            {
                // Turns a visit URL into the file to write. A leading '/' is added, a URL not
                // ending in .html is treated as a folder holding index.html, and pages after the
                // first get "_n" before ".html". So "news" page 3 gives "/news/index_3.html",
                // "/a/b.html" page 2 gives "/a/b_2.html", and pages 0 and 1 get no suffix. An
                // empty URL makes Substring throw and returns "".
                mFilePath = mFileUrl;
                if (String.Compare(mFilePath.Substring(0, 1), "/") != 0)
                {
                    mFilePath = "/" + mFilePath;
                }
                if (!mFilePath.EndsWith(".html"))
                {
                    mFilePath = (mFilePath + "/index.html").Replace("//", "/");
                }
                if (mPage > 1)
                {
                    mFilePath = mFilePath.Insert(mFilePath.Length - 5, "_" + mPage);
                }
            }
            catch
            {
            }
            return mFilePath;
        }

        /// <summary>
        /// 获取文章访问路径（分类文章按文章规则，页面按页面规则）
        /// </summary>
        static string PostUrl(int mCategoryID, DateTime mAddTime, string mVisitFile, int mPostID)
        {
            // A post without its own file name is named by its ID. Category 0 marks a standalone
            // page, which uses the page pattern and no category folder.
            if (String.Compare(mVisitFile, "") == 0)
            {
                mVisitFile = mPostID.ToString();       // 无别名用ID
            }
            if (mCategoryID == 0)
            {
                return GetFileUrl(2, "", mAddTime, mVisitFile, 0);
            }
            return GetFileUrl(1, CategoryDir(mCategoryID), mAddTime, mVisitFile, 0);
        }

        /// <summary>
        /// 获取分类目录（无别名用ID）
        /// </summary>
        static string CategoryDir(int mCategoryID)
        {
            // A missing row or an empty CategoryDir converts to "", and then the category ID is
            // used as the folder name.
            string mDir = Convert.ToString(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [CategoryDir] from [Lorvobex_Categorys] where [CategoryID]=" + mCategoryID, null));
            if (String.Compare(mDir, "") == 0)
            {
                mDir = mCategoryID.ToString();
            }
            return mDir;
        }

        /// <summary>
        /// 读取模板文件
        /// </summary>
        /// <param name="HtmlPath">模板路径</param>
        static string HtmlRead(string HtmlPath)
        {
            // On any read failure, this fixed message text is returned as the template content
            // instead of an exception.
            string Result = "模板不存在!";
            try
            {
                StreamReader sr = new StreamReader(HttpContext.Current.Server.MapPath(HtmlPath), Encoding.GetEncoding("utf-8"));
                Result = sr.ReadToEnd();
                sr.Close();
                // Newlines become a marker so that FuncE's patterns, whose '.' does not cross
                // lines, can match blocks spanning several lines. HtmlCreate and the dynamic page
                // methods turn the marker back into newlines.
                Result = Result.Replace("\n", "【■▲■】");
            }
            catch
            {
            }
            return Result;
        }

        /// <summary>
        /// 创建HTML文件
        /// </summary>
        /// <param name="fileContent">文件内容</param>
        /// <param name="filePath">创建路径</param>
        static void HtmlCreate(string fileContent, string filePath)
        {
            try
            {
                // 如果目录不存在，先创建目录
                string xFileDir = filePath.Substring(0, filePath.LastIndexOf("/") + 1);
                // The folder is the part of the path through the last '/'; CreateDirectory also
                // creates missing parent folders.
                if (!Directory.Exists(HttpContext.Current.Server.MapPath(xFileDir)))
                {
                    Directory.CreateDirectory(HttpContext.Current.Server.MapPath(xFileDir));
                }
                // 创建文件
                StreamWriter sr = new StreamWriter(HttpContext.Current.Server.MapPath(filePath), false, Encoding.GetEncoding("utf-8"));
                // An existing file is overwritten (append is false), and HtmlRead's newline marker
                // becomes a real newline again before writing.
                sr.Write(fileContent.Replace("【■▲■】", "\n"));
                sr.Flush();
                sr.Close();
            }
            catch (Exception er)
            {
                // A write failure prints Htm_A02 with the message and ends the response, so any
                // batch in progress stops there.
                HttpContext.Current.Response.Write("Htm_A02<br/>" + er.Message);
                HttpContext.Current.Response.End();
            }
        }

        #endregion

        #region 替换标签函数--

        /// <summary>
        /// 替换系统参数和饰件
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        static string SiteE(string strHtml)
        {
            try
            {
                // Site values are fetched through XMLRead on every call; only {site:theme} uses a
                // cached field.
                strHtml = strHtml.Replace("{site:title}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteTitle")));
                strHtml = strHtml.Replace("{site:subtitle}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SubTitle")));
                strHtml = strHtml.Replace("{site:url}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteUrl")));
                strHtml = strHtml.Replace("{site:keywords}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteKey")));
                strHtml = strHtml.Replace("{site:description}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteDes")));
                strHtml = strHtml.Replace("{site:theme}", gThemePath + "template/");
                // {site:login} becomes a script include of /common/showlogin.aspx, so that part is
                // produced when the page is viewed rather than stored in the file.
                strHtml = strHtml.Replace("{site:login}", "<script type=\"text/javascript\" src=\"/common/showlogin.aspx\"></script>");

                // 饰件
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Labels] order by [LabelID]", null);
                while (dr.Read())
                {
                    // Each label row replaces {label_Name} with its content. SiteE runs after
                    // FuncE but before the category, author and post passes, so {func:…} tags
                    // inside a label stay unexpanded while {post:…}, {category:…} and {user:…}
                    // tags inside it are still filled.
                    strHtml = strHtml.Replace("{label_" + LorvobexFunction.OutputText(dr["LabelName"].ToString()) + "}", LorvobexFunction.OutputText(dr["LabelContent"].ToString()));
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 替换条件标签：条件成立去掉标记，否则删除整段
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mTag">标签名，如 post:ispic</param>
        /// <param name="mShow">条件</param>
        static string IsE(string strHtml, string mTag, bool mShow)
        {
            // True keeps the block and removes only its two markers; false deletes everything from
            // {tag} to the nearest {/tag}. Example: "a{post:ispic}<img>{/post:ispic}b" gives
            // "a<img>b" when true and "ab" when false.
            if (mShow)
            {
                return strHtml.Replace("{" + mTag + "}", "").Replace("{/" + mTag + "}", "");
            }
            return Regex.Replace(strHtml, @"\{" + mTag + @"\}.*?\{\/" + mTag + @"\}", "", RegexOptions.Singleline);
        }

        /// <summary>
        /// 替换文章标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mPostID">文章ID</param>
        static string PostE(string strHtml, int mPostID)
        {
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Posts] where [PostID]=" + mPostID, null);
                // If the post does not exist, none of its tags are replaced and they stay in the
                // output.
                if (dr.Read())
                {
                    DateTime mAddTime = Convert.ToDateTime(dr["AddTime"].ToString());
                    string mTitle = LorvobexFunction.OutputText(dr["Title"].ToString());
                    int mUserID = Convert.ToInt32(dr["UserID"].ToString());
                    strHtml = IsE(strHtml, "post:ispic", Convert.ToInt32(dr["IsPic"].ToString()) == 1);
                    strHtml = IsE(strHtml, "post:iscomment", Convert.ToInt32(dr["IsComment"].ToString()) == 1);
                    // {post:title(n)} gives the title cut to n characters; each distinct length is
                    // replaced wherever it occurs.
                    foreach (Match r in Regex.Matches(strHtml, @"\{post:title\((\d+)\)\}"))
                    {
                        strHtml = strHtml.Replace(r.ToString(), LorvobexFunction.stringCut(mTitle, Convert.ToInt32(r.Groups[1].Value)));
                    }

                    // 标签
                    string mTags = "";
                    // Keywords are stored like "{3},{7}". The braces are stripped, each part is
                    // parsed, and the list starts with 0 so the IN clause is never empty:
                    // "{3},{7}" gives "0,3,7". Parts that are not numbers are skipped.
                    string mTagIDs = "0";
                    foreach (string sID in dr["Keywords"].ToString().Replace("{", "").Replace("}", "").Split(','))
                    {
                        int nID;
                        if (int.TryParse(sID.Trim(), out nID)) { mTagIDs = mTagIDs + "," + nID; }
                    }
                    SqlDataReader drt = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Tags] where [TagID] in (" + mTagIDs + ")", null);
                    while (drt.Read())
                    {
                        // Each tag becomes a link to the dynamic tag page, followed by a space.
                        mTags = mTags + "<a href=\"/tag.aspx?tid=" + drt["TagID"].ToString() + "\">" + LorvobexFunction.OutputText(drt["TagName"].ToString()) + "</a> ";
                    }
                    drt.Close();
                    drt.Dispose();

                    strHtml = strHtml.Replace("{post:id}", mPostID.ToString());
                    strHtml = strHtml.Replace("{post:title}", mTitle);
                    // The link is recomputed from the current URL pattern rather than read from
                    // the stored VisitUrl.
                    strHtml = strHtml.Replace("{post:link}", PostUrl(Convert.ToInt32(dr["CategoryID"].ToString()), mAddTime, dr["VisitFile"].ToString(), mPostID));
                    strHtml = strHtml.Replace("{post:intro}", LorvobexFunction.OutputText(dr["Intro"].ToString()));
                    strHtml = strHtml.Replace("{post:pic}", dr["PicPath"].ToString());
                    strHtml = strHtml.Replace("{post:time}", mAddTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    strHtml = strHtml.Replace("{post:date}", mAddTime.ToString("yyyy-MM-dd"));
                    strHtml = strHtml.Replace("{post:author}", LorvobexFunction.OutputText(Convert.ToString(LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [NickName] from [Lorvobex_Users] where [UserID]=" + mUserID, null))));
                    strHtml = strHtml.Replace("{post:authorlink}", GetFileUrl(4, "", mAddTime, "", mUserID));
                    strHtml = strHtml.Replace("{post:tags}", mTags);
                    // {post:keywords} comes from LorvobexBlog.TagsOutput on the raw keyword field,
                    // while {post:tags} uses the links built above.
                    strHtml = strHtml.Replace("{post:keywords}", LorvobexFunction.OutputText(LorvobexBlog.TagsOutput(dr["Keywords"].ToString())));
                    strHtml = strHtml.Replace("{post:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    // Views and comments are script includes, so the counts stay current on static
                    // pages. HtmlPost fills this post's own {post:views} with a counting version
                    // before this method runs.
                    strHtml = strHtml.Replace("{post:views}", "<script type=\"text/javascript\" src=\"/common/viewcount.aspx?id=" + mPostID + "\"></script>");
                    strHtml = strHtml.Replace("{post:comments}", "<script type=\"text/javascript\" src=\"/common/commentcount.aspx?id=" + mPostID + "\"></script>");
                    // Content goes through LorvobexAuto.LinksReplace in its stored form and is
                    // decoded with OutputText afterwards. It is the last replacement in this
                    // method, so tags written inside post content are not processed by the
                    // replacements above.
                    strHtml = strHtml.Replace("{post:content}", LorvobexFunction.OutputText(LorvobexAuto.LinksReplace(dr["Content"].ToString())));
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 替换上下篇标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mPostID">文章ID</param>
        /// <param name="mCategoryID">分类ID</param>
        static string PNextE(string strHtml, int mPostID, int mCategoryID)
        {
            try
            {
                // "pre" takes the nearest higher PostID and "next" the nearest lower one. Both
                // search only published posts (IsAudit 0, the value HtmlPost requires) in the same
                // category, so for standalone pages, category 0 yields the neighbouring pages.
                string[] mSql = { "select top 1 * from [Lorvobex_Posts] where [IsAudit]=0 and [CategoryID]=" + mCategoryID + " and [PostID]>" + mPostID + " order by [PostID] ASC",
                                  "select top 1 * from [Lorvobex_Posts] where [IsAudit]=0 and [CategoryID]=" + mCategoryID + " and [PostID]<" + mPostID + " order by [PostID] DESC" };
                string[] mName = { "pre", "next" };
                for (int i = 0; i < 2; i++)
                {
                    SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, mSql[i], null);
                    if (dr.Read())
                    {
                        strHtml = strHtml.Replace("{post:" + mName[i] + "link}", PostUrl(mCategoryID, Convert.ToDateTime(dr["AddTime"].ToString()), dr["VisitFile"].ToString(), Convert.ToInt32(dr["PostID"].ToString())));
                        strHtml = strHtml.Replace("{post:" + mName[i] + "name}", LorvobexFunction.OutputText(dr["Title"].ToString()));
                    }
                    else
                    {
                        // With no neighbour, the link becomes "#" and the name the fixed none-left
                        // text.
                        strHtml = strHtml.Replace("{post:" + mName[i] + "link}", "#");
                        strHtml = strHtml.Replace("{post:" + mName[i] + "name}", "没有了");
                    }
                    dr.Close();
                    dr.Dispose();
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 替换分类标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mCategoryID">分类ID</param>
        static string CategoryE(string strHtml, int mCategoryID)
        {
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Categorys] where [CategoryID]=" + mCategoryID, null);
                if (dr.Read())
                {
                    strHtml = strHtml.Replace("{category:id}", mCategoryID.ToString());
                    strHtml = strHtml.Replace("{category:name}", LorvobexFunction.OutputText(dr["CategoryName"].ToString()));
                    // DateTime.Now fills any date placeholders in the category pattern, and the
                    // folder is looked up again through CategoryDir.
                    strHtml = strHtml.Replace("{category:link}", GetFileUrl(3, CategoryDir(mCategoryID), DateTime.Now, "", 0));
                    strHtml = strHtml.Replace("{category:intro}", LorvobexFunction.OutputText(dr["CategoryIntro"].ToString()));
                    strHtml = strHtml.Replace("{category:keywords}", LorvobexFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{category:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    // PostCount is copied from the category row, not counted here.
                    strHtml = strHtml.Replace("{category:count}", dr["PostCount"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        /// <summary>
        /// 替换作者标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mUserID">作者ID</param>
        static string UserE(string strHtml, int mUserID)
        {
            try
            {
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Users] where [UserID]=" + mUserID, null);
                if (dr.Read())
                {
                    strHtml = strHtml.Replace("{user:id}", mUserID.ToString());
                    strHtml = strHtml.Replace("{user:name}", LorvobexFunction.OutputText(dr["NickName"].ToString()));
                    strHtml = strHtml.Replace("{user:face}", dr["UserFace"].ToString());
                    strHtml = strHtml.Replace("{user:sign}", LorvobexFunction.OutputText(dr["UserSign"].ToString()));
                    // The author link is computed from the user pattern and the ID, not read from
                    // the row.
                    strHtml = strHtml.Replace("{user:link}", GetFileUrl(4, "", DateTime.Now, "", mUserID));
                    strHtml = strHtml.Replace("{user:count}", dr["PostCount"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }

        #endregion

        #region 类标签处理--

        /// <summary>
        /// 处理全部循环函数
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mPostID">当前文章ID（评论列表用）</param>
        static string FuncE(string strHtml, int mPostID)
        {
            // Block kinds are processed in this fixed order over the whole text. A kind listed
            // later also expands its blocks inside output from earlier kinds, but not the other
            // way round.
            foreach (string mFunc in new string[] { "loop", "nav", "category", "pages", "tags", "experts", "comments" })
            {
                try
                {
                    // Without Singleline, '.' stops at line breaks, which is why HtmlRead replaces
                    // newlines first. The optional group takes the arguments, e.g.
                    // {func:loop(8,1,2)}. Matches are found once on the text as it was, and each
                    // match text is replaced wherever it occurs.
                    foreach (Match r in Regex.Matches(strHtml, @"\{func:" + mFunc + @"(\(.*?\))?\}.*?\{\/func:" + mFunc + @"\}"))
                    {
                        strHtml = strHtml.Replace(r.ToString(), funcReplace(r.ToString(), mFunc, mPostID));
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one kind writes Htm_F01 and ends the response.
                    HttpContext.Current.Response.Write("Htm_F01<br/>" + ex.Message);
                    HttpContext.Current.Response.End();
                }
            }
            return strHtml;
        }

        /// <summary>
        /// 处理循环函数 {func:x(参数)}循环内容{/func:x}
        /// </summary>
        /// <param name="TagStr">模板循环内容</param>
        /// <param name="mFunc">函数名</param>
        /// <param name="mPostID">当前文章ID</param>
        static string funcReplace(string TagStr, string mFunc, int mPostID)
        {
            string Result = "";
            // 参数：n,order,cid
            string[] mStr = new string[0];
            // Arguments count only when '(' directly follows "{func:" and the name (index 6 + name
            // length), so a parenthesis inside the body of a block without arguments is not taken
            // as one. For {func:loop(8,1,2)} the '(' is at index 10 and the arguments are 8, 1 and
            // 2.
            if (TagStr.IndexOf("(") == mFunc.Length + 6)
            {
                mStr = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Split(',');
            }
            // The first argument is the row count, 5 when missing or not a number; only loop, tags
            // and experts use it.
            int num = mStr.Length > 0 ? LorvobexFunction.ExportNumber(mStr[0], 5) : 5;
            // 循环内容
            string mPara = TagStr.Substring(TagStr.IndexOf("}") + 1).Replace("{/func:" + mFunc + "}", "");

            string sql = "";
            if (mFunc == "loop")
            {
                string order = "[IsTop] DESC,[PostID] DESC";
                // The second argument chooses the order: 1 elite, 2 most viewed, 3 most commented,
                // and any other value pinned posts first. Ties always go to the newest PostID.
                int xOrder = mStr.Length > 1 ? LorvobexFunction.ExportNumber(mStr[1], 0) : 0;
                if (xOrder == 1) { order = "[IsElite] DESC,[PostID] DESC"; }
                if (xOrder == 2) { order = "[ViewCount] DESC,[PostID] DESC"; }
                if (xOrder == 3) { order = "[CommentCount] DESC,[PostID] DESC"; }
                // A positive third argument limits the list to one category; standalone pages
                // (category 0) are always excluded.
                int xCid = mStr.Length > 2 ? LorvobexFunction.ExportNumber(mStr[2], 0) : 0;
                sql = "select top " + num + " * from [Lorvobex_Posts] where [IsAudit]=0 and [CategoryID]<>0" + (xCid > 0 ? " and [CategoryID]=" + xCid : "") + " order by " + order;
            }
            if (mFunc == "nav") { sql = "select * from [Lorvobex_Categorys] where [IsOnTop]=1 order by [OrderID],[CategoryID]"; }
            if (mFunc == "category") { sql = "select * from [Lorvobex_Categorys] order by [OrderID],[CategoryID]"; }
            if (mFunc == "pages") { sql = "select * from [Lorvobex_Posts] where [IsAudit]=0 and [CategoryID]=0 order by [PostID]"; }
            if (mFunc == "tags") { sql = "select top " + num + " * from [Lorvobex_Tags] where [IsElite]=1 order by [SortID],[TagID]"; }
            if (mFunc == "experts") { sql = "select top " + num + " * from [Lorvobex_Users] where [IsExpert]=1 order by [UserID]"; }
            // Comments are listed only for the post passed in. List and index pages call FuncE
            // with 0, so there this block selects comments with PostID 0.
            if (mFunc == "comments") { sql = "select * from [Lorvobex_Comments] where [IsAudit]=0 and [PostID]=" + mPostID + " order by [IsElite] DESC,[CommentID]"; }

            SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sql, null);
            while (dr.Read())
            {
                // Each row gets a fresh copy of the body. Posts are filled with CategoryE before
                // PostE, so {category:…} tags in a loop body refer to each post's own category.
                string str = mPara;
                if (mFunc == "loop" | mFunc == "pages")
                {
                    str = CategoryE(str, Convert.ToInt32(dr["CategoryID"].ToString()));
                    str = PostE(str, Convert.ToInt32(dr["PostID"].ToString()));
                }
                if (mFunc == "nav" | mFunc == "category")
                {
                    str = CategoryE(str, Convert.ToInt32(dr["CategoryID"].ToString()));
                }
                if (mFunc == "experts")
                {
                    str = UserE(str, Convert.ToInt32(dr["UserID"].ToString()));
                }
                if (mFunc == "tags")
                {
                    str = str.Replace("{tag:id}", dr["TagID"].ToString());
                    str = str.Replace("{tag:name}", LorvobexFunction.OutputText(dr["TagName"].ToString()));
                    str = str.Replace("{tag:link}", "/tag.aspx?tid=" + dr["TagID"].ToString());
                    str = str.Replace("{tag:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                }
                if (mFunc == "comments")
                {
                    // The reply block is kept only when the reply text is non-empty.
                    str = IsE(str, "comment:isreply", String.Compare(dr["ReplyContent"].ToString(), "") != 0);
                    str = str.Replace("{comment:nickname}", LorvobexFunction.OutputText(dr["NickName"].ToString()));
                    str = str.Replace("{comment:time}", Convert.ToDateTime(dr["PubTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    str = str.Replace("{comment:replytime}", Convert.ToDateTime(dr["ReplyTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    str = str.Replace("{comment:reply}", LorvobexFunction.OutputText(dr["ReplyContent"].ToString()));
                    str = str.Replace("{comment:content}", LorvobexFunction.OutputText(dr["Content"].ToString()));
                }
                // Rows are joined with nothing between them. No rows gives an empty string, which
                // removes the block from the page.
                Result = Result + str;      // 连接
            }
            dr.Close();
            dr.Dispose();
            return Result;
        }

        /// <summary>
        /// 获取分页列表 {func:list(n)}
        /// </summary>
        /// <param name="TagStr">正则标签</param>
        /// <param name="mWhere">查询条件</param>
        /// <param name="currentPage">当前页码</param>
        /// <param name="parms">查询参数</param>
        static string pageList(string TagStr, string mWhere, int currentPage, params SqlParameter[] parms)
        {
            string Result = "";
            try
            {
                int num = GetListNum(TagStr);
                // The body starts two characters after the first ')', skipping the ")}" that
                // closes the opening tag, so "{func:list(10)}<li>…" gives "<li>…".
                string mPara = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/func:list}", "");
                string order = "[IsTop] DESC,[PostID] DESC";
                // Pages by exclusion: take the first num rows that are not among the first
                // num*(page-1) under the same order. Page 3 with 10 per page skips the first 20
                // IDs and returns the next 10, and page 1 uses TOP 0 and skips nothing. mWhere
                // appears twice, so its parameters serve both parts.
                string sql = "SELECT TOP " + num + " * FROM [Lorvobex_Posts] WHERE " + mWhere +
                    " and ([PostID] NOT IN (SELECT TOP " + num * (currentPage - 1) + " [PostID] FROM [Lorvobex_Posts] WHERE " + mWhere + " ORDER BY " + order + ")) ORDER BY " + order;
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sql, parms);
                while (dr.Read())
                {
                    // Like the loop blocks, each row is filled with its category first and then
                    // with the post.
                    string str = CategoryE(mPara, Convert.ToInt32(dr["CategoryID"].ToString()));
                    Result = Result + PostE(str, Convert.ToInt32(dr["PostID"].ToString()));
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_D03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 获取每页条数
        /// </summary>
        static int GetListNum(string TagStr)
        {
            // Reads the text between the first '(' and the first ')': "(15)" gives 15, while
            // "(0)", "(-2)" or "(abc)" give 10.
            int num = LorvobexFunction.ExportNumber(TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1), 10);
            return num > 0 ? num : 10;
        }

        /// <summary>
        /// 生成翻页函数
        /// </summary>
        /// <param name="mFileUrl">列表访问路径</param>
        /// <param name="PageCount">总页数</param>
        /// <param name="CurrentPage">当前页码</param>
        static string HtmlPage(string mFileUrl, int PageCount, int CurrentPage)
        {
            string Result = "";
            // The window runs from five pages before the current one to ten past its start,
            // limited by the last page. Unlike PageShow it is not shifted back, so page 18 of 20
            // shows 13 to 20. Links point to the files GetFilePath names, so page 1 has no number
            // suffix.
            int I = Math.Max(1, CurrentPage - 5);           // 循环5页
            int II = Math.Min(PageCount, I + 10);
            if (CurrentPage > 1)
            {
                Result = Result + "<a href=\"" + GetFilePath(mFileUrl, CurrentPage - 1) + "\">上一页</a>";
            }
            else
            {
                Result = Result + "<font>上一页</font>";
            }
            for (int i = I; i < II + 1; i++)
            {
                if (i == CurrentPage)
                {
                    Result = Result + "<span>" + i + "</span>";
                }
                else
                {
                    Result = Result + "<a href=\"" + GetFilePath(mFileUrl, i) + "\">" + i + "</a>";
                }
            }
            if (CurrentPage < PageCount)
            {
                Result = Result + "<a href=\"" + GetFilePath(mFileUrl, CurrentPage + 1) + "\">下一页</a>";
            }
            else
            {
                Result = Result + "<font>下一页</font>";
            }
            return Result;
        }

        #endregion

        #region 按最新参数创建文件--

        /// <summary>
        /// 按最新参数创建文章或页面文件
        /// </summary>
        /// <param name="postID">文章ID，0为最新一篇</param>
        public static void HtmlPost(int postID)
        {
            // The automatic-generation setting decides whether the related lists and the home page
            // are rebuilt as well.
            HtmlPost(postID, gCreateAuto == 1);
        }

        /// <summary>
        /// 创建文章或页面文件
        /// </summary>
        /// <param name="mPostID">文章ID，0为最新一篇</param>
        /// <param name="upAuto">是否同时更新分类、作者列表和首页</param>
        static void HtmlPost(int mPostID, bool upAuto)
        {
            int mCategoryID = 0;
            int mUserID = 0;
            try
            {
                if (mPostID == 0)
                {
                    // 0 means the post with the highest ID. With no posts at all, casting the null
                    // result fails and the error path runs.
                    mPostID = (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select top 1 [PostID] from [Lorvobex_Posts] order by [PostID] DESC", null);
                }
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Posts] where [PostID]=" + mPostID, null);
                bool mCreate = false;
                string VisitUrl = "";
                if (dr.Read())
                {
                    // Only posts with IsAudit 0 are written, but the IDs are still read so that
                    // the lists can be rebuilt.
                    mCreate = Convert.ToInt32(dr["IsAudit"].ToString()) == 0;         // 待审文章不生成
                    mCategoryID = Convert.ToInt32(dr["CategoryID"].ToString());
                    mUserID = Convert.ToInt32(dr["UserID"].ToString());
                    VisitUrl = PostUrl(mCategoryID, Convert.ToDateTime(dr["AddTime"].ToString()), dr["VisitFile"].ToString(), mPostID);
                }
                dr.Close();
                dr.Dispose();
                if (mCreate)
                {
                    // Standalone pages (category 0) use page.html; posts use post.html.
                    string fileContent = HtmlRead(gThemePath + "template/" + (mCategoryID == 0 ? "page.html" : "post.html"));     // 读取模板
                    // FuncE runs first, so {post:…} and {category:…} tags inside loop blocks are
                    // filled with each row's data; the later passes then fill the tags that remain
                    // with this post's values.
                    fileContent = FuncE(fileContent, mPostID);                   // 处理循环函数
                    fileContent = SiteE(fileContent);                            // 替换系统标签
                    // This post's own {post:views} gets the counting include (tj=1) before PostE,
                    // which would otherwise insert the plain one; copies inside loop blocks were
                    // already filled with the plain version by FuncE.
                    fileContent = fileContent.Replace("{post:views}", "<script type=\"text/javascript\" src=\"/common/viewcount.aspx?id=" + mPostID + "&tj=1\"></script>");   // 浏览计数
                    fileContent = CategoryE(fileContent, mCategoryID);           // 替换分类标签
                    fileContent = UserE(fileContent, mUserID);                   // 替换作者标签
                    fileContent = PNextE(fileContent, mPostID, mCategoryID);     // 替换上下篇标签
                    fileContent = PostE(fileContent, mPostID);                   // 替换文章标签
                    // Page 0 gives the file name without a suffix, and the computed visit URL is
                    // then stored on the post.
                    HtmlCreate(fileContent, GetFilePath(VisitUrl, 0));           // 创建文件
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Posts] set [VisitUrl]=@VisitUrl where [PostID]=" + mPostID, new SqlParameter("@VisitUrl", VisitUrl));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }

            // 更新分类、作者列表和首页
            if (upAuto)
            {
                // Runs even when the post was not written, such as one still awaiting review. A
                // missing category or author returns early inside HtmlList, while the home page is
                // always rebuilt.
                HtmlList(3, mCategoryID);
                HtmlList(4, mUserID);
                HtmlIndex();
            }
        }

        /// <summary>
        /// 按最新参数创建分类或作者的分页列表
        /// </summary>
        /// <param name="mType">3:分类；4:作者</param>
        /// <param name="mID">分类ID或作者ID</param>
        static void HtmlList(int mType, int mID)
        {
            try
            {
                // An ID with no matching row generates nothing.
                string sql = mType == 3 ? "select count(*) from [Lorvobex_Categorys] where [CategoryID]=" + mID : "select count(*) from [Lorvobex_Users] where [UserID]=" + mID;
                if ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, sql, null) == 0)
                {
                    return;
                }
                string fileContent = HtmlRead(gThemePath + "template/" + (mType == 3 ? "category.html" : "user.html"));      // 读取模板
                string VisitUrl = mType == 3 ? GetFileUrl(3, CategoryDir(mID), DateTime.Now, "", 0) : GetFileUrl(4, "", DateTime.Now, "", mID);
                // Category lists hold the category's published posts; author lists hold the
                // author's published posts, without standalone pages.
                string mWhere = mType == 3 ? "[IsAudit]=0 and [CategoryID]=" + mID : "[IsAudit]=0 and [CategoryID]<>0 and [UserID]=" + mID;

                // 分页列表页
                MatchCollection mTags = Regex.Matches(fileContent, @"\{func:list\(.*?\{\/func:list\}");
                // Only the first list block is paged; any further list blocks stay in the template
                // untouched.
                string pList = mTags.Count > 0 ? mTags[0].ToString() : "";
                int PageCountP = 1;
                if (mTags.Count > 0)
                {
                    int num = GetListNum(pList);
                    // The page count rounds up: 23 posts at 10 per page gives (23 + 9) / 10 = 3.
                    // Zero posts, or a template without a list block, still gives one page.
                    PageCountP = Math.Max(1, ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where " + mWhere, null) + num - 1) / num);
                }
                for (int i = 1; i <= PageCountP; i++)
                {
                    string pageContent = fileContent;                       // 每页使用模板副本
                    if (mTags.Count > 0)
                    {
                        pageContent = pageContent.Replace(pList, pageList(pList, mWhere, i));       // 替换分页列表
                    }
                    // {func:paging} is not one of FuncE's kinds, so it is replaced here with links
                    // for this page's position.
                    pageContent = pageContent.Replace("{func:paging}", HtmlPage(VisitUrl, PageCountP, i));      // 替换翻页
                    pageContent = FuncE(pageContent, 0);                    // 处理循环函数
                    pageContent = SiteE(pageContent);                       // 替换系统标签
                    pageContent = mType == 3 ? CategoryE(pageContent, mID) : UserE(pageContent, mID);
                    // Page 1 is written as the base file (index.html or the pattern's own .html
                    // name), page 2 with "_2", and so on.
                    HtmlCreate(pageContent, GetFilePath(VisitUrl, i));      // 创建文件
                }
                if (mType == 3)
                {
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Categorys] set [VisitUrl]=@VisitUrl where [CategoryID]=" + mID, new SqlParameter("@VisitUrl", VisitUrl));
                }
                else
                {
                    // Authors also store the folder of their first list file: "/author/3" gives
                    // "/author/3/index.html" and the folder "/author/3/".
                    string VisitDir = GetFilePath(VisitUrl, 1);
                    VisitDir = VisitDir.Substring(0, VisitDir.LastIndexOf("/") + 1);
                    LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Users] set [VisitDir]=@VisitDir,[VisitUrl]=@VisitUrl where [UserID]=" + mID, new SqlParameter[] { new SqlParameter("@VisitDir", VisitDir), new SqlParameter("@VisitUrl", VisitUrl) });
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_D02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 按最新参数创建首页文件
        /// </summary>
        static void HtmlIndex()
        {
            // No error handling here: a missing template yields HtmlRead's not-found text, which
            // is then written as the home page.
            string fileContent = HtmlRead(gThemePath + "template/index.html");   // 读取模板
            fileContent = FuncE(fileContent, 0);                            // 处理循环函数
            fileContent = SiteE(fileContent);                               // 替换系统标签
            HtmlCreate(fileContent, "/index.html");                         // 创建文件
        }

        /// <summary>
        /// 更新所有文件
        /// </summary>
        /// <param name="returnURL">完成后返回地址</param>
        public static void gHtmlAll(string returnURL)
        {
            LorvobexProgressBar.beginProgress();
            int w = 0;
            // Posts take the progress from 0 to 80 percent: the w-th of w1 posts reports w*80/w1,
            // so the 25th of 50 reports 40. Max(1, …) avoids dividing by zero when there are no
            // posts.
            int w1 = Math.Max(1, (int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts]", null));
            LorvobexProgressBar.setProgress("0", "正在清空首页");
            // The home page file is deleted first and recreated at the end.
            LorvobexFunction.FileDelete("/index.html");

            // 文章和页面
            SqlDataReader dr1 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [PostID],[VisitUrl] from [Lorvobex_Posts] order by [PostID]", null);
            while (dr1.Read())
            {
                w = w + 1;
                LorvobexProgressBar.setProgress(Convert.ToString((w * 80) / w1), "正在生成：" + dr1["VisitUrl"].ToString());
                // false stops each post from rebuilding lists and the home page; those are rebuilt
                // once below, for every category and author.
                HtmlPost(Convert.ToInt32(dr1["PostID"].ToString()), false);
            }
            dr1.Close();
            dr1.Dispose();

            // 分类列表
            LorvobexProgressBar.setProgress("85", "正在创建分类列表");
            SqlDataReader dr2 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [CategoryID] from [Lorvobex_Categorys]", null);
            while (dr2.Read())
            {
                HtmlList(3, Convert.ToInt32(dr2["CategoryID"].ToString()));
            }
            dr2.Close();
            dr2.Dispose();

            // 作者列表
            LorvobexProgressBar.setProgress("92", "正在创建作者列表");
            SqlDataReader dr3 = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select [UserID] from [Lorvobex_Users]", null);
            while (dr3.Read())
            {
                HtmlList(4, Convert.ToInt32(dr3["UserID"].ToString()));
            }
            dr3.Close();
            dr3.Dispose();

            LorvobexProgressBar.setProgress("99", "正在创建首页");
            HtmlIndex();
            LorvobexProgressBar.finishProgress(returnURL);
        }

        /// <summary>
        /// 更新首页
        /// </summary>
        /// <param name="returnURL">完成后返回地址</param>
        public static void gHtmlIndex(string returnURL)
        {
            LorvobexProgressBar.beginProgress();
            // Single-step jobs report a fixed 50 percent before running.
            LorvobexProgressBar.setProgress("50", "正在创建首页");
            HtmlIndex();
            LorvobexProgressBar.finishProgress(returnURL);
        }

        /// <summary>
        /// 更新一个分类的列表页
        /// </summary>
        /// <param name="returnURL">完成后返回地址</param>
        /// <param name="categoryID">分类ID</param>
        public static void gHtmlCategory(string returnURL, int categoryID)
        {
            LorvobexProgressBar.beginProgress();
            LorvobexProgressBar.setProgress("50", "正在创建分类列表");
            HtmlList(3, categoryID);
            LorvobexProgressBar.finishProgress(returnURL);
        }

        /// <summary>
        /// 更新一个作者的列表页
        /// </summary>
        /// <param name="returnURL">完成后返回地址</param>
        /// <param name="userID">作者ID</param>
        public static void gHtmlUser(string returnURL, int userID)
        {
            LorvobexProgressBar.beginProgress();
            LorvobexProgressBar.setProgress("50", "正在创建作者列表");
            HtmlList(4, userID);
            LorvobexProgressBar.finishProgress(returnURL);
        }

        #endregion

        #region 动态页面--

        /// <summary>
        /// 生成动态翻页函数
        /// </summary>
        /// <param name="mUrl">页面URL，如 search.aspx?wd=关键词&amp;</param>
        /// <param name="PageCount">总页数</param>
        /// <param name="CurrentPage">当前页码</param>
        static string QueryPage(string mUrl, int PageCount, int CurrentPage)
        {
            string Result = "";
            // Same window as HtmlPage, but the links are query strings. mUrl already ends in '?'
            // or '&', so "search.aspx?wd=x&" gives "search.aspx?wd=x&pn=2".
            int I = Math.Max(1, CurrentPage - 5);           // 循环5页
            int II = Math.Min(PageCount, I + 10);
            if (CurrentPage > 1)
            {
                Result = Result + "<a href=\"" + mUrl + "pn=" + (CurrentPage - 1) + "\">上一页</a>";
            }
            else
            {
                Result = Result + "<font>上一页</font>";
            }
            for (int i = I; i < II + 1; i++)
            {
                if (i == CurrentPage)
                {
                    Result = Result + "<span>" + i + "</span>";
                }
                else
                {
                    Result = Result + "<a href=\"" + mUrl + "pn=" + i + "\">" + i + "</a>";
                }
            }
            if (CurrentPage < PageCount)
            {
                Result = Result + "<a href=\"" + mUrl + "pn=" + (CurrentPage + 1) + "\">下一页</a>";
            }
            else
            {
                Result = Result + "<font>下一页</font>";
            }
            return Result;
        }

        /// <summary>
        /// 处理动态列表页（搜索、标签）
        /// </summary>
        /// <param name="fileContent">模板内容</param>
        /// <param name="mWhere">查询条件</param>
        /// <param name="mUrl">翻页URL</param>
        /// <param name="currentPage">当前页码</param>
        /// <param name="parms">查询参数</param>
        static string HtmlQuery(string fileContent, string mWhere, string mUrl, int currentPage, params SqlParameter[] parms)
        {
            // Only the first list block is handled, and only if there is one; the count and the
            // list use the same condition and parameters.
            MatchCollection mTags = Regex.Matches(fileContent, @"\{func:list\(.*?\{\/func:list\}");
            if (mTags.Count > 0)
            {
                string pList = mTags[0].ToString();
                int num = GetListNum(pList);
                int PageCountP = Math.Max(1, ((int)LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where " + mWhere, parms) + num - 1) / num);
                fileContent = fileContent.Replace(pList, pageList(pList, mWhere, currentPage, parms));       // 替换分页列表
                fileContent = fileContent.Replace("{func:paging}", QueryPage(mUrl, PageCountP, currentPage));    // 替换翻页
            }
            // Newline markers are left in place, and each caller restores them.
            fileContent = FuncE(fileContent, 0);                    // 处理循环函数
            fileContent = SiteE(fileContent);                       // 替换系统标签
            return fileContent;
        }

        /// <summary>
        /// 站内搜索页
        /// </summary>
        /// <param name="key">搜索关键词（已InputText）</param>
        /// <param name="page">当前页码</param>
        public static string Search(string key, int page)
        {
            string Result = "";
            try
            {
                // The keyword is matched, as a parameter, against the title and intro of published
                // posts; standalone pages are excluded.
                string mWhere = "[IsAudit]=0 and [CategoryID]<>0 and ([Title] like @wd or [Intro] like @wd)";
                SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@wd", "%" + key + "%") };
                Result = HtmlRead(gThemePath + "template/search.html");                        // 读取模板
                // The paging URL carries the decoded keyword URL-encoded, and {search:wd} shows it
                // HTML-encoded.
                Result = HtmlQuery(Result, mWhere, "search.aspx?wd=" + HttpUtility.UrlEncode(LorvobexFunction.OutputText(key)) + "&", page, parms);
                Result = Result.Replace("{search:wd}", HttpUtility.HtmlEncode(LorvobexFunction.OutputText(key)));
                // {search:rt} is the total number of matches, whatever the current page.
                Result = Result.Replace("{search:rt}", LorvobexSqlHelper.ExecuteScalar(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Lorvobex_Posts] where " + mWhere, parms).ToString());
                // The page is returned rather than written through HtmlCreate, so the newline
                // marker is restored here.
                Result = Result.Replace("【■▲■】", "\n");
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_S01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 标签文章页
        /// </summary>
        /// <param name="tagID">标签ID</param>
        /// <param name="page">当前页码</param>
        public static string Tag(int tagID, int page)
        {
            string Result = "";
            try
            {
                // Each request for the tag page counts one view, before the page is rendered.
                LorvobexSqlHelper.ExecuteNonQuery(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "update [Lorvobex_Tags] set [ViewCount]=[ViewCount]+1 where [TagID]=" + tagID, null);    // 检索计数
                Result = HtmlRead(gThemePath + "template/tag.html");                           // 读取模板
                // Keywords store IDs in braces, so '%{12}%' matches tag 12 but not 1 or 123.
                // Unlike search, this condition includes standalone pages.
                Result = HtmlQuery(Result, "[IsAudit]=0 and [Keywords] like '%{" + tagID + "}%'", "tag.aspx?tid=" + tagID + "&", page);
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Tags] where [TagID]=" + tagID, null);
                // If the tag does not exist, its tags stay in the page and the list comes out
                // empty.
                if (dr.Read())
                {
                    Result = Result.Replace("{tag:id}", tagID.ToString());
                    Result = Result.Replace("{tag:name}", LorvobexFunction.OutputText(dr["TagName"].ToString()));
                    Result = Result.Replace("{tag:link}", "/tag.aspx?tid=" + tagID);
                    Result = Result.Replace("{tag:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                }
                dr.Close();
                dr.Dispose();
                Result = Result.Replace("【■▲■】", "\n");
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_S02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 注册页
        /// </summary>
        public static string out_register()
        {
            string Result = "";
            try
            {
                Result = HtmlRead(gThemePath + "template/register.html");                      // 读取模板
                // Same passes as the home page; there is no list paging.
                Result = FuncE(Result, 0);                                                      // 处理循环函数
                Result = SiteE(Result);                                                         // 替换系统标签
                Result = Result.Replace("【■▲■】", "\n");
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_S03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 生成标签词库和外链词库
        /// </summary>
        public static void creat_Tags()
        {
            try
            {
                string mTags = "";
                string mLinks = "";
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, CommandType.Text, "select * from [Lorvobex_Tags] order by [TagID]", null);
                while (dr.Read())
                {
                    // Every tag name is joined with '|', and names of tags with a LinkUrl also go
                    // into a second list; names are written as stored, without OutputText.
                    mTags = mTags + dr["TagName"].ToString() + "|";
                    if (String.Compare(dr["LinkUrl"].ToString(), "") != 0)
                    {
                        mLinks = mLinks + dr["TagName"].ToString() + "|";          // 有外链的标签
                    }
                }
                dr.Close();
                dr.Dispose();
                // The trailing '|' is trimmed, so "a|b|" becomes "a|b". HtmlCreate creates /xml/
                // if needed and overwrites both files.
                HtmlCreate(mTags.TrimEnd('|'), "/xml/ext_tags.config");
                HtmlCreate(mLinks.TrimEnd('|'), "/xml/ext_links.config");
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_S04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        #endregion
    }
}
