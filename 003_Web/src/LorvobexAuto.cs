/*
 * Adds keyword hyperlinks to HTML content and picks keywords from word-list config files.
 * LinksReplace hides existing anchors, alt attributes and title attributes behind numbered
 * placeholders. It then asks ExtLinks for up to five listed keywords that occur in the text,
 * orders them longest first through LinkSort, and links the first occurrence of each keyword that
 * has a database row. Finally it restores the hidden pieces in reverse order. ExtLinks and ExtTags
 * rank keywords by the occurrence counts from FindKeyNum and read their lists through HtmlRead.
 * Errors either return the input unchanged or write a message to the current HTTP response and end
 * it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Lorvobex
{
    public class LorvobexAuto
    {

        //关键词外链(CMS)：词表/xml/alinks.config，链接表Lorvobex_ALinks
        public static string ALinkAdd(string mContent)
        {
            // Uses the alinks word list and table, passes each keyword through InputText before
            // the query, and takes the anchor title from the LinkDes column.
            return LinksReplace(mContent, "/xml/alinks.config", "select * from [Lorvobex_ALinks] where [LinkName]=@TagName", true, "LinkDes");
        }

        //链接替换
        public static string LinksReplace(string mContent, string mFile = "/xml/ext_links.config", string mSql = "select * from [Lorvobex_Tags] where [TagName]=@TagName", bool mInput = false, string mDes = "Description")
        {
            // Kept so that an exception anywhere below returns the content exactly as it was
            // given.
            string mSource = mContent;
            try
            {
                //暂存已有的链接
                int linkp = 0;
                List<string> ArrayLink = new List<string>();
                // Masking anchors first keeps keywords inside them from being linked twice, and it
                // hides any alt or title attributes inside anchors from the two masking passes
                // below.
                string mLink = "<a.*?>.*?</a>";
                MatchCollection mLinks = Regex.Matches(mContent, mLink);
                foreach (Match TemplateMatch in mLinks)
                {
                    ArrayLink.Add(TemplateMatch.ToString());
                    // Replace swaps every identical copy at once, so a repeated anchor leaves a
                    // later pass with nothing to replace; restoring by position later still puts
                    // the same text back.
                    mContent = mContent.Replace(TemplateMatch.ToString(), "【♂" + linkp.ToString() + "♀】");
                    linkp++;
                }

                //替换ALT属性
                int imgalt = 0;
                List<string> ArrayALT = new List<string>();
                string mALT = "alt=\"(.*?)\"";
                MatchCollection mALTs = Regex.Matches(mContent, mALT);
                foreach (Match TemplateMatch in mALTs)
                {
                    ArrayALT.Add(TemplateMatch.ToString());
                    // Alt placeholders end with ♂ and title placeholders start with ♀, so each
                    // restore pattern below matches only its own kind and not the anchor form ♂…♀.
                    mContent = mContent.Replace(TemplateMatch.ToString(), "【♂" + imgalt.ToString() + "♂】");
                    imgalt++;
                }

                //替换Title属性
                int imgtitle = 0;
                List<string> ArrayTitle = new List<string>();
                string mTitle = "title=\"(.*?)\"";
                MatchCollection mTitles = Regex.Matches(mContent, mTitle);
                foreach (Match TemplateMatch in mTitles)
                {
                    ArrayTitle.Add(TemplateMatch.ToString());
                    mContent = mContent.Replace(TemplateMatch.ToString(), "【♀" + imgtitle.ToString() + "♀】");
                    imgtitle++;
                }


                //找到要加的tags
                string LinkTags = ExtLinks(mContent, mFile);
                //对生成的tags进行排序
                LinkTags = LinkSort(LinkTags);
                // Keywords arrive longest first, so a longer phrase is linked whole before a
                // shorter keyword contained in it is searched for.
                string[] TagsA = LinkTags.Split(',');
                foreach (string TagsT in TagsA)
                {
                    //判断在Tags表里有该Tags
                    
                    System.Data.SqlClient.SqlDataReader dr = LorvobexSqlHelper.ExecuteReader(LorvobexSqlHelper.DbConnectionString, System.Data.CommandType.Text, mSql, new System.Data.SqlClient.SqlParameter("@TagName", mInput ? LorvobexFunction.InputText(TagsT) : TagsT));
                    if (dr.Read())
                    {
                        //查找tags位置
                        int TagIndex = mContent.IndexOf(TagsT);
                        // IndexOf finds only the first occurrence, so each keyword gets at most
                        // one link.
                        if (TagIndex > -1)
                        {
                            mContent = mContent.Remove(TagIndex, TagsT.Length).Insert(TagIndex, "<a href=\"" + LorvobexFunction.OutputText(dr["LinkUrl"].ToString()) + "\" target=\"_blank\" title=\"" + LorvobexFunction.OutputText(dr[mDes].ToString()) + "\">" + TagsT + "</a>");
                        }
                    }
                    // The reader is closed on every loop pass, whether or not a row was found.
                    dr.Close();
                    dr.Dispose();
                }
                //恢复Title属性
                int rTitle = 0;
                // Restoring runs title, then alt, then anchors, the reverse of masking. Each match
                // takes the next stored value by counter rather than by the number in the
                // placeholder, which works because placeholders keep the order in which they were
                // created.
                string mRTitle = "【♀([\\d]+)♀】";
                MatchCollection mRTitles = Regex.Matches(mContent, mRTitle);
                foreach (Match TemplateMatch in mRTitles)
                {
                    mContent = mContent.Replace(TemplateMatch.ToString(), ArrayTitle[rTitle]);
                    rTitle++;
                }

                //恢复ALT属性
                int rALT = 0;
                string imgRALT = "【♂([\\d]+)♂】";
                MatchCollection mImgRALT = Regex.Matches(mContent, imgRALT);
                foreach (Match TemplateMatch in mImgRALT)
                {
                    mContent = mContent.Replace(TemplateMatch.ToString(), ArrayALT[rALT]);
                    rALT++;
                }

                //恢复链接
                int rLink = 0;
                string mRLink = "【♂([\\d]+)♀】";
                MatchCollection mRLinks = Regex.Matches(mContent, mRLink);
                foreach (Match TemplateMatch in mRLinks)
                {
                    mContent = mContent.Replace(TemplateMatch.ToString(), ArrayLink[rLink]);
                    rLink++;
                }


                return mContent;
            }
            catch
            {
                // Any failure during masking, lookup or restoring gives back the untouched input.
                return mSource;
            }
        }

        //链接--取出最多Num个关键词
        public static string ExtLinks(string mStr, string mFile = "/xml/ext_links.config")
        {
            string strTagsT = "";
            try
            {
                //取出几个tags

                int Num = 5;
                // Thresholds from 5 down to 0 make the more frequent keywords be taken first. For
                // example, a keyword found 7 times is taken in the first pass (7 > 5), while one
                // found twice is taken only in the pass for 1.
                int[] KeyCount = { 5, 4, 3, 2, 1, 0 };
                // If the file can't be read, HtmlRead returns its fallback message, which passes
                // the length check and is split like any list.
                string mTags = HtmlRead(mFile).Trim();
                if (mTags.Length > 1)
                {
                    // Empty entries are dropped, so FindKeyNum never receives an empty key from
                    // here.
                    string[] alltags = mTags.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    int tagCount = 0;
                    foreach (int i in KeyCount)
                    {
                        foreach (string sp in alltags)
                        {
                            //判断tags是否已取够,在字符串中出现次数大于1的取出最多对于Num个tags
                            if (tagCount >= Num)
                            {
                                break;
                            }
                            if (FindKeyNum(mStr, sp) > i)
                            {
                                //tags不重复
                                if (strTagsT.IndexOf(sp) < 0)
                                {
                                    // The IndexOf check on the joined text also skips a keyword
                                    // that is a substring of one already chosen.
                                    strTagsT = strTagsT + sp + ",";
                                    tagCount++;
                                }
                            }
                        }
                        // Ends the threshold passes once five keywords are held.
                        if (tagCount >= Num)
                        {
                            break;
                        }
                    }



                    //去逗号
                    if (strTagsT.Length > 1)
                    {
                        // Strips the trailing comma left by the last append.
                        strTagsT = strTagsT.Substring(0, strTagsT.Length - 1);
                    }

                }
            }
            catch (Exception ex)
            {
                // Writes a code and the message to the response and then ends the response.
                HttpContext.Current.Response.Write("T01.2" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strTagsT;
        }

        //链接--对链接排序,使字符长的关键词在前
        private static string LinkSort(string mTags)
        {
            string sortedTags = "";
            try
            {
                string[] allRelTags1 = mTags.Split(',');
                // Sorts longest first. Array.Sort is not stable, so keywords of equal length may
                // come out in any order.
                Array.Sort(allRelTags1, delegate(string str1, string str2)
                {
                    return str2.Length - str1.Length;
                });
                foreach (string rtags in allRelTags1)
                {
                    // Drops exact duplicates and any keyword already contained in a longer one
                    // kept earlier. An empty input adds nothing and returns an empty string.
                    if (sortedTags.IndexOf(rtags) < 0)
                    {
                        sortedTags = sortedTags + rtags + ",";
                    }
                }
                sortedTags = sortedTags.TrimEnd(',');
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("关联关键词排序<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return sortedTags;
        }

        //Tag--取出最多Num个关键词
        public static string ExtTags(string mStr)
        {
            string strTagsT = "";
            try
            {
                int Num = 5;
                int[] KeyCount = { 5, 4, 3, 2, 1, 0 };
                // Uses the same selection as ExtLinks, but always on the tags word list and
                // without the length sort.
                string mTags = HtmlRead("/xml/ext_tags.config").Trim();
                if (mTags.Length > 1)
                {
                    string[] alltags = mTags.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    int tagCount = 0;
                    foreach (int i in KeyCount)
                    {
                        foreach (string sp in alltags)
                        {
                            //判断tags是否已取够,在字符串中出现次数大于1的取出最多对于Num个tags
                            if (tagCount >= Num)
                            {
                                break;
                            }
                            if (FindKeyNum(mStr, sp) > i)
                            {
                                //tags不重复
                                if (strTagsT.IndexOf(sp) < 0)
                                {
                                    strTagsT = strTagsT + sp + ",";
                                    tagCount++;
                                }
                            }
                        }
                        if (tagCount >= Num)
                        {
                            break;
                        }
                    }



                    //去逗号
                    if (strTagsT.Length > 1)
                    {
                        strTagsT = strTagsT.Substring(0, strTagsT.Length - 1);
                    }

                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T01.2" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strTagsT;
        }

        //读HTML
        private static string HtmlRead(string HtmlPath)
        {
            // Returned unchanged when the path is empty or reading fails, because the catch
            // swallows the error.
            string mStr = "模板不存在!";
            try
            {
                if (String.Compare(HtmlPath, "") != 0)
                {
                    System.IO.StreamReader sr = null;
                    // Maps the virtual path to disk and reads the file as UTF-8.
                    sr = new System.IO.StreamReader(HttpContext.Current.Server.MapPath(HtmlPath), System.Text.Encoding.GetEncoding("utf-8"));
                    mStr = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch
            {
            }
            return mStr;
        }
        //查找关键词在一段文章中出现的次数
        private static int FindKeyNum(string mStr, string mKey)
        {
            int keyNum = 0;
            try
            {
                string ReplaceStr = mStr;
                ReplaceStr = ReplaceStr.Replace(mKey, "");
                // Counts non-overlapping occurrences from how much text removing every copy took
                // away. For example, "abcabc" with key "abc" loses 6 characters, and 6 / 3 = 2.
                int OldStrLengdth = mStr.Length - ReplaceStr.Length;
                if (OldStrLengdth > 0)
                {
                    keyNum = OldStrLengdth / (mKey.Length);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T02" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return keyNum;
        }

    }
}
