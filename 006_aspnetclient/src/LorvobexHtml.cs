/*
 * Builds static HTML files for a site from templates and database rows, and also builds the search
 * page on demand. A build reads a template and expands block functions such as
 * {func:loop(...)}...{/func:loop} into repeated rows. It then fills site, label, column and info
 * tokens and writes the file through HtmlCreate. Output paths come from URL rules kept in static
 * fields, which are loaded from the XML config and reloaded by UpBuild. Templates are read with
 * newlines swapped for a marker so the single-line regex patterns can span lines; HtmlCreate and
 * Search swap them back. Most steps that fail write a short code and the exception message to the
 * current response and end it.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorvobex.CMS
{
    /// <summary>
    /// Lorvobex.CMS Html 的摘要说明。
    /// </summary>
    public class LorvobexHtml
    {
        // 基础信息
        static int gCodeCompress = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CodeCompress"));               // 压缩Html代码
        /// <summary>
        /// These configuration values are static, filled when the class is first used and shared by
        /// every request until UpBuild reads them again; GetFileUrl and HtmlCreate read them on
        /// each call.
        /// </summary>
        static string gDirInfo = LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.DirInfo");            // 文件存放目录
        static string gModelInfo = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelInfo"));          // 内容页链接规则
        static string gModelPage = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPage"));          // 单页链接规则
        static string gModelColumn = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelColumn"));        // 栏目链接规则

        /// <summary>
        /// 更新基础配置信息
        /// </summary>
        public static void UpBuild()
        {
            // Call this after the config file is edited so later builds use the new compression
            // flag, directory and URL rules; without it the values read at class load stay in
            // force.
            gCodeCompress = Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CodeCompress"));               // 压缩Html代码
            gDirInfo = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.DirInfo"));            // 文件存放目录
            gModelInfo = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelInfo"));          // 内容页链接规则
            gModelPage = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPage"));          // 单页链接规则
            gModelColumn = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelColumn"));        // 栏目链接规则
        }

        /// <summary>
        /// 获取生成文件目录
        /// </summary>
        /// <param name="mType">1:内容页；2:单页；3:栏目页</param>
        /// <param name="mColumnDir">栏目文件夹【包含年月日变量】</param>
        /// <param name="mAddTime">信息添加时间</param>
        /// <param name="mVisitFile">自定义文件名</param>
        /// <returns>生成文件路径</returns> 
        static string GetFileUrl(int mType, string mColumnDir, DateTime mAddTime, string mVisitFile)
        {
            // Starts empty, so an mType other than 1, 2 or 3 leaves no rule to fill and the method
            // returns an empty string.
            string mFileUrl = "";
            try
            {
                // The URL rule is chosen by page kind: 1 content page, 2 single page, 3 column
                // list page.
                if (mType == 1)
                {
                    mFileUrl = gModelInfo;
                }
                if (mType == 2)
                {
                    mFileUrl = gModelPage;
                }
                if (mType == 3)
                {
                    mFileUrl = gModelColumn;
                }
                // Placeholders are filled in turn; with a rule
                // {dir:info}/{dir:column}/{dir:fname}.html, DirInfo html, column dir news and file
                // name 42, the result is html/news/42.html.
                mFileUrl = mFileUrl.Replace("{dir:info}", gDirInfo);
                mFileUrl = mFileUrl.Replace("{dir:column}", mColumnDir);
                // Year, month and day come from the given time as four, two and two digits, so
                // month 3 becomes 03.
                mFileUrl = mFileUrl.Replace("{dir:year}", mAddTime.ToString("yyyy"));
                mFileUrl = mFileUrl.Replace("{dir:month}", mAddTime.ToString("MM"));
                mFileUrl = mFileUrl.Replace("{dir:day}", mAddTime.ToString("dd"));
                mFileUrl = mFileUrl.Replace("{dir:fname}", mVisitFile);
                // Empty placeholders leave doubled slashes, e.g. {dir:info}/{dir:column}/ with an
                // empty column dir gives html//; the two Replace passes collapse runs of up to
                // four slashes into one, giving html/.
                mFileUrl = mFileUrl.Replace("///", "/").Replace("//", "/");
            }
            catch
            {
            }
            // Any exception is swallowed, so the caller gets whatever had been built so far,
            // possibly an empty string.
            return mFileUrl;
        }

        /// <summary>
        /// 获取生成文件路径
        /// </summary>
        /// <param name="mFileUrl">生成文件目录</param>
        /// <param name="mPage">分页数</param>
        /// <returns>生成文件路径</returns> 
        static string GetFilePath(string mFileUrl, int mPage)
        {
            // Turns a URL from GetFileUrl into a site-relative file path: a leading slash is
            // added, a directory URL gets index.html, and pages after the first get an _N suffix.
            string mFilePath = "";
            try
            {
                mFilePath = mFileUrl;
                // An empty input makes Substring throw; the catch then returns the empty string
                // unchanged.
                if (String.Compare(mFilePath.Substring(0, 1), "/") != 0)
                {
                    mFilePath = "/" + mFilePath;
                }
                // Only paths longer than five characters are checked for the .html ending, so
                // /news/ becomes /news//index.html and then /news/index.html after the slash
                // collapse.
                if (mFilePath.Length > 5)
                {
                    string xFileStr = mFilePath.Substring(mFilePath.Length - 5, 5);
                    if (String.Compare(xFileStr, ".html") != 0)
                    {
                        mFilePath = mFilePath + "/index.html";
                    }
                    mFilePath = mFilePath.Replace("//", "/");
                }
                // Page 0 and 1 keep the plain name; page 3 of /news/index.html becomes
                // /news/index_3.html by inserting before the last five characters. HtmlPage builds
                // its links on this same naming.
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
        /// 压缩HTML代码
        /// </summary>
        /// <param name="strHTML">HTML代码</param>
        /// <returns>压缩后的HTML代码</returns> 
        static string CodeCompress(string strHTML)
        {
            // Only whitespace directly after a > is removed; traced on >  \r\n  <, the first
            // pattern drops the spaces before \r leaving >\n  <, and the third pattern joins that
            // into ><. Whitespace that does not follow > is kept.
            strHTML = Regex.Replace(strHTML, @">\s+\r", ">");
            strHTML = Regex.Replace(strHTML, @">\s+\n", ">");
            strHTML = Regex.Replace(strHTML, @">\s+<", "><");
            return strHTML;
        }

        /// <summary>
        /// 读取指定文件
        /// </summary>
        /// <param name="HtmlPath">模板路径</param>
        static string HtmlRead(string HtmlPath)
        {
            // The fixed message is returned when the path is empty or reading fails, so that
            // message becomes the page body instead of an exception reaching the caller.
            string Result = "模板不存在!";
            try
            {
                if (String.Compare(HtmlPath, "") != 0)
                {
                    StreamReader sr = null;
                    // The path is site-relative and mapped to disk through the current request, so
                    // this needs a live HttpContext.
                    sr = new StreamReader(HttpContext.Current.Server.MapPath(HtmlPath), Encoding.GetEncoding("utf-8"));
                    Result = sr.ReadToEnd();
                    sr.Close();
                    // Newlines are swapped for the marker so the template becomes one line: .*?
                    // does not match \n under default Regex options, and without this a tag block
                    // spanning lines would not be found. HtmlCreate and Search put the newlines
                    // back.
                    Result = Result.Replace("\n", "【■▲■】");
                }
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
            // 如果目录不存在，先创建目录
            string xFileDir = filePath.Substring(0, filePath.LastIndexOf("/"));
            // The directory part is everything before the last slash, so /news/index_2.html gives
            // /news; an empty path makes Substring throw. Directory creation sits outside the try,
            // so its failures reach the caller.
            if (!Directory.Exists(HttpContext.Current.Server.MapPath(xFileDir)))
            {
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath(xFileDir));
            }
            // 创建文件
            try
            {
                // Newlines are restored before compression so the CodeCompress patterns that look
                // for \r and \n can see them.
                fileContent = fileContent.Replace("【■▲■】", "\n");
                // Compression applies to every file written here, including sitemap.xml and the
                // link word list.
                if (gCodeCompress == 1)
                {
                    fileContent = CodeCompress(fileContent);
                }
                StreamWriter sr = null;
                // The false argument overwrites an existing file instead of appending to it.
                sr = new StreamWriter(HttpContext.Current.Server.MapPath(filePath), false, Encoding.GetEncoding("utf-8"));
                sr.Write(fileContent);
                sr.Flush();
                sr.Close();
            }
            catch (Exception er)
            {
                // A failed write ends the request after writing the code and message; Response.End
                // stops the rest of the build as well.
                HttpContext.Current.Response.Write("Htm_A02<br/>" + er.Message);
                HttpContext.Current.Response.End();
            }
        }

        #region 替换标签函数--

        /// <summary>
        /// 替换系统参数
        /// </summary>
        /// <param name="strHtml">模板内容</param>       
        static string SiteE(string strHtml)
        {
            string Result = "";
            try
            {
                // Site tokens are read from the config file on every call, not from the cached
                // static fields.
                strHtml = strHtml.Replace("{site:url}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteUrl")));
                strHtml = strHtml.Replace("{site:name}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteName")));
                strHtml = strHtml.Replace("{site:keywords}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteKey")));
                strHtml = strHtml.Replace("{site:description}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteDes")));
                // Resource paths are rewritten before LabelE runs, so paths inside label content,
                // inserted afterwards, stay as written.
                strHtml = comp_css(strHtml);   //处理CSS
                strHtml = comp_js(strHtml);    //处理JS                        
                strHtml = comp_pic(strHtml);   //处理图片
                // LabelE is reached only through this method, so every caller of SiteE also gets
                // label expansion.
                strHtml = LabelE(strHtml);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            Result = strHtml;
            return Result;
        }

        /// <summary>
        /// 替换自定义标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        static string LabelE(string strHtml)
        {
            string Result = "";
            try
            {
                // These passes repeat the ones in SiteE and run before the label loop, so site
                // tokens that appear inside label content are left as they are.
                strHtml = strHtml.Replace("{site:name}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteName")));
                strHtml = strHtml.Replace("{site:keywords}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteKey")));
                strHtml = strHtml.Replace("{site:description}", LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteDes")));

                // Labels are applied in LabelID order, so a tag of another label inside a label's
                // content is expanded only if that other label has a higher ID.
                string sqlq = "SELECT  * FROM [Lorvobex_Label]  ORDER BY  [LabelID]";
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sqlq);
                while (dr.Read())
                {
                    // Each row replaces every {label_Name} occurrence; tags whose name has no row
                    // stay in the page.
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
            Result = strHtml;
            return Result;
        }

        /// <summary>
        /// 替换栏目标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mColumnID">栏目ID</param>
        static string ColumnE(string strHtml, int mColumnID)
        {
            string Result = "";
            try
            {
                // Column tokens come first, then the parent's tokens from a second lookup. If the
                // column row is missing nothing is replaced, and if no row has the ParentID as its
                // ColumnID the {column:f...} tokens stay in the text.
                string sqlq = "select * from [Lorvobex_Column] where [ColumnID]=" + mColumnID;
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sqlq);
                if (dr.Read())
                {
                    strHtml = strHtml.Replace("{column:id}", dr["ColumnID"].ToString());
                    strHtml = strHtml.Replace("{column:name}", LorvobexFunction.OutputText(dr["ColumnName"].ToString()));
                    strHtml = strHtml.Replace("{column:keywords}", LorvobexFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{column:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    // The link is the VisitURL last stored by HtmlColumn, HtmlInfo or FVisitURL
                    // for that column.
                    strHtml = strHtml.Replace("{column:link}", dr["VisitURL"].ToString());
                    string sqlp = "select * from [Lorvobex_Column] where [ColumnID]=" + Convert.ToInt32(dr["ParentID"].ToString());
                    SqlDataReader drp = LorvobexSqlHelper.ExecuteReader(sqlp);
                    if (drp.Read())
                    {
                        strHtml = strHtml.Replace("{column:fid}", drp["ColumnID"].ToString());
                        strHtml = strHtml.Replace("{column:fname}", LorvobexFunction.OutputText(drp["ColumnName"].ToString()));
                        strHtml = strHtml.Replace("{column:flink}", drp["VisitURL"].ToString());
                    }
                    drp.Close();
                    drp.Dispose();
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            Result = strHtml;
            return Result;
        }

        /// <summary>
        /// 替换内容标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mInfoID">内容ID</param>
        static string InfoE(string strHtml, int mInfoID)
        {
            string Result = "";
            try
            {
                string sql = "select * from [Lorvobex_Info] where [InfoID]=" + mInfoID;
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                if (dr.Read())
                {
                    // The {info:ispic} blocks are resolved before the plain tokens, so tokens
                    // inside a kept block are filled by the passes below.
                    strHtml = InfoPicE(strHtml, dr["InfoPic"].ToString());       // 替换信息图片
                    strHtml = strHtml.Replace("{info:id}", dr["InfoID"].ToString());
                    strHtml = strHtml.Replace("{info:title}", LorvobexFunction.OutputText(dr["Title"].ToString()));
                    // With no FontColor, {info:ctitle} equals {info:title}; otherwise the title is
                    // wrapped in a font tag with that color.
                    if (String.Compare(dr["FontColor"].ToString(), "") == 0)
                    {
                        strHtml = strHtml.Replace("{info:ctitle}", LorvobexFunction.OutputText(dr["Title"].ToString()));
                    }
                    else
                    {
                        strHtml = strHtml.Replace("{info:ctitle}", "<font color=\"" + dr["FontColor"].ToString() + "\">" + LorvobexFunction.OutputText(dr["Title"].ToString()) + "</font>");
                    }
                    strHtml = strHtml.Replace("{info:pic}", dr["InfoPic"].ToString());
                    strHtml = strHtml.Replace("{info:intro}", LorvobexFunction.OutputText(dr["Intro"].ToString()));
                    // Only the body goes through ALinkAdd, applied after OutputText.
                    strHtml = strHtml.Replace("{info:content}", LorvobexAuto.ALinkAdd(LorvobexFunction.OutputText(dr["Content"].ToString())));
                    strHtml = strHtml.Replace("{info:author}", LorvobexFunction.OutputText(dr["Author"].ToString()));
                    strHtml = strHtml.Replace("{info:copyfrom}", LorvobexFunction.OutputText(dr["CopyFrom"].ToString()));
                    // PubTime is formatted twice: the full timestamp for {info:time} and the date
                    // alone for {info:date}.
                    strHtml = strHtml.Replace("{info:time}", Convert.ToDateTime(dr["PubTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    strHtml = strHtml.Replace("{info:date}", Convert.ToDateTime(dr["PubTime"].ToString()).ToString("yyyy-MM-dd"));
                    strHtml = strHtml.Replace("{info:keywords}", LorvobexFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{info:description}", LorvobexFunction.OutputText(dr["Description"].ToString()));
                    strHtml = strHtml.Replace("{info:link}", dr["VisitUrl"].ToString());
                    // Literal {info:title} was already replaced above but does not match
                    // {info:title(20)} because of the parenthesis, so the cut variants are left
                    // for these three helpers.
                    strHtml = InfoTitleE(strHtml, LorvobexFunction.OutputText(dr["Title"].ToString()));                                    // 替换截取文章标题标签
                    strHtml = InfoTitleEC(strHtml, LorvobexFunction.OutputText(dr["Title"].ToString()), dr["FontColor"].ToString());        // 替换变色文章标题标签
                    strHtml = InfoIntroE(strHtml, LorvobexFunction.OutputText(dr["Intro"].ToString()));                                    // 替换截取文章摘要标签

                    // The two view tokens differ after views, so replacing {info:views} does not
                    // touch {info:views_tj}. HtmlInfo turns {info:views} into {info:views_tj} on
                    // content pages, so only those pages request with tj=true.
                    strHtml = strHtml.Replace("{info:views}", "<script type=\"text/javascript\" src=\"/common/ViewCount.aspx?ID=" + dr["InfoID"].ToString() + "\"></script>");
                    strHtml = strHtml.Replace("{info:views_tj}", "<script type=\"text/javascript\" src=\"/common/ViewCount.aspx?ID=" + dr["InfoID"].ToString() + "&tj=true\"></script>");
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            Result = strHtml;
            return Result;
        }

        /// <summary>
        /// 替换截取内容标题标签
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        /// <param name="mTitle">新闻标题</param>
        static string InfoTitleE(string returnStr, string mTitle)
        {
            try
            {
                // Each {info:title(n)} becomes the title cut by stringCut to n. The prefix
                // {info:title( is 12 characters, so ( sits at index 11 and IndexOf(")") - 12 is
                // the length between the brackets: for {info:title(20)} the ) is at 14, giving
                // length 2 and the number 20. A non-number makes Convert.ToInt32 throw and the
                // request ends with Htm_E03.
                string pattern = @"\{info:title\(.*?\)\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    string rtmp = LorvobexFunction.stringCut(mTitle, Convert.ToInt32(r.ToString().Substring(r.ToString().IndexOf("(") + 1, r.ToString().IndexOf(")") - 12).Trim()));
                    // Replace changes every copy of the same tag at once, so later matches with
                    // identical text find nothing left and do no harm.
                    returnStr = returnStr.Replace(r.ToString(), rtmp);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 替换变色内容标题标签
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        /// <param name="mTitle">文章标题</param>
        /// <param name="mFontColor">文章颜色</param>
        static string InfoTitleEC(string returnStr, string mTitle, string mFontColor)
        {
            try
            {
                // Same parsing as InfoTitleE, but the prefix {info:ctitle( is 13 characters, hence
                // the offset 13.
                string pattern = @"\{info:ctitle\(.*?\)\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    string rtmp = LorvobexFunction.stringCut(mTitle, Convert.ToInt32(r.ToString().Substring(r.ToString().IndexOf("(") + 1, r.ToString().IndexOf(")") - 13).Trim()));
                    // The color wraps the already cut title, so the cut length counts only title
                    // characters, not the markup.
                    if (String.Compare(mFontColor, "") == 0)
                    {
                        returnStr = returnStr.Replace(r.ToString(), rtmp);
                    }
                    else
                    {
                        returnStr = returnStr.Replace(r.ToString(), "<font color=\"" + mFontColor + "\">" + rtmp + "</font>");
                    }
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 替换截取文章摘要标签
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        /// <param name="mIntro">摘要内容</param>
        static string InfoIntroE(string returnStr, string mIntro)
        {
            try
            {
                // {info:intro( is 12 characters like the title tag, so the same offset 12 extracts
                // the number.
                string pattern = @"\{info:intro\(.*?\)\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    string rtmp = LorvobexFunction.stringCut(mIntro, Convert.ToInt32(r.ToString().Substring(r.ToString().IndexOf("(") + 1, r.ToString().IndexOf(")") - 12).Trim()));
                    returnStr = returnStr.Replace(r.ToString(), rtmp);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 替换是否有图片标签
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        /// <param name="mPic">内容图片</param>    
        static string InfoPicE(string returnStr, string mPic)
        {
            try
            {
                // The match is a whole {info:ispic}...{/info:ispic} block; the non-greedy .*? ends
                // it at the first closing tag, so these blocks cannot be nested.
                string pattern = @"\{info:ispic\}.*?\{\/info:ispic\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    if (String.Compare(mPic, "") == 0)
                    {
                        returnStr = returnStr.Replace(r.ToString(), "");
                    }
                    else
                    {
                        // With a picture, all marker tags are stripped on the first match and the
                        // content stays; later iterations then have nothing left to change.
                        returnStr = returnStr.Replace("{info:ispic}", "");
                        returnStr = returnStr.Replace("{/info:ispic}", "");
                    }
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 替换上下页标签
        /// </summary>
        /// <param name="strHtml">模板内容</param>
        /// <param name="mInfoID">内容ID</param>
        /// <param name="mColumnID">栏目ID</param>
        static string PNextE(string strHtml, int mInfoID, int mColumnID)
        {
            string Result = "";
            try
            {
                // 上一篇
                string sql1 = "select top 1 * from [Lorvobex_Info] where [IsAudit]=0 and [ColumnID]=" + mColumnID + " and [InfoID]>" + mInfoID + " order by [InfoID] ASC";
                // The {info:pre...} tokens take the nearest row in the same column with IsAudit=0
                // and a higher InfoID; when none exists the link becomes # and the name a fixed
                // text.
                SqlDataReader dr1 = LorvobexSqlHelper.ExecuteReader(sql1);
                if (dr1.Read())
                {
                    strHtml = strHtml.Replace("{info:prelink}", dr1["VisitURL"].ToString());
                    strHtml = strHtml.Replace("{info:prename}", LorvobexFunction.OutputText(dr1["Title"].ToString()));
                }
                else
                {
                    strHtml = strHtml.Replace("{info:prelink}", "#");
                    strHtml = strHtml.Replace("{info:prename}", "没有了");
                }
                dr1.Close();
                dr1.Dispose();

                // 下一篇
                string sql2 = "select top 1 * from [Lorvobex_Info] where [IsAudit]=0 and [ColumnID]=" + mColumnID + " and  [InfoID]<" + mInfoID + " order by [InfoID] DESC";
                // The {info:next...} tokens take the nearest row in the same column with IsAudit=0
                // and a lower InfoID, found by descending order with TOP 1, with the same
                // fallback.
                SqlDataReader dr2 = LorvobexSqlHelper.ExecuteReader(sql2);
                if (dr2.Read())
                {
                    strHtml = strHtml.Replace("{info:nextlink}", dr2["VisitURL"].ToString());
                    strHtml = strHtml.Replace("{info:nextname}", LorvobexFunction.OutputText(dr2["Title"].ToString()));
                }
                else
                {
                    strHtml = strHtml.Replace("{info:nextlink}", "#");
                    strHtml = strHtml.Replace("{info:nextname}", "没有了");
                }
                dr2.Close();
                dr2.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_E04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            Result = strHtml;
            return Result;
        }

        #endregion

        #region 处理资源--

        /// <summary>
        /// 处理CSS
        /// </summary>
        /// <param name="strHtml">模板内容</param>      
        static string comp_css(string strHtml)
        {
            string Result = "";
            try
            {
                Result = strHtml;
                // The lookbehind anchors on <link ... href= plus a quote without consuming it, so
                // the match is only the attribute value up to the closing quote, and it must
                // contain a dot, e.g. css/site.css. The (?i:...) group makes the tag and attribute
                // names case-insensitive.
                string reg = @"(?i:(?<=<link[^>]*?href=[""']))(?:[^/'""]*?)+([^'""]+?\.[^'""]+?)(?=[""'])";
                MatchCollection mTags = Regex.Matches(Result, reg);
                foreach (Match r in mTags)
                {
                    // Each matched value goes through comcssReplace, and Replace rewrites every
                    // occurrence of that value in the page.
                    Result = Result.Replace(r.ToString(), comcssReplace(r.ToString()));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// CSS外链替换
        /// </summary>
        /// <param name="TagStr">模板内容</param>  
        static string comcssReplace(string TagStr)
        {
            string Result = "";
            try
            {
                if (TagStr.LastIndexOf("Template/") > -1 | TagStr.IndexOf("/") == 0 | TagStr.IndexOf("http://") == 0)
                {
                    Result = TagStr;
                }
                else
                {
                    Result = "/Template/" + TagStr;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F00<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 处理Js
        /// </summary>
        /// <param name="strHtml">模板内容</param>  
        static string comp_js(string strHtml)
        {
            string Result = "";
            try
            {
                Result = strHtml;
                // Same pattern as comp_css, anchored on <script ... src= instead.
                string reg = @"(?i:(?<=<script[^>]*?src=[""']))(?:[^/'""]*?)+([^'""]+?\.[^'""]+?)(?=[""'])";
                MatchCollection mTags = Regex.Matches(Result, reg);
                foreach (Match r in mTags)
                {
                    Result = Result.Replace(r.ToString(), comjsReplace(r.ToString()));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// Js外链替换
        /// </summary>
        /// <param name="TagStr">模板内容</param>  
        static string comjsReplace(string TagStr)
        {
            string Result = "";
            try
            {
                // Same keep-or-prefix rule as comcssReplace, so js/app.js becomes
                // /Template/js/app.js.
                if (TagStr.LastIndexOf("Template/") > -1 | TagStr.IndexOf("/") == 0 | TagStr.IndexOf("http://") == 0)
                {
                    Result = TagStr;
                }
                else
                {
                    Result = "/Template/" + TagStr;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F00<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 处理图片
        /// </summary>
        /// <param name="strHtml">模板内容</param>  
        static string comp_pic(string strHtml)
        {
            string Result = "";
            try
            {
                Result = strHtml;
                // Same pattern again, anchored on <img ... src=.
                string reg = @"(?i:(?<=<img[^>]*?src=[""']))(?:[^/'""]*?)+([^'""]+?\.[^'""]+?)(?=[""'])";
                MatchCollection mTags = Regex.Matches(Result, reg);
                foreach (Match r in mTags)
                {
                    Result = Result.Replace(r.ToString(), compicReplace(r.ToString()));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 图片外链替换
        /// </summary>
        /// <param name="TagStr">模板内容</param>  
        static string compicReplace(string TagStr)
        {
            string Result = "";
            try
            {
                // Same rule as for CSS and scripts, so images/logo.png becomes
                // /Template/images/logo.png while /upload/a.png is kept.
                if (TagStr.LastIndexOf("Template/") > -1 | TagStr.IndexOf("/") == 0 | TagStr.IndexOf("http://") == 0)
                {
                    Result = TagStr;
                }
                else
                {
                    Result = "/Template/" + TagStr;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F00<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        #endregion

        #region 类标签处理--

        /// <summary>
        /// 删除条件为真时输出的类容
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        static string remove_fhide(string returnStr)
        {
            try
            {
                // Removes each {func:fhide} block with its content; columnReplace calls this only
                // for the first item of a column list.
                string pattern = @"\{func:fhide\}.*?\{\/func:fhide\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    returnStr = returnStr.Replace(r.ToString(), "");
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("tb_01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 删除条件为真时输出的类容
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        static string remove_fshow(string returnStr)
        {
            try
            {
                // Removes whole {func:fshow} blocks; columnReplace calls this for every item
                // except the first, so fshow content shows only on the first item.
                string pattern = @"\{func:fshow\}.*?\{\/func:fshow\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    returnStr = returnStr.Replace(r.ToString(), "");
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("tb_01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 删除条件为真时输出的类容
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        static string remove_lhide(string returnStr)
        {
            try
            {
                // Removes whole {func:lhide} blocks; columnReplace calls this only for the last
                // item of a column list.
                string pattern = @"\{func:lhide\}.*?\{\/func:lhide\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    returnStr = returnStr.Replace(r.ToString(), "");
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("tb_01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 删除条件为真时输出的类容
        /// </summary>
        /// <param name="returnStr">模板内容</param>
        static string remove_lshow(string returnStr)
        {
            try
            {
                // Removes whole {func:lshow} blocks; columnReplace calls this for every item
                // except the last, so lshow content shows only on the last item.
                string pattern = @"\{func:lshow\}.*?\{\/func:lshow\}";
                MatchCollection mTags = Regex.Matches(returnStr, pattern);
                foreach (Match r in mTags)
                {
                    returnStr = returnStr.Replace(r.ToString(), "");
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("tb_01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 处理信息循环函数
        /// </summary>
        /// <param name="strHtml">模板内容</param>      
        static string f_loop(string strHtml)
        {
            string Result = "";
            try
            {
                Result = strHtml;
                // Each {func:loop(params)}body{/func:loop} block, ending at the first closing tag,
                // is replaced by the rows loopReplace renders.
                string reg = @"\{func:loop\(.*?\{\/func:loop\}";
                MatchCollection mTags = Regex.Matches(Result, reg);
                foreach (Match r in mTags)
                {
                    // The match list is taken before any replacement, so loop tags inside rendered
                    // rows are not expanded again in this pass.
                    Result = Result.Replace(r.ToString(), loopReplace(r.ToString()));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 处理信息循环函数
        /// </summary>
        /// <param name="TagStr">模板循环内容</param>
        static string loopReplace(string TagStr)
        {
            string Result = "";
            try
            {
                string mPara1 = "";     //1条件参数 num,isPic,isOrder
                string mPara2 = "";     //2条件参数 循环内容
                // The prefix {func:loop( is 11 characters, so IndexOf(")") - 11 is the parameter
                // length. The parameters are count, picture filter, sort and column list, e.g.
                // {func:loop(10,1,2,3|5)}.
                mPara1 = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 11).Trim();
                string[] mStr = mPara1.Split(',');
                // The count comes from ExportNumber with 5 as its second argument.
                int num = LorvobexFunction.ExportNumber(mStr[0].ToString(), 5);
                string where = "";
                if (mStr.Length > 1)
                {
                    // Picture filter: 1 keeps IsPic=1 rows, 2 keeps IsPic=0 rows, and any other
                    // value adds no condition.
                    int xPic = LorvobexFunction.ExportNumber(mStr[1].ToString(), 0);
                    if (xPic == 1) { where = where + " and [IsPic]=1 "; }
                    if (xPic == 2) { where = where + " and [IsPic]=0 "; }
                }
                // The default order is newest PubTime first with InfoID as tie-break; sort 1 puts
                // IsElite first and sort 2 puts ViewCount first, each falling back to that
                // default.
                string order = "[PubTime] DESC,[InfoID] DESC";
                if (mStr.Length > 2)
                {
                    int xOrder = LorvobexFunction.ExportNumber(mStr[2].ToString(), 0);
                    if (xOrder == 1) { order = "[IsElite] DESC,[PubTime] DESC,[InfoID] DESC"; }
                    if (xOrder == 2) { order = "[ViewCount] DESC,[PubTime] DESC,[InfoID] DESC"; }
                    // Sort 7 keeps the default order but limits rows to random InfoIDs between 1
                    // and the highest IsAudit=0 InfoID. The pool holds num+19 IDs, capped at that
                    // highest ID: num 10 with highest ID 500 gives 29 random IDs, and TOP keeps up
                    // to 10 of those that exist and pass the filters.
                    if (xOrder == 7) //20位随机
                    {
                        int minID = 1;
                        int maxID = (int)LorvobexSqlHelper.ExecuteScalar("select top 1 [InfoID] from [Lorvobex_Info] where [IsAudit]=0  order by [InfoID] DESC");
                        int maxNum = num + 19;
                        if (maxNum > maxID) { maxNum = maxID; }
                        where = where + " and [InfoID] in (" + RandomID(minID, maxID, maxNum) + ") ";
                    }
                }
                if (mStr.Length > 3)
                {
                    // A fourth parameter other than empty or 0 is a list of column IDs where | and
                    // - both separate IDs, so 3|5-7 becomes 3,5,7; empty or 0 means every
                    // ColumnType 2 column. With fewer than four parameters no column condition is
                    // added.
                    if (String.Compare("", mStr[3].ToString()) != 0 & String.Compare("0", mStr[3].ToString()) != 0)
                    {
                        where = where + " and [ColumnID] in (" + mStr[3].ToString().Replace("|", ",").Replace("-", ",").Trim() + ") ";
                    }
                    else
                    {
                        where = where + " and [ColumnID] in (" + GetAColumnID() + ") ";
                    }
                }

                // 获取循环内容
                mPara2 = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/func:loop}", "");
                // The body starts two characters after ), skipping ) and }, with its closing tag
                // removed. Each row fills its own copy through InfoE and then ColumnE, and the
                // copies are joined in query order.
                string sql = "select top " + num + " * from [Lorvobex_Info] where [IsAudit]=0 " + where + " order by " + order;
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                while (dr.Read())
                {
                    // Filling per row means {info:...} and {column:...} tokens in the body take
                    // that row's values rather than the page's.
                    string str = InfoE(mPara2, Convert.ToInt32(dr["InfoID"].ToString()));      // 替换
                    str = ColumnE(str, Convert.ToInt32(dr["ColumnID"].ToString()));            // 替换
                    Result = Result + str;      // 连接
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 20位随机
        /// </summary>
        /// <param name="minValue">最小数</param>
        /// <param name="maxValue">最大数</param>
        /// <param name="count">随机数数量</param>
        public static string RandomID(int minValue, int maxValue, int count)
        {
            string Result = "";
            try
            {
                // Produces a comma list such as 17,3,42 for the IN clause in loopReplace; if count
                // exceeds the size of the range, Array.Copy throws and the request ends with a
                // message.
                int[] arrInit = GetRandomUnrepeatArray(minValue, maxValue, count);
                string[] strinit = Array.ConvertAll(arrInit, delegate(int input) { return input.ToString(); });
                Result = string.Join(",", strinit);
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("随机读取失败<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 获取指定范围内的指定数字的随机数组
        /// </summary>        
        /// <param name="minValue">最小数</param>
        /// <param name="maxValue">最大数</param>
        /// <param name="count">随机数的个数</param>
        private static int[] GetRandomUnrepeatArray(int minValue, int maxValue, int count)
        {
            Random rd = new Random();
            // Shuffles by sorting the numbers min..max on random byte keys and taking the first
            // count. With min 1, max 5 and count 3, nums 1..5 might sort to 4,1,5,2,3 and yield
            // 4,1,5; values never repeat because each appears once in nums.
            int len = maxValue - minValue + 1;
            // One key byte per candidate, so the arrays are as large as the whole range, not as
            // the count.
            byte[] keys = new byte[len];
            rd.NextBytes(keys);
            int[] nums = new int[len];
            for (int i = 0; i < len; i++)
            {
                nums[i] = i + minValue;
            }
            Array.Sort(keys, nums);
            int[] result = new int[count];
            Array.Copy(nums, result, count);
            return result;
        }

        /// <summary>
        /// 处理关联信息函数
        /// </summary>
        /// <param name="strHtml">模板内容</param>      
        static string f_about(string strHtml, int mInfoID)
        {
            string Result = "";
            try
            {
                Result = strHtml;
                // Each {func:about(params)}body{/func:about} block is replaced by items linked to
                // mInfoID through shared keywords.
                string reg = @"\{func:about\(.*?\{\/func:about\}";
                MatchCollection mTags = Regex.Matches(Result, reg);
                foreach (Match r in mTags)
                {
                    Result = Result.Replace(r.ToString(), aboutReplace(r.ToString(), mInfoID));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 处理关联信息循环函数
        /// </summary>
        /// <param name="TagStr">模板循环内容</param> 
        static string aboutReplace(string TagStr, int mInfoID)
        {
            string Result = "";
            try
            {
                // 查询条件
                string mIn = "";
                // The current info's Keywords seed the search; full-width commas are turned into
                // ASCII commas before splitting.
                string mKeyword = (string)LorvobexSqlHelper.ExecuteScalar("select [Keywords] from [Lorvobex_Info] where [InfoID]=" + mInfoID);
                mKeyword = mKeyword.Trim().Replace("，", ",");
                if (String.Compare("", mKeyword) != 0)
                {
                    string[] Keys = mKeyword.Split(',');
                    // Each keyword adds a Title LIKE and a Keywords LIKE test, all joined by OR.
                    // Keywords a,b give ([Title] like '%a%') or ([Keywords] like '%a%') or
                    // ([Title] like '%b%') or ([Keywords] like '%b%'), wrapped as and ( ... ),
                    // with quotes doubled by SqlText.
                    for (int i = 0; i < Keys.Length; i++)
                    {
                        if (i == 0)
                        {
                            mIn = mIn + " ([Title] like '%" + SqlText(Keys[i].ToString()) + "%') or ([Keywords] like '%" + SqlText(Keys[i].ToString()) + "%') ";
                        }
                        else
                        {
                            mIn = mIn + " or ([Title] like '%" + SqlText(Keys[i].ToString()) + "%') or ([Keywords] like '%" + SqlText(Keys[i].ToString()) + "%') ";
                        }
                    }
                    mIn = " and ( " + mIn + " )";
                }
                // Related items come from every ColumnType 2 column, not only the current info's
                // column.
                string mY = GetAColumnID();

                // 循环变量
                string mPara1 = "";     //1条件参数 num,isPic,isOrder               
                string mPara2 = "";     //2条件参数 循环内容

                // {func:about( is 12 characters, hence the offset 12; only the count and picture
                // filter are read, and any further parameters are ignored.
                mPara1 = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 12).Trim();
                string[] mStr = mPara1.Split(',');
                int num = LorvobexFunction.ExportNumber(mStr[0].ToString(), 5);
                string where = "";
                if (mStr.Length > 1)
                {
                    int xPic = LorvobexFunction.ExportNumber(mStr[1].ToString(), 0);
                    if (xPic == 1) { where = where + " and [IsPic]=1 "; }
                    if (xPic == 2) { where = where + " and [IsPic]=0 "; }
                }

                // 获取循环内容
                mPara2 = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/func:about}", "");
                // The info itself is excluded by InfoID; with empty keywords mIn stays empty, and
                // the newest items from those columns are listed instead.
                string sql = "select top " + num + " * from [Lorvobex_Info] where [IsAudit]=0 and [InfoID]<>" + mInfoID + " and [ColumnID] in (" + mY + ") " + where + mIn + " order by [PubTime] DESC,[InfoID] DESC";
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                while (dr.Read())
                {
                    string str = InfoE(mPara2, Convert.ToInt32(dr["InfoID"].ToString()));      // 替换
                    str = ColumnE(str, Convert.ToInt32(dr["ColumnID"].ToString()));            // 替换
                    Result = Result + str;      // 连接
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 处理栏目标签函数
        /// </summary>
        /// <param name="strHtml">模板内容</param>      
        static string f_column(string strHtml, int mColumnID)
        {
            string Result = "";
            try
            {
                Result = strHtml;
                // Each {func:column(params)}body{/func:column} block is replaced by the rendered
                // list of child columns under one parent.
                string reg = @"\{func:column\(.*?\{\/func:column\}";
                MatchCollection mTags = Regex.Matches(Result, reg);
                foreach (Match r in mTags)
                {
                    Result = Result.Replace(r.ToString(), columnReplace(r.ToString(), mColumnID));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 处理栏目标签函数
        /// </summary>
        /// <param name="TagStr">模板循环内容</param> 
        /// <param name="mColumnID">栏目ID</param>  
        static string columnReplace(string TagStr, int mColumnID)
        {
            string Result = "";
            try
            {
                // 查询父栏目ID
                int xParentID = 0;
                // By default the parent is the current column's parent, so the list shows its
                // siblings; for mColumnID 0 the parent stays 0. xNot starts as 0 so the NOT IN
                // clause is always well formed.
                int xColumnID = mColumnID;
                string xNot = "0";
                string xColor = "";
                if (mColumnID > 0)
                {
                    xParentID = (int)LorvobexSqlHelper.ExecuteScalar("select [ParentID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                }

                // 循环变量
                string mPara1 = "";     //1条件参数 父栏目ID,当前栏目颜色,过滤栏目         
                string mPara2 = "";     //2条件参数 循环内容
                // {func:column( is 13 characters, hence the offset 13. The parameters are parent,
                // text for the current column, and excluded IDs.
                mPara1 = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 13).Trim();
                if (mPara1.Length > 0)
                {
                    string[] mStr = mPara1.Split(',');
                    if (mStr.Length > 0)
                    {
                        // A first parameter of -1 lists the current column's children; any other
                        // value goes through ExportNumber with the computed parent as its second
                        // argument.
                        if (String.Compare(mStr[0].ToString(), "-1") == 0)
                        {
                            xParentID = xColumnID;
                        }
                        else
                        {
                            xParentID = LorvobexFunction.ExportNumber(mStr[0].ToString(), xParentID);
                        }
                    }
                    if (mStr.Length > 1)
                    {
                        xColor = mStr[1].ToString();
                    }
                    if (mStr.Length > 2)
                    {
                        // Excluded IDs may be separated by |, - or the ideographic comma 、, all
                        // turned into commas; an empty result falls back to 0.
                        xNot = mStr[2].ToString().Replace("|", ",").Replace("-", ",").Replace("、", ",").Trim();
                    }
                    if (String.Compare(xNot, "") == 0)
                    {
                        xNot = "0";
                    }
                }

                // 获取循环内容、计算栏目层数
                mPara2 = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/func:column}", "");
                int num = 1;
                // The separate count uses the same filter as the list query, so i equals countj
                // exactly on the last row read.
                int countj = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where  [ParentID]=" + xParentID + " and  ([ColumnID] not in(" + xNot + "))");
                string sql = "select * from [Lorvobex_Column] where  [ParentID]=" + xParentID + " and  ([ColumnID] not in(" + xNot + ")) order by [OrderID],[ColumnID]";
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                int i = 0;
                while (dr.Read())
                {
                    i = i + 1;
                    string str = ColumnE(mPara2, Convert.ToInt32(dr["ColumnID"].ToString()));      // 替换
                    if (Convert.ToInt32(dr["ColumnID"].ToString()) == xColumnID)
                    {
                        // Only the row whose ColumnID matches the page's column gets the color
                        // text at {column:current}; every other row gets an empty string.
                        str = str.Replace("{column:current}", xColor);
                    }
                    else
                    {
                        str = str.Replace("{column:current}", "");
                    }
                    // On the first row fhide blocks are removed and fshow content stays; on other
                    // rows fhide content stays and fshow blocks go. The last row works the same
                    // way with lhide and lshow. With three children, row 1 shows fshow and row 3
                    // shows lshow; a single child shows both.
                    if (i == num)
                    {
                        str = remove_fhide(str);
                        str = str.Replace("{func:fshow}", "");
                        str = str.Replace("{/func:fshow}", "");
                    }
                    else
                    {
                        str = str.Replace("{func:fhide}", "");
                        str = str.Replace("{/func:fhide}", "");
                        str = remove_fshow(str);
                    }
                    if (i == countj)
                    {
                        str = remove_lhide(str);
                        str = str.Replace("{func:lshow}", "");
                        str = str.Replace("{/func:lshow}", "");
                    }
                    else
                    {
                        str = str.Replace("{func:lhide}", "");
                        str = str.Replace("{/func:lhide}", "");
                        str = remove_lshow(str);
                    }
                    Result = Result + str;      // 连接
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_F03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        #endregion

        #region 按最新参数创建文件--

        /// <summary>
        /// 按最新参数创建内容页文件
        /// </summary>
        /// <param name="mInfoID">信息ID</param>
        public static void HtmlInfo(int mInfoID)
        {
            // upBuild keeps the ID as passed: 0 means build the newest info and also refresh its
            // column list, parent links and sitemap. gHtmlAll passes real IDs, which skips those
            // extra steps.
            int upBuild = mInfoID;                      // 是否更新本地资源读取
            if (mInfoID == 0)
            {
                // When 0 is passed, the info with the highest InfoID is built; this query has no
                // IsAudit filter.
                mInfoID = (int)LorvobexSqlHelper.ExecuteScalar("select [InfoID] from [Lorvobex_Info] order by [InfoID] DESC");
            }
            string fileContent = "";    // 文件内容
            string filePath = "";       // 生成文件路径
            string VisitUrl = "";       // 栏目访问地址
            string sql = "Select * from [Lorvobex_Info] where [InfoID]=" + mInfoID;
            SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
            if (dr.Read())
            {
                string mVisitFile = dr["VisitFile"].ToString();
                // With no custom file name the InfoID is used, e.g. 42 for {dir:fname}.
                if (String.Compare(mVisitFile, "") == 0)
                {
                    mVisitFile = mInfoID.ToString();       // 自定义生成文件名
                }
                // If the column row is missing, template and paths stay empty, and HtmlCreate then
                // throws on the empty path.
                string sqlc = "select * from [Lorvobex_Column] where [ColumnID]=" + Convert.ToInt32(dr["ColumnID"].ToString());
                SqlDataReader drc = LorvobexSqlHelper.ExecuteReader(sqlc);
                if (drc.Read())
                {
                    // The template comes from the info's column, so every info in a column shares
                    // one layout; a failed read leaves the fixed message as the page text.
                    fileContent = HtmlRead(drc["InfoTemplate"].ToString());                   // 读取模板
                    // Infos in ColumnType 2 columns use the content-page rule; in any other column
                    // type the info is rendered with the single-page rule as that column's page.
                    if (Convert.ToInt32(drc["ColumnType"].ToString()) == 2)
                    {
                        VisitUrl = GetFileUrl(1, drc["ColumnDir"].ToString(), Convert.ToDateTime(dr["AddTime"].ToString()), mVisitFile);       // 访问路径
                        // Page 0 means no _N suffix is added.
                        filePath = GetFilePath(VisitUrl, 0);                                                                              // 生成文件路径
                    }
                    else
                    {
                        VisitUrl = GetFileUrl(2, drc["ColumnDir"].ToString(), Convert.ToDateTime(dr["AddTime"].ToString()), mVisitFile);       // 访问路径
                        filePath = GetFilePath(VisitUrl, 0);                                                                              // 生成文件路径
                        // Only a build with upBuild 0 moves the column's own VisitUrl, and its
                        // ancestors' links, to this page; bulk rebuilds leave them as stored.
                        if (upBuild == 0)
                        {
                            LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [VisitUrl]='" + SqlText(VisitUrl) + "' where [ColumnID]=" + Convert.ToInt32(dr["ColumnID"].ToString()));
                            FVisitURL(Convert.ToInt32(dr["ColumnID"].ToString()), VisitUrl);
                        }
                    }
                }
                drc.Close();
                drc.Dispose();
                // The URL is saved before rendering so that InfoE, which reads VisitUrl from the
                // row, fills {info:link} with the new path, as do loops that list this info.
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Info] set [VisitUrl]='" + SqlText(VisitUrl) + "' where [InfoID]=" + mInfoID);
                // Content pages get the counting view script; loop rows keep the plain
                // {info:views} from their own bodies.
                fileContent = fileContent.Replace("{info:views}", "{info:views_tj}");   // 替换浏览计数
                // Block functions run before the page-level passes: InfoE replaces every
                // {info:title} in the text, so unexpanded loop bodies would be filled with this
                // page's info instead of each row's.
                fileContent = f_loop(fileContent);                      // 处理信息循环函数  
                fileContent = f_about(fileContent, mInfoID);            // 处理关联信息函数  
                fileContent = f_column(fileContent, Convert.ToInt32(dr["ColumnID"].ToString()));      // 处理栏目标签函数
                fileContent = SiteE(fileContent);                       // 替换系统标签                
                fileContent = ColumnE(fileContent, Convert.ToInt32(dr["ColumnID"].ToString()));       // 替换栏目标签
                fileContent = InfoE(fileContent, mInfoID);              // 替换内容标签
                fileContent = PNextE(fileContent, mInfoID, Convert.ToInt32(dr["ColumnID"].ToString()));   // 替换上下页标签
                HtmlCreate(fileContent, filePath);                      // 创建文件

                // 调用分页列表页、站点地图函数
                if (upBuild == 0)
                {
                    // Rebuilds the list pages of this info's column; HtmlColumn does nothing for a
                    // column whose ColumnType is not 2.
                    HtmlColumn(Convert.ToInt32(dr["ColumnID"].ToString()));         // 调用分页列表页函数
                    try
                    {
                        // Sitemap failures are swallowed so they do not stop the build.
                        creat_sitemap();
                    }
                    catch
                    {
                    }
                }
            }
            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// 按最新参数创建列表页文件
        /// </summary>
        /// <param name="mColumnID">栏目ID</param>
        public static void HtmlColumn(int mColumnID)
        {
            try
            {
                string fileContent = "";    // 文件内容
                string filePath = "";       // 生成文件路径
                string VisitUrl = "";       // 栏目访问地址

                //类型为列表页
                string sql = "select * from [Lorvobex_Column] where [ColumnType]=2 and [ColumnID]=" + mColumnID;
                // Only ColumnType 2 columns have list pages; any other ID produces no file and no
                // URL update.
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                if (dr.Read())
                {
                    fileContent = HtmlRead(dr["ColumnTemplate"].ToString());     // 读取模板
                    // List URLs use rule 3, with the current time for any date placeholders and an
                    // empty file name.
                    VisitUrl = GetFileUrl(3, dr["ColumnDir"].ToString(), Convert.ToDateTime(DateTime.Now.ToString()), "");       // 访问路径
                    // Ancestor columns that have this column as their first child get the same URL
                    // through FVisitURL.
                    FVisitURL(mColumnID, VisitUrl);               // 栏目访问路径向上传递

                    // 分页列表页
                    string reg = @"\{func:list\(.*?\{\/func:list\}";       // 正则判断
                    // Only the first {func:list(...)} block is paginated; without one no file is
                    // written, but VisitURL is still saved below.
                    MatchCollection mTags = Regex.Matches(fileContent, reg); // 判断

                    if (mTags.Count > 0)
                    {
                        string pList = mTags[0].ToString();          //取出分页标签
                        // At least one page is built, so a column with no matching items still
                        // gets its index page.
                        int PageCountP = Math.Max(GetPageNum(pList, mColumnID), 1);   // 没有信息时也生成第一页
                        for (int i = 0; i < PageCountP; i++)
                        {
                            filePath = GetFilePath(VisitUrl, i + 1);                // 生成文件路径
                            // Each page starts from an untouched copy of the template so the list
                            // tag is still there to replace.
                            string pageContent = fileContent;                       // 每页使用模板副本
                            pageContent = pageContent.Replace(pList, pageList(pList, mColumnID, i + 1));       // 替换分页列表
                            // Paging links are relative to the folder of the page file, e.g.
                            // /news/ for /news/index_2.html.
                            pageContent = pageContent.Replace("{func:paging}", HtmlPage(filePath.Substring(0, filePath.LastIndexOf("/") + 1), PageCountP, i + 1));      // 替换翻页                           
                            pageContent = f_loop(pageContent);                      // 处理信息循环函数 
                            pageContent = f_column(pageContent, mColumnID);         // 处理栏目标签函数                          
                            pageContent = SiteE(pageContent);                       // 替换系统标签                           
                            pageContent = ColumnE(pageContent, mColumnID);          // 替换栏目标签
                            HtmlCreate(pageContent, filePath);                      // 创建文件
                        }
                    }

                    // The stored VisitURL is the unnumbered URL, which is page 1.
                    LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [VisitURL]='" + SqlText(VisitUrl) + "' where [ColumnID]=" + mColumnID);
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Htm_D02" + e.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 获取分页函数
        /// </summary>
        /// <param name="TagStr">正则标签</param>
        /// <param name="mColumnID">栏目ID</param>
        /// <param name="currentPage">当前页码</param>
        static string pageList(string TagStr, int mColumnID, int currentPage)
        {
            string Result = "";
            try
            {
                // 循环变量
                string mPara1 = "";     //1条件参数 分页数量,推荐参数         
                string mPara2 = "";     //2条件参数 循环内容

                // {func:list( is 11 characters, hence the offset 11. The first parameter is read
                // with Convert.ToInt32, so a non-number ends the request with Htm_D02.2.
                mPara1 = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 11).Trim();
                string[] mStr = mPara1.Split(',');
                int num = Convert.ToInt32(mStr[0].ToString());
                string where = "";
                if (mStr.Length > 1)
                {
                    int xPic = LorvobexFunction.ExportNumber(mStr[1].ToString(), 0);
                    if (xPic == 1) { where = where + " and [IsPic]=1 "; }
                    if (xPic == 2) { where = where + " and [IsPic]=0 "; }
                }
                string order = "[PubTime] DESC,[InfoID] DESC";
                if (mStr.Length > 2)
                {
                    int xOrder = LorvobexFunction.ExportNumber(mStr[2].ToString(), 0);
                    if (xOrder == 1) { order = "[IsElite] DESC,[PubTime] DESC,[InfoID] DESC"; }
                    if (xOrder == 2) { order = "[ViewCount] DESC,[PubTime] DESC,[InfoID] DESC"; }
                }

                // 获取循环内容
                mPara2 = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/func:list}", "");
                // Pages are cut by skipping the first num*(currentPage-1) rows with NOT IN and
                // taking the next num: with num 10 and page 3 the subquery takes 20 IDs and the
                // outer query the next 10. Page 1 uses TOP 0, which excludes nothing. Both queries
                // share filter and order, so consecutive pages do not overlap.
                string sql = "SELECT TOP " + num + " * FROM [Lorvobex_Info] WHERE [IsAudit]=0 and [ColumnID]=" + mColumnID + where +
                    " and ([InfoID] NOT IN (SELECT TOP " + num * (currentPage - 1) + " [InfoID] FROM [Lorvobex_Info] where [IsAudit]=0 and [ColumnID]=" + mColumnID + where + "  ORDER BY " + order + ")) ORDER BY " + order;
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                while (dr.Read())
                {
                    string str = InfoE(mPara2, Convert.ToInt32(dr["InfoID"].ToString()));      // 替换
                    str = ColumnE(str, Convert.ToInt32(dr["ColumnID"].ToString()));            // 替换
                    Result = Result + str;      // 连接
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Htm_D02.2" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 获取分页数
        /// </summary>
        /// <param name="TagStr">正则标签</param>
        /// <param name="mColumnID">栏目ID</param>
        static int GetPageNum(string TagStr, int mColumnID)
        {
            // Defaults to 1 when parsing or counting fails.
            int PageCount = 1;
            try
            {
                string mPara1 = "";     //1条件参数 分页数量,推荐参数                   
                mPara1 = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 11);
                string[] mStr = mPara1.Split(',');
                int num = Convert.ToInt32(mStr[0].ToString());
                string where = "";
                if (mStr.Length > 1)
                {
                    int xPic = LorvobexFunction.ExportNumber(mStr[1].ToString(), 0);
                    if (xPic == 1) { where = where + " and [IsPic]=1 "; }
                    if (xPic == 2) { where = where + " and [IsPic]=0 "; }
                }
                // Rounds up: 23 rows at 10 per page give (23+9)/10 = 3 pages, and 0 rows give 0,
                // which HtmlColumn raises to 1. A per-page count of 0 makes the division throw,
                // and the method returns 1. Only the picture filter is applied, as in pageList;
                // the sort parameter does not change the count.
                PageCount = ((int)LorvobexSqlHelper.ExecuteScalar("SELECT count(*) FROM [Lorvobex_Info] WHERE [IsAudit]=0 and [ColumnID]=" + mColumnID + where) + num - 1) / num;
            }
            catch
            {
            }
            return PageCount;
        }

        /// <summary>
        /// 按最新参数创建首页文件
        /// </summary>
        public static void HtmlIndex()
        {
            try
            {
                string fileContent = "";    // 文件内容
                string filePath = "";       // 生成文件路径
                // The home page has no column, so f_column gets 0 and by default lists columns
                // with ParentID 0; no ColumnE or InfoE pass runs here.
                fileContent = HtmlRead(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.IndexTemplate")); // 读取模板
                filePath = "/index.html";                                   // 生成文件路径
                fileContent = f_loop(fileContent);                      // 处理信息循环函数                
                fileContent = f_column(fileContent, 0);                 // 处理栏目标签函数        
                fileContent = SiteE(fileContent);                       // 替换系统标签               
                HtmlCreate(fileContent, filePath);                      // 创建文件
            }
            catch
            {
            }
        }

        /// <summary>
        /// 更新所有文件
        /// </summary>    
        public static void gHtmlAll(string returnURL)
        {
            try
            {
                // Progress goes from 0 to 80 across the info pages, then to 90 for the lists and
                // 99 for the home page.
                LorvobexProgressBar.beginProgress();
                int w = 0;
                // This total is used for the percentage; with 0 rows the loop body never runs, so
                // the division is never reached.
                int w1 = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Info]");
                LorvobexProgressBar.setProgress("0", "正在清空垃圾文件");
                try
                {
                    // Only the three home page names are deleted here; other generated files are
                    // overwritten as they are rebuilt.
                    AllHtmlDelete();
                }
                catch
                {
                }

                // 更新内容
                string sql1 = "select * from [Lorvobex_Info]";
                SqlDataReader dr1 = LorvobexSqlHelper.ExecuteReader(sql1);
                while (dr1.Read())
                {
                    w = w + 1;
                    // Integer percentage scaled to 80, so info 50 of 200 shows 20.
                    LorvobexProgressBar.setProgress(Convert.ToString((w * 80) / w1), "正在生成：&nbsp;" + dr1["VisitURL"].ToString());
                    try
                    {
                        // Passing a real ID keeps HtmlInfo from rebuilding column lists and the
                        // sitemap for each info; the lists are built once below.
                        HtmlInfo(Convert.ToInt32(dr1["InfoID"].ToString()));        // 内容页
                    }
                    catch
                    {
                    }
                }
                dr1.Close();
                dr1.Dispose();

                LorvobexProgressBar.setProgress("90", "正在创建栏目列表");
                try
                {
                    gHtmlColumn();                                              // 列表页--------------------------
                }
                catch
                {
                }
                LorvobexProgressBar.setProgress("99", "正在创建首页");
                try
                {
                    HtmlIndex();                                                // 首页----------------------------
                }
                catch
                {
                }
                LorvobexProgressBar.finishProgress(returnURL);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 更新所有栏目列表页文件
        /// </summary>
        static void gHtmlColumn()
        {
            try
            {
                string sql = "select [ColumnID] from [Lorvobex_Column] where [ColumnType]=2";
                // Builds list pages for every ColumnType 2 column, in the order the query returns
                // them.
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                while (dr.Read())
                {
                    try
                    {
                        HtmlColumn(Convert.ToInt32(dr["ColumnID"].ToString()));       // 生成列表页
                    }
                    catch
                    {
                    }
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Htm_G02<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 获取全部内容栏目ID
        /// </summary>
        static string GetAColumnID()
        {
            string Result = "";
            try
            {
                // Builds a comma list such as 2,5,9 for the IN clauses in loopReplace and
                // aboutReplace.
                string sql = "select [ColumnID] from [Lorvobex_Column] where [ColumnType]=2";
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(sql);
                while (dr.Read())
                {
                    Result = Result + dr["ColumnID"].ToString() + ",";
                }
                dr.Close();
                dr.Dispose();
                // Drops the trailing comma; with no ColumnType 2 columns the string is empty,
                // Substring gets length -1 and throws, and the request ends with Htm_T01.
                Result = Result.Substring(0, Result.Length - 1);
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Htm_T01<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">原始字符串</param>
        static string SqlText(string value)
        {
            // Doubles single quotes for use inside a quoted SQL string literal, so it's becomes
            // it''s; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>  
        /// 生成翻页函数  
        /// </summary>  
        /// <param name="PageURL">页面URL</param>  
        /// <param name="PageCount">总页数</param>  
        /// <param name="CurrentPage">当前页码</param>  
        static string HtmlPage(string PageURL, int PageCount, int CurrentPage)
        {
            string Result = "";
            try
            {
                string pageUrl = "";
                int Nums = 5;       // 循环5页
                int I = 0;
                int II = 0;
                I = CurrentPage - Nums;
                II = CurrentPage + Nums;
                if (CurrentPage > Nums + 1)
                {
                    I = CurrentPage - Nums;
                }

                if ((PageCount - CurrentPage) < Nums)
                {
                    I = I - (Nums - (PageCount - CurrentPage));
                }

                if (I < 1)
                {
                    I = 1;
                }

                if (CurrentPage < Nums + 1)
                {
                    II = 2 * Nums + 1;
                }

                if (II > PageCount)
                {
                    II = PageCount;
                }

                if (CurrentPage > 1)
                {
                    // Page 1 is index.html without a suffix, matching GetFilePath, so the link
                    // back from page 2 points there.
                    if (CurrentPage == 2)
                    {
                        pageUrl = pageUrl + "<a href=\"" + PageURL + "index.html\">上一页</a>";
                    }
                    else
                    {
                        pageUrl = pageUrl + "<a href=\"" + PageURL + "index_" + (CurrentPage - 1) + ".html\">上一页</a>";
                    }
                }
                else
                {
                    pageUrl = pageUrl + "<font>上一页</font>";
                }

                // The current page is a span and the others are links; page 1 always links to
                // index.html.
                for (int i = I; i < II + 1; i++)
                {
                    if (i == 1)
                    {
                        if (i == CurrentPage)
                        {
                            pageUrl = pageUrl + "<span>" + i.ToString() + "</span>";
                        }
                        else
                        {
                            pageUrl = pageUrl + "<a href=\"" + PageURL + "index.html\">" + i.ToString() + "</a>";
                        }
                    }
                    else
                    {
                        if (i == CurrentPage)
                        {
                            pageUrl = pageUrl + "<span>" + i.ToString() + "</span>";
                        }
                        else
                        {
                            pageUrl = pageUrl + "<a href=\"" + PageURL + "index_" + i.ToString() + ".html\">" + i.ToString() + "</a>";
                        }
                    }
                }

                // On the last page the next label is plain text instead of a link.
                if (CurrentPage < PageCount)
                {
                    pageUrl = pageUrl + "<a href=\"" + PageURL + "index_" + (CurrentPage + 1) + ".html\">下一页</a>";
                }
                else
                {
                    pageUrl = pageUrl + "<font>下一页</font>";
                }
                Result = pageUrl;
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Htm_T02<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        /// <summary>
        /// 栏目URL数据库更新
        /// </summary>
        /// <param name="mColumnID">栏目ID</param> 
        /// <param name="mVisitURL">栏目URL</param> 
        static void FVisitURL(int mColumnID, string mVisitURL)
        {
            try
            {
                // Walks up the tree: when this column is its parent's first child (by OrderID,
                // then ColumnID) and the parent has ColumnType 1, the parent takes this URL, so
                // the parent's link opens this page.
                int columnP = (int)LorvobexSqlHelper.ExecuteScalar("select [ParentID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                // A ParentID of 0 ends the walk at once.
                if (columnP > 0)
                {
                    int columnC = (int)LorvobexSqlHelper.ExecuteScalar("select top 1 [ColumnID] from [Lorvobex_Column] where [ParentID]=" + columnP + " order by [OrderID],[ColumnID]");
                    if (columnC == mColumnID)
                    {
                        int columntype = (int)LorvobexSqlHelper.ExecuteScalar("select [ColumnType] from [Lorvobex_Column] where [ColumnID]=" + columnP);
                        int columnTop = (int)LorvobexSqlHelper.ExecuteScalar("select [Depth] from [Lorvobex_Column] where [ColumnID]=" + columnP);
                        if (columntype == 1)
                        {
                            LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [VisitURL]='" + SqlText(mVisitURL) + "' where [ColumnID]=" + columnP);
                            // The walk continues while the parent's Depth is above 0. If column 12
                            // is the first child of 4 (type 1, Depth 1), and 4 is the first child
                            // of 1 (type 1, Depth 0), both 4 and 1 get the URL and the walk stops
                            // at 1.
                            if (columnTop > 0)
                            {
                                FVisitURL(columnP, mVisitURL);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Htm_T03<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 卸载所有文件
        /// </summary>    
        static void AllHtmlDelete()
        {
            try
            {
                // Removes any of the three home page names before the rebuild writes index.html
                // again.
                LorvobexFunction.FileDelete("/index.htm");                      // 删除首页
                LorvobexFunction.FileDelete("/index.html");                     // 删除首页
                LorvobexFunction.FileDelete("/index.shtml");                    // 删除首页
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Htm_T04<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }

        #endregion

        #region 站内搜索--

        /// <summary>  
        /// 生成翻页函数  
        /// </summary>  
        /// <param name="SiteURL">页面URL</param>  
        /// <param name="PageCount">总页数</param>  
        /// <param name="CurrentPage">当前页码</param>  
        static string SearchPage(string SiteURL, int PageCount, int CurrentPage)
        {
            string Result = "";
            try
            {
                // Same window as HtmlPage, but links append pn=N to SiteURL, which must already
                // end with ? or &. With zero result pages the number loop runs from 1 to 0, so
                // only the two plain labels are produced.
                int Nums = 5;       // 循环5页
                int I = 0;
                int II = 0;
                I = CurrentPage - Nums;
                II = CurrentPage + Nums;
                if (CurrentPage > Nums + 1)
                {
                    I = CurrentPage - Nums;
                }

                if ((PageCount - CurrentPage) < Nums)
                {
                    I = I - (Nums - (PageCount - CurrentPage));
                }

                if (I < 1)
                {
                    I = 1;
                }

                if (CurrentPage < Nums + 1)
                {
                    II = 2 * Nums + 1;
                }

                if (II > PageCount)
                {
                    II = PageCount;
                }

                if (CurrentPage > 1)
                {
                    Result = Result + "<a href=\"" + SiteURL + "pn=" + (CurrentPage - 1) + "\">上一页</a>";
                }
                else
                {
                    Result = Result + "<font>上一页</font>";
                }
                for (int i = I; i < II + 1; i++)
                {
                    if (i == CurrentPage)
                    {
                        Result = Result + "<span>" + i.ToString() + "</span>&nbsp;";
                    }
                    else
                    {
                        // The &nbsp; after each number keeps the numbers apart in the output.
                        Result = Result + "<a href=\"" + SiteURL + "pn=" + i.ToString() + "\">" + i.ToString() + "</a>&nbsp;";
                    }
                }
                if (CurrentPage < PageCount)
                {
                    Result = Result + "<a href=\"" + SiteURL + "pn=" + (CurrentPage + 1) + "\">下一页</a>";
                }
                else
                {
                    Result = Result + "<font>下一页</font>";
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("S02<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }


        /// <summary>
        /// 站内搜索页函数
        /// </summary>
        /// <param name="mKeys">搜索关键词</param>
        /// <param name="currentPage">当前页码</param>
        public static string Search(string mKeys, int currentPage)
        {
            string Resutl = "";
            try
            {
                // Search pages are built per request and returned as a string, not written to
                // disk.
                string strHtml = HtmlRead(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SearchTemplate")); // 读取模板

                // 分页列表页
                string reg = @"\{func:list\(.*?\{\/func:list\}";       // 正则判断
                MatchCollection mTags = Regex.Matches(strHtml, reg); // 判断

                // Without a {func:list(...)} block in the template the result stays empty.
                if (mTags.Count > 0)
                {
                    string pList = mTags[0].ToString();          //取出分页标签
                    int PageCountP = SearchPageNum(pList, mKeys);
                    // The keywords go through OutputText before insertion; {search:rt} gets the
                    // full match count, not the page count.
                    strHtml = strHtml.Replace("{search:wd}", LorvobexFunction.OutputText(mKeys));
                    strHtml = strHtml.Replace("{search:rt}", SearchCountNum(mKeys).ToString());
                    // The result list is expanded first; f_column gets 0 because a search page has
                    // no column of its own.
                    strHtml = strHtml.Replace(pList, searchReplace(pList, mKeys, currentPage));       // 替换分页列表
                    strHtml = f_loop(strHtml);                      // 处理信息循环函数                          
                    strHtml = f_column(strHtml, 0);         // 处理栏目标签函数                          
                    strHtml = SiteE(strHtml);                       // 替换系统标签                                             
                    // The paging base is search.aspx?wd=<encoded keywords>&, so SearchPage links
                    // read search.aspx?wd=...&pn=N.
                    strHtml = strHtml.Replace("{func:paging}", SearchPage("search.aspx?wd=" + HttpContext.Current.Server.UrlPathEncode(LorvobexFunction.OutputText(mKeys)) + "&", PageCountP, currentPage));
                    Resutl = Resutl + strHtml;
                }
                // Search output does not pass through HtmlCreate, so the newline marker is
                // restored here and no compression is applied.
                Resutl = Resutl.Replace("【■▲■】", "\n");
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Search_B01.1" + e.Message);
                HttpContext.Current.Response.End();
            }
            return Resutl;
        }

        /// <summary>
        /// 获取搜索列表函数
        /// </summary>
        /// <param name="Tag">正则标签</param>
        static string searchReplace(string Tag, string mKeys, int currentPage)
        {
            string Result = "";
            try
            {
                string mPara1 = "";
                string mPara2 = "";

                // Uses the same {func:list( offset of 11 as pageList.
                mPara1 = Tag.Substring(Tag.IndexOf("(") + 1, Tag.IndexOf(")") - 11).Trim();
                mPara2 = Tag.Substring(Tag.IndexOf(")") + 2).Replace("{/func:list}", "");

                string[] mStr = mPara1.Split(',');
                int num = Convert.ToInt32(mStr[0].ToString());
                string where = "";
                if (mStr.Length > 1)
                {
                    int xPic = LorvobexFunction.ExportNumber(mStr[1].ToString(), 0);
                    if (xPic == 1) { where = where + " and [IsPic]=1 "; }
                    if (xPic == 2) { where = where + " and [IsPic]=0 "; }
                }
                string order = "[PubTime] DESC,[InfoID] DESC";
                if (mStr.Length > 2)
                {
                    int xOrder = LorvobexFunction.ExportNumber(mStr[2].ToString(), 0);
                    if (xOrder == 1) { order = "[IsElite] DESC,[PubTime] DESC,[InfoID] DESC"; }
                    if (xOrder == 2) { order = "[ViewCount] DESC,[PubTime] DESC,[InfoID] DESC"; }
                }

                // Quotes in the keywords are doubled once, and the escaped text is used in every
                // LIKE below.
                string sqlKeys = SqlText(mKeys);
                // An item matches when its Title, Intro or Keywords contains the whole keyword
                // string as one substring, with each branch also requiring IsAudit=0. Paging skips
                // num*(currentPage-1) rows as in pageList.
                string strSql = "select top " + num + " * from [Lorvobex_Info] where (([IsAudit]=0 and [Title] like '%" + sqlKeys + "%') or ([IsAudit]=0 and [Intro] like '%" + sqlKeys + "%') or ([IsAudit]=0 and [Keywords] like '%" + sqlKeys + "%')) " + where +
                                 " and ([InfoID] not in  (select TOP " + num * (currentPage - 1) + " [InfoID] from [Lorvobex_Info] where (([IsAudit]=0 and [Title] like '%" + sqlKeys + "%') or ([IsAudit]=0 and [Intro] like '%" + sqlKeys + "%') or ([IsAudit]=0 and [Keywords] like '%" + sqlKeys + "%')) " + where + " order by " + order + "))  order by  " + order;

                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(strSql);
                while (dr.Read())
                {
                    string str = InfoE(mPara2, Convert.ToInt32(dr["InfoID"].ToString()));      // 替换
                    str = ColumnE(str, Convert.ToInt32(dr["ColumnID"].ToString()));            // 替换
                    Result = Result + str;      // 连接
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("Search_B02.2" + e.Message);
                HttpContext.Current.Response.End();
            }
            return Result;
        }

        static int SearchPageNum(string TagStr, string mKeys)
        {
            // Defaults to 1 when parsing fails; 0 matches give (0+num-1)/num = 0 pages.
            int PageCount = 1;
            try
            {
                string mPara = "";
                mPara = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 11);
                string[] mStr = mPara.Split(',');
                int num = Convert.ToInt32(mStr[0].ToString());
                PageCount = (SearchCountNum(mKeys) + num - 1) / num;
            }
            catch
            {
            }
            return PageCount;
        }

        static int SearchCountNum(string mKeys)
        {
            // Holds the number of matching items and stays 1 if the query fails. Its condition is
            // the same as in searchReplace, so the count and the listed rows agree.
            int PageCount = 1;
            try
            {
                string sqlKeys = SqlText(mKeys);
                PageCount = (int)LorvobexSqlHelper.ExecuteScalar("SELECT count(*) FROM [Lorvobex_Info] where ([IsAudit]=0 and [Title] like '%" + sqlKeys + "%') or ([IsAudit]=0 and [Intro] like '%" + sqlKeys + "%') or ([IsAudit]=0 and [Keywords] like '%" + sqlKeys + "%') ");
            }
            catch
            {
            }
            return PageCount;
        }

        #endregion

        #region SEO优化--

        /// <summary>
        /// 创建Sitemap文件
        /// </summary>    
        static void creat_sitemap()
        {
            try
            {
                // The entries are the home page, each ColumnType 2 column's VisitUrl, and the
                // 33333 highest InfoIDs with no IsAudit filter, each prefixed with the configured
                // site URL.
                string mSiteURl = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteUrl"));
                string strxml = "";
                strxml = strxml + "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
                strxml = strxml + "<urlset>\r\n";
                strxml = strxml + "<url>\r\n";
                strxml = strxml + "<loc>" + mSiteURl + "/</loc>\r\n";
                strxml = strxml + "</url>\r\n";

                // 栏目
                SqlDataReader dr1 = LorvobexSqlHelper.ExecuteReader("select * from [Lorvobex_Column] where [ColumnType]=2 order by [OrderID],[ColumnID]");
                while (dr1.Read())
                {
                    strxml = strxml + "<url>\r\n";
                    strxml = strxml + "<loc>" + mSiteURl + dr1["VisitUrl"].ToString() + "</loc>\r\n";
                    strxml = strxml + "</url>\r\n";
                }
                dr1.Close();
                dr1.Dispose();

                // 信息
                SqlDataReader dr2 = LorvobexSqlHelper.ExecuteReader("select top 33333 [InfoID],[VisitUrl] from [Lorvobex_Info] order by [InfoID] DESC");
                while (dr2.Read())
                {
                    strxml = strxml + "<url>\r\n";
                    strxml = strxml + "<loc>" + mSiteURl + dr2["VisitUrl"].ToString() + "</loc>\r\n";
                    strxml = strxml + "</url>\r\n";
                }
                dr2.Close();
                dr2.Dispose();

                strxml = strxml + "</urlset>";
                // Written through HtmlCreate, so when CodeCompress is 1 the line breaks between
                // XML tags are removed as well.
                HtmlCreate(strxml, "/sitemap.xml");
            }
            catch
            {
            }
        }

        /// <summary>
        /// 生成外链词库
        /// </summary> 
        public static void creat_alinks()
        {
            try
            {
                string mLinkC = "";
                // Link words are joined with |, the trailing separator is trimmed, and the list is
                // written to /xml/alinks.config; with no rows the file is empty.
                SqlDataReader dr = LorvobexSqlHelper.ExecuteReader("SELECT * FROM [Lorvobex_ALinks]");
                while (dr.Read())
                {
                    mLinkC = mLinkC + LorvobexFunction.OutputText(dr["LinkName"].ToString()) + "|";
                }
                dr.Close();
                dr.Dispose();
                mLinkC = mLinkC.TrimEnd('|');
                HtmlCreate(mLinkC, "/xml/alinks.config");
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("外链词库<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }

        #endregion
    }
}
