/*
 * Builds the HTML fragments that the admin pages print: column trees, template file tables and
 * dropdowns, paged link and info lists, and the label table, each returned as one concatenated
 * string. Column order lives in Lorvobex_Column.OrderID, which the code treats as one gapless
 * sequence in display order, with every column's descendants following it in one contiguous run.
 * GetOrderID_Rec finds the last OrderID of a subtree, and GetOrderID, ColumnDel and ColumnSort
 * shift ranges of OrderID to insert, close gaps or swap sibling blocks. Every method relies on
 * HttpContext.Current, and on an exception writes a short code plus the message to the response
 * and ends it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Text;
using System.Data.SqlClient;

namespace Lorvobex.CMS
{
    /// <summary>
    /// 内容管理类
    /// </summary>
    public class LorvobexInfo
    {
        /// <summary>
        /// 系统内置目录
        /// </summary>
        public static string Stemplate = "xml、common、bin、teditor、Template、upfile、aspnet_client、cache";
        /// <summary>
        /// 构造函数
        /// </summary>
        public LorvobexInfo()
        {
        }

        /// <summary>
        /// (读取)信息管理列表
        /// </summary>
        public static string InfoIndex()
        {
            // Rows are built by string concatenation; on failure the catch below writes the error
            // and ends the response instead of rendering a partial table.
            string rStr = "";
            try
            {
                rStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                rStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rStr += "<td class=\"stitle\" >名称</td>";
                rStr += "<td class=\"stitle\">操作</td>";
                rStr += "</tr>";
                // Sorting by OrderID gives tree order, with parents before their descendants, so
                // nesting shows only through the Depth-based connector images; ColumnID breaks
                // ties.
                string msqlStr = "SELECT  * FROM [Lorvobex_Column] ORDER BY  [OrderID],[ColumnID]";
                // While this reader is open, each row issues one child-count query and, for types
                // other than 1, one info-count query, so every column costs one or two extra round
                // trips.
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader(msqlStr);
                while (msqlRead.Read())
                {
                    rStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    string IconStr = "";
                    // Depth 0 gets no connector. For Depth 3 the loop runs for j = 1 and 2, adding
                    // two line images, then one end image, three in all; Depth 1 gets only the end
                    // image.
                    if (Convert.ToInt32(msqlRead["Depth"].ToString()) > 0)
                    {
                        for (int j = 1; j < Convert.ToInt32(msqlRead["Depth"].ToString()); j++)
                        {
                            IconStr += "<img src=\"../skin/tree/line.gif\"  border=\"0\" align=\"absmiddle\" />";
                        }
                        IconStr += "<img src=\"../skin/tree/end.gif\"  border=\"0\" align=\"absmiddle\" />";
                    }
                    // A column that is the ParentID of at least one row gets the folder-style
                    // more.gif icon; a childless one gets page.gif.
                    if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) From [Lorvobex_Column] where [ParentID]=" + Convert.ToInt32(msqlRead["ColumnID"].ToString())) > 0)
                    {
                        IconStr += "<img src=\"../skin/tree/more.gif\"  border=\"0\" />";
                    }
                    else
                    {
                        IconStr += "<img src=\"../skin/tree/page.gif\"  border=\"0\"  />";
                    }
                    // ColumnType picks the row layout: type 1 shows the name alone with an empty
                    // action cell and no info count, type 3 offers generate and update
                    // (InfoPage.aspx), and any other type offers generate, manage (InfoShow.aspx)
                    // and add (InfoAdd.aspx). The type number also selects the ColumnTypeN.gif
                    // icon.
                    if (Convert.ToInt32(msqlRead["ColumnType"].ToString()) == 1)
                    {
                        rStr += "<td class=\"srow\" ><img src=\"../skin/ColumnType" + msqlRead["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + IconStr + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "</td>\n";
                        rStr += "<td class=\"srow\" >&nbsp;</td>\n";
                    }
                    else if (Convert.ToInt32(msqlRead["ColumnType"].ToString()) == 3)
                    {
                        // Counts the Lorvobex_Info rows in this column; the number appears in
                        // parentheses after the name.
                        int mCountNum = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Info] where [ColumnID]=" + Convert.ToInt32(msqlRead["ColumnID"].ToString()));

                        // An empty VisitURL leaves the name as a placeholder igoto() link;
                        // otherwise the name opens VisitURL in a new window.
                        if (string.Compare("", msqlRead["VisitURL"].ToString()) == 0)
                        {
                            rStr = rStr + "<td class=\"srow\" ><img src=\"../skin/ColumnType" + msqlRead["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + IconStr + "<a href=\"javascript:igoto();\">" + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "</a>&nbsp;(" + mCountNum + ")</td>\n";
                        }
                        else
                        {
                            rStr = rStr + "<td class=\"srow\" ><img src=\"../skin/ColumnType" + msqlRead["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + IconStr + "<a href=\"" + msqlRead["VisitURL"].ToString() + "\" target=\"_blank\">" + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "</a>&nbsp;(" + mCountNum + ")</td>\n";
                        }
                        // Generate links back to the current page with cColumnID set, while update
                        // goes to InfoPage.aspx for the same column.
                        rStr += "<td class=\"srow\" ><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?cColumnID=" + msqlRead["ColumnID"].ToString() + "');return false;\" >生成</a><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('InfoPage.aspx?ColumnID=" + msqlRead["ColumnID"].ToString() + "');return false;\" >更新</a></td>\n";

                    }
                    else
                    {
                        int mCountNum = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Info] where [ColumnID]=" + Convert.ToInt32(msqlRead["ColumnID"].ToString()));

                        // VisitUrl is spelled with different casing than in the branch above;
                        // SqlDataReader falls back to a case-insensitive name match, so both read
                        // the same column.
                        if (string.Compare("", msqlRead["VisitUrl"].ToString()) == 0)
                        {
                            rStr = rStr + "<td class=\"srow\" ><img src=\"../skin/ColumnType" + msqlRead["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + IconStr + "<a href=\"javascript:igoto();\">" + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "</a>&nbsp;(" + mCountNum + ")</td>\n";
                        }
                        else
                        {
                            rStr = rStr + "<td class=\"srow\" ><img src=\"../skin/ColumnType" + msqlRead["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + IconStr + "<a href=\"" + msqlRead["VisitUrl"] + "\" target=\"_blank\">" + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "</a>&nbsp;(" + mCountNum + ")</td>\n";
                        }
                        rStr += "<td class=\"srow\" ><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?cColumnID=" + msqlRead["ColumnID"].ToString() + "');return false;\" >生成</a><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('InfoShow.aspx?ColumnID=" + msqlRead["ColumnID"].ToString() + "');return false;\" >管理</a><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('InfoAdd.aspx?ColumnID=" + msqlRead["ColumnID"].ToString() + "');return false;\" >添加</a></td>\n";
                    }
                    rStr += "</tr>\n";
                }
                // The reader is closed before the closing table tag is added, on the path where
                // the loop finishes without an exception.
                msqlRead.Close();
                msqlRead.Dispose();
                rStr += "</table>\n";
            }
            catch (Exception mEx)
            {
                // This error prefix is plain text rather than one of the short codes the other
                // methods write.
                HttpContext.Current.Response.Write("本站信息<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }

        #region 模板管理

        /// <summary>
        /// 模板文件读取
        /// </summary>
        public static string TemplateRead(string TemplatePath)
        {
            string rContent = "";
            try
            {
                StreamReader myTemplate = null;
                // TemplatePath is a virtual path; MapPath turns it into a physical file path, and
                // the whole file is read as UTF-8 into one string.
                myTemplate = new StreamReader(HttpContext.Current.Server.MapPath(TemplatePath), Encoding.GetEncoding("utf-8"));
                rContent = myTemplate.ReadToEnd();
                // The reader is closed only after ReadToEnd has succeeded.
                myTemplate.Close();
            }
            catch (Exception mEx)
            {
                // Inf_B01 marks a read failure, for example a missing file, and the response is
                // ended with that code.
                HttpContext.Current.Response.Write("Inf_B01<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rContent;
        }

        /// <summary>
        /// 模板路径检查：只能是模板目录(/Template/)下的.html或.css文件
        /// </summary>
        public static bool TemplatePathCheck(string TemplatePath)
        {
            try
            {
                // Both conditions must hold: IsInFolder must place the path under /Template/, and
                // the extension must be exactly .html or .css. The comparison is case-sensitive,
                // so /Template/a.HTML and /Template/a.htm are both rejected.
                return LorvobexFunction.IsInFolder(TemplatePath, "/Template/") && (Path.GetExtension(TemplatePath) == ".html" || Path.GetExtension(TemplatePath) == ".css");
            }
            catch
            {
                // Any exception, such as Path.GetExtension rejecting characters that are invalid
                // in a path, is reported as a failed check rather than raised.
                return false;
            }
        }

        /// <summary>
        /// 模板文件写入
        /// </summary>
        public static void TemplateAdd(string mTemplateDir, string mTemplateName, string mTemplateContent)
        {
            // The directory is created before the try block, so an error while creating it reaches
            // the caller instead of producing Inf_B02.
            if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath(mTemplateDir)))
            {
                System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mTemplateDir));
            }
            try
            {
                StreamWriter myTemplate = null;
                // The file path is the mapped directory with the name appended directly, with no
                // separator inserted, so the mapped directory must end with one or the name must
                // begin with one. The false argument overwrites an existing file rather than
                // appending to it.
                myTemplate = new StreamWriter(HttpContext.Current.Server.MapPath(mTemplateDir) + mTemplateName, false, Encoding.GetEncoding("utf-8"));
                myTemplate.Write(mTemplateContent);
                myTemplate.Flush();
                myTemplate.Close();
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_B02<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 模板文件写入
        /// </summary>
        public static void TemplateAdd(string mTemplateContent, string mTemplatePath)
        {
            // This overload takes the content first and a full virtual file path second, the
            // reverse order of the overload above. The directory is everything before the last
            // '/': /Template/css/site.css gives /Template/css. A path with no '/' makes
            // LastIndexOf return -1 and Substring throw, outside the try.
            string mTemplateDir = mTemplatePath.Substring(0, mTemplatePath.LastIndexOf("/"));
            if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath(mTemplateDir)))
            {
                System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mTemplateDir));
            }
            try
            {
                StreamWriter myTemplate = null;
                // The whole path is mapped in one step, so no separator has to be added here,
                // unlike the three-argument overload.
                myTemplate = new StreamWriter(HttpContext.Current.Server.MapPath(mTemplatePath), false, Encoding.GetEncoding("utf-8"));
                myTemplate.Write(mTemplateContent);
                myTemplate.Flush();
                myTemplate.Close();
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_B02<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// (读取)模板管理列表
        /// </summary>
        public static string TemplateList()
        {
            string rStr = "";
            try
            {
                // Only files directly inside /Template/ become .html rows; GetFiles without a
                // search option does not look into subfolders.
                string mDir = "/Template/";
                DirectoryInfo myfolder = new DirectoryInfo(HttpContext.Current.Server.MapPath(mDir));
                FileInfo[] myfile = myfolder.GetFiles("*.html");

                rStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                rStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rStr += "<td class=\"stitle\" >文件名称</td>";
                rStr += "<td class=\"stitle\" >文件大小</td>";
                rStr += "<td class=\"stitle\" >修改时间</td>";
                rStr += "<td class=\"stitle\" >操作</td>";
                rStr += "</tr>";
                foreach (FileInfo File_c in myfile)
                {
                    rStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    // Links use the virtual path /Template/ plus the file name, so the file opens
                    // from the site in a new window.
                    rStr += "<td class=\"srow\"><a href=\"" + mDir + File_c.Name.ToString() + "\" target=\"_blank\">" + mDir + File_c.Name.ToString() + "</a></td>\n";
                    // File length reaches FeileSizeFormat as a double by way of its string form.
                    rStr += "<td class=\"srow\">" + LorvobexFunction.FeileSizeFormat(Convert.ToDouble(File_c.Length.ToString())) + "</td>\n";
                    rStr += "<td class=\"srow\">" + File_c.LastWriteTime.ToString() + "</td>\n";
                    rStr += "<td class=\"srow\" >";
                    // Delete goes through itip with a confirmation text; copy and modify go
                    // through iurl directly. All three carry the virtual path in the query string.
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该模板？','?delFile=" + mDir + File_c.Name.ToString() + "');return false;\" >删除</a>";
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?copyFile=" + mDir + File_c.Name.ToString() + "');return false;\" >复制</a>";
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateModify.aspx?tPath=" + mDir + File_c.Name.ToString() + "');return false;\" >修改</a>";
                    rStr += "</td>\n";
                    rStr += "</tr>\n";
                }
                rStr += GetCss("", myfolder, mDir);
                rStr += "</table>\n";
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_B03<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }


        /// <summary>
        /// 得到目录下的CSS文件(递归调用)
        /// </summary>
        private static string GetCss(string returnStr, DirectoryInfo mFolder, string mDir)
        {
            // Subfolders are handled first, each call starting from an empty string, so CSS rows
            // of deeper folders come before the rows of the folder that holds them.
            foreach (DirectoryInfo next_Folder in mFolder.GetDirectories())
            {
                returnStr += GetCss("", next_Folder, mDir);
            }
            foreach (FileInfo File_c in mFolder.GetFiles("*.css"))
            {
                // The physical folder path is turned into a virtual one: backslashes become '/',
                // everything before the first occurrence of mDir is dropped, and '/' is appended.
                // For C:\site\Template\css this gives /Template/css/. IndexOf is case-sensitive,
                // so a path without the exact text /Template/ makes it return -1 and Substring
                // throw.
                string nFullName = mFolder.FullName.ToString().Replace("\\", "/");
                nFullName = nFullName.Substring(nFullName.IndexOf(mDir), nFullName.Length - nFullName.IndexOf(mDir)) + "/";
                returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                // CSS rows use the srow2 class, which sets them apart from the srow rows of the
                // .html files.
                returnStr += "<td class=\"srow2\"><a href=\"" + nFullName + File_c.Name.ToString() + "\" target=\"_blank\">" + nFullName + File_c.Name.ToString() + "</a></td>\n";
                returnStr += "<td class=\"srow2\">" + LorvobexFunction.FeileSizeFormat(Convert.ToDouble(File_c.Length.ToString())) + "</td>\n";
                returnStr += "<td class=\"srow2\">" + File_c.LastWriteTime.ToString() + "</td>\n";
                returnStr += "<td class=\"srow2\" >";
                // Unlike the .html rows, delete here calls iurl directly rather than itip, so no
                // confirmation text is passed.
                returnStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?delFile=" + nFullName + File_c.Name.ToString() + "');return false;\" >删除</a>";
                returnStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?copyFile=" + nFullName + File_c.Name.ToString() + "');return false;\" >复制</a>";
                returnStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateModify.aspx?tPath=" + nFullName + File_c.Name.ToString() + "');return false;\" >修改</a>";
                returnStr += "</td>";
                returnStr += "</tr>\r\n";
            }
            return returnStr;
        }

        /// <summary>
        /// 模板列表
        /// </summary>
        public static string TemplateDrop(string selectName, string currentTemplateType)
        {
            string rStr = "";
            try
            {
                // selectName is used for both the name and the id attribute of the select.
                rStr = rStr + "<select name=\"" + selectName + "\" id=\"" + selectName + "\">";
                // An empty currentTemplateType selects the placeholder option, whose empty value
                // means no template was chosen.
                if (string.Compare(currentTemplateType, "") == 0)
                {
                    rStr += "<option value=\"\" selected=\"selected\">请选择模板文件</option>";
                }
                else
                {
                    rStr += "<option value=\"\">请选择模板文件</option>";
                }
                string mDir = "/Template/";
                DirectoryInfo myfolder = new DirectoryInfo(HttpContext.Current.Server.MapPath(mDir));
                // Only .html files directly in /Template/ are offered; CSS files and subfolders
                // are left out.
                FileInfo[] myfile = myfolder.GetFiles("*.html");
                foreach (FileInfo File_c in myfile)
                {
                    // The match is against the full virtual path. With currentTemplateType
                    // '/Template/news.html', news.html is selected; with 'news.html' no option
                    // carries selected, so the browser shows the first one, the placeholder.
                    if (string.Compare(mDir + File_c.Name.ToString(), currentTemplateType) == 0)
                    {
                        rStr = rStr + "<option value=\"" + mDir + File_c.Name.ToString() + "\" selected=\"selected\">" + File_c.Name.ToString() + "</option>";
                    }
                    else
                    {
                        rStr = rStr + "<option value=\"" + mDir + File_c.Name.ToString() + "\">" + File_c.Name.ToString() + "</option>";
                    }
                }
                rStr += "</select>";
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_B04<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }
        #endregion

        #region 栏目管理

        /// <summary>
        /// 读取栏目列表
        /// </summary>
        /// <returns></returns>
        public static string ColumnDrop(int currentID)
        {
            string rStr = "";
            try
            {
                // The select name and id are fixed as ParentID, so the chosen ColumnID is posted
                // under that name.
                rStr = rStr + "<select name=\"ParentID\" id=\"ParentID\">";
                // currentID 0 selects the root option, whose value 0 stands for no parent.
                if (currentID == 0)
                {
                    rStr += "<option value=\"0\" selected=\"selected\">无（做为一级栏目）</option>";
                }
                else
                {
                    rStr += "<option value=\"0\">无（做为一级栏目）</option>";
                }
                string msqlStr = "select * from [Lorvobex_Column] order by [OrderID],[ColumnID]";
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader(msqlStr);
                while (msqlRead.Read())
                {
                    string IconStr = "";
                    if (Convert.ToInt32(msqlRead["Depth"].ToString()) > 0)
                    {
                        // This loop starts at 0, unlike the image loops, so Depth d adds d
                        // '&nbsp;&nbsp;│' units; the final '│' is then cut and '├&nbsp;' added.
                        // Depth 2 gives '&nbsp;&nbsp;│&nbsp;&nbsp;├&nbsp;' and Depth 1 gives
                        // '&nbsp;&nbsp;├&nbsp;'.
                        for (int j = 0; j < Convert.ToInt32(msqlRead["Depth"].ToString()); j++)
                        {
                            IconStr += "&nbsp;&nbsp;│";
                        }
                        IconStr = IconStr.Substring(0, IconStr.Length - 1);
                        IconStr += "├&nbsp;";
                    }
                    // The option whose ColumnID equals currentID is preselected; if none matches
                    // and currentID is not 0, the browser falls back to the first option, the
                    // root.
                    if (Convert.ToInt32(msqlRead["ColumnID"].ToString()) == currentID)
                    {
                        rStr = rStr + "<option value=\"" + msqlRead["ColumnID"].ToString() + "\" selected=\"selected\">&nbsp;&nbsp;&nbsp;&nbsp;" + IconStr + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "</option>";
                    }
                    else
                    {
                        rStr = rStr + "<option value=\"" + msqlRead["ColumnID"].ToString() + "\" >&nbsp;&nbsp;&nbsp;&nbsp;" + IconStr + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "</option>";
                    }

                }
                msqlRead.Close();
                msqlRead.Dispose();
                rStr += "</select>";
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C01<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }


        /// <summary>
        /// 添加栏目创建OrderID
        /// </summary>
        public static int GetOrderID(int mParentID)
        {
            int rOrderID = 0;
            try
            {
                // Finds the last OrderID in the parent's subtree, or the largest OrderID overall
                // when mParentID is 0.
                rOrderID = GetOrderID_Rec(mParentID);
                // Every row after that point moves down one place to open a slot right after the
                // subtree. If the parent's subtree ends at 7, rows 8, 9 and on become 9, 10 and
                // on, and the new column gets 8.
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]+1 where [OrderID]>" + rOrderID);
                // With an empty table GetOrderID_Rec returns 0, nothing is shifted and the first
                // column gets 1. This method only opens the slot; the returned value has to be
                // stored with the new row.
                rOrderID++;
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C02<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rOrderID;
        }

        /// <summary>
        /// 修改栏目更新OrderID
        /// </summary>
        public static int GetOrderID(int mColumnID, int mParentID)
        {
            int mOrderID = 0;
            try
            {
                // nOrderID is the last OrderID in the target parent's subtree; oOrderID and
                // oOrderFID are the column's current position and parent.
                int nOrderID = GetOrderID_Rec(mParentID);
                // A missing ColumnID gives ExecuteScalar no value, so the int cast throws and the
                // response ends with Inf_C02.
                int oOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select [OrderID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                int oOrderFID = (int)LorvobexSqlHelper.ExecuteScalar("select [ParentID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);

                // The non-short-circuit '|' evaluates both sides. A column that keeps its parent,
                // or already sits at the target slot, keeps its OrderID and nothing is shifted.
                if (oOrderFID == mParentID | oOrderID == nOrderID)
                {
                    mOrderID = oOrderID;
                }
                else if (oOrderID < nOrderID)
                {
                    // Moving later: rows after the old slot up to and including nOrderID move up
                    // one to fill the gap, and the column takes nOrderID. With old 3 and nOrderID
                    // 7, rows 4 to 7 become 3 to 6 and the column gets 7.
                    mOrderID = nOrderID;
                    LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]-1 where [OrderID]>" + oOrderID + " and [OrderID]<" + (nOrderID + 1));
                }
                else if (oOrderID > nOrderID)
                {
                    // Moving earlier: rows strictly between nOrderID and the old slot move down
                    // one, and the column takes nOrderID + 1. With old 9 and nOrderID 4, rows 5 to
                    // 8 become 6 to 9 and the column gets 5.
                    mOrderID = nOrderID + 1;
                    LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]+1 where [OrderID]>" + nOrderID + " and [OrderID]<" + oOrderID);
                }
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C02<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            // The column's own row is not updated here; the caller writes the returned OrderID,
            // and the shifts above assume it will.
            return mOrderID;
        }

        /// <summary>
        /// 递归循环栏目OrderID找最大的值
        /// </summary>
        private static int GetOrderID_Rec(int mParentID)
        {
            int rOrderID = 0;
            try
            {
                // Parent 0 means the whole tree, so the subtree end is the largest OrderID in the
                // table.
                if (mParentID == 0)
                {
                    try
                    {
                        // On an empty table ExecuteScalar yields no value and the int cast throws;
                        // the empty catch keeps rOrderID at 0.
                        rOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select top 1 [OrderID] from [Lorvobex_Column]  order by [OrderID] DESC");
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // For a real parent the end is found by descending through last children: the
                    // child with the highest OrderID is taken and the same search repeats on it
                    // until a childless column is reached, whose own OrderID is the answer.
                    int ChildCount = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where [ParentID]=" + mParentID);
                    if (ChildCount > 0)
                    {
                        //取最后一个ColumnID
                        int mColumnID = (int)LorvobexSqlHelper.ExecuteScalar("select top 1 [ColumnID] from [Lorvobex_Column] where [ParentID]=" + mParentID + " order by [OrderID] DESC");
                        // Example: a parent at OrderID 2 has children at 3 and 5, and the child at
                        // 5 has one child at 6; the search picks the child at 5, then its child at
                        // 6, which has no children, so the result is 6.
                        rOrderID = GetOrderID_Rec(mColumnID);
                    }
                    else
                    {
                        // A childless column ends its own subtree. An unknown mParentID also lands
                        // here, and the missing value makes the cast throw, ending the response
                        // with Inf_C02.
                        rOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select [OrderID] from [Lorvobex_Column] where [ColumnID]=" + mParentID);
                    }
                }
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C02<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rOrderID;
        }


        /// <summary>
        /// 读取(栏目)管理列表
        /// </summary>
        public static string ColumnList()
        {
            string rStr = "";
            try
            {
                rStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                rStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rStr += "<td class=\"stitle\" >名称</td>";
                rStr += "<td class=\"stitle\" >操作</td>";
                rStr += "</tr>";
                // Same tree order and connector images as InfoIndex, with actions for ordering,
                // deleting and editing instead of info actions.
                string msqlStr = "SELECT  * FROM [Lorvobex_Column]  ORDER BY  [OrderID],[ColumnID]";
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader(msqlStr);
                while (msqlRead.Read())
                {
                    rStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    string IconStr = "";
                    if (Convert.ToInt32(msqlRead["Depth"].ToString()) > 0)
                    {
                        for (int j = 1; j < Convert.ToInt32(msqlRead["Depth"].ToString()); j++)
                        {
                            IconStr += "<img src=\"../skin/tree/line.gif\"  border=\"0\" align=\"absmiddle\" />";
                        }
                        IconStr += "<img src=\"../skin/tree/end.gif\"  border=\"0\" align=\"absmiddle\" />";
                    }
                    if ((int)LorvobexSqlHelper.ExecuteScalar("select count(*) From [Lorvobex_Column] where [ParentID]=" + Convert.ToInt32(msqlRead["ColumnID"].ToString())) > 0)
                    {
                        IconStr += "<img src=\"../skin/tree/more.gif\"  border=\"0\" />";
                    }
                    else
                    {
                        IconStr += "<img src=\"../skin/tree/page.gif\"  border=\"0\"  />";
                    }
                    // The number in parentheses is the ColumnID, not an info count as in
                    // InfoIndex.
                    rStr += "<td class=\"srow\" ><img src=\"../skin/ColumnType" + msqlRead["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + IconStr + LorvobexFunction.OutputText(msqlRead["ColumnName"].ToString()) + "&nbsp;(" + msqlRead["ColumnID"].ToString() + ")</td>\n";
                    rStr += "<td class=\"srow\" >";
                    // SortStatus 1 and 2 match ColumnSort, which moves up on 1 and down on any
                    // other value; both links post back to the current page with the ColumnID.
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?ColumnID=" + msqlRead["ColumnID"].ToString() + "&SortStatus=1');return false;\" >上移</a>";
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?ColumnID=" + msqlRead["ColumnID"].ToString() + "&SortStatus=2');return false;\" >下移</a>";
                    rStr += "<span>|</span>";
                    // Deletion goes through an itip confirmation before posting delID to the
                    // current page.
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该栏目吗？','?delID=" + msqlRead["ColumnID"].ToString() + "');return false;\" >删除</a>";
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('ColumnModify.aspx?ColumnID=" + msqlRead["ColumnID"].ToString() + "');return false;\" >修改</a>";
                    rStr += "</td>\n";
                    rStr += "</tr>\n";
                }
                msqlRead.Close();
                msqlRead.Dispose();
                rStr += "</table>\n";
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C03<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }

        /// <summary>
        /// (栏目)删除
        /// </summary>
        public static void ColumnDel(int mColumnID)
        {
            try
            {
                // A column with children is refused: an alert with a redirect to ColumnShow.aspx
                // is written and the response is ended, so children have to be removed first.
                int mCount = (int)LorvobexSqlHelper.ExecuteScalar("select count(*) from [Lorvobex_Column] where [ParentID]=" + mColumnID);
                if (mCount > 0)
                {
                    HttpContext.Current.Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n请先删除本栏目的子栏目，然后在执行删除本栏目操作！\\n');window.location.href='ColumnShow.aspx';</script>");
                    HttpContext.Current.Response.End();
                }
                // The OrderID is read before the row is deleted, because it is needed afterwards
                // to close the gap.
                int mOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select [OrderID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                LorvobexSqlHelper.ExecuteNonQuery("delete from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                // Every later row moves up one. Deleting the column at OrderID 4 turns 5 and 6
                // into 4 and 5.
                LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]-1 where [OrderID] > " + mOrderID);

                //删除图片
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader("select [InfoPic] from [Lorvobex_Info] where [ColumnID]=" + mColumnID);
                // Picture files of the column's info rows are removed while their paths can still
                // be read, before those rows are deleted below.
                while (msqlRead.Read())
                {
                    LorvobexFunction.FileDelete(msqlRead["InfoPic"].ToString());
                }
                msqlRead.Close();
                msqlRead.Dispose();

                // The info rows go last, after their picture files; the column row itself was
                // already deleted above.
                LorvobexSqlHelper.ExecuteNonQuery("delete from [Lorvobex_Info] where [ColumnID]=" + mColumnID);
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C04<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// (栏目)调整排序
        /// </summary>
        public static void ColumnSort(int mColumnID, int mSortStatus)
        {
            try
            {
                // Both values come from the column being moved; the swap partner has to share its
                // ParentID.
                int mOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select [OrderID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                int mParentID = (int)LorvobexSqlHelper.ExecuteScalar("select [ParentID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                // 1 moves the column up; any other value moves it down.
                if (mSortStatus == 1)
                {
                    int mOColumnID = 0;//得到与mColumnID进行转换的栏目ID
                    try
                    {
                        // The partner is the nearest earlier sibling: same parent, lower OrderID,
                        // highest such OrderID. With none, ExecuteScalar yields no value, the cast
                        // throws, and the empty catch leaves mOColumnID at 0.
                        mOColumnID = (int)LorvobexSqlHelper.ExecuteScalar("select top 1 [ColumnID] from [Lorvobex_Column] where [ParentID]=" + mParentID + " and  [OrderID]<" + mOrderID + " order by [OrderID] DESC");
                    }
                    catch
                    {
                    }
                    // 0 is the no-partner marker, so a column with ColumnID 0 could never take
                    // part in a swap.
                    if (mOColumnID != 0)
                    {
                        // Sizes and ID lists of both subtree blocks are read before either update,
                        // since all of them depend on the current OrderIDs; reading them after the
                        // first update would pick up shifted rows.
                        int mnum = GetNum(mColumnID);
                        int onum = GetNum(mOColumnID);
                        string mColumnIDstr = AGetColumnID(mColumnID);//得到要移动的栏目ID
                        string oColumnIDstr = AGetColumnID(mOColumnID);//得到要转移进行转换的栏目ID
                        // The two contiguous blocks trade places. Example: A at 2 with one child
                        // (size 2), B at 4 with two children (size 3); moving B up subtracts 2
                        // from B's rows, giving 2 to 4, and adds 3 to A's rows, giving 5 and 6.
                        LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]-" + onum + " where [ColumnID] in (" + mColumnIDstr + ")");
                        LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]+" + mnum + " where [ColumnID] in (" + oColumnIDstr + ")");
                    }
                    else
                    {
                        // Already first among its siblings: an alert is shown with a redirect to
                        // ColumnShow.aspx and the response ends.
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此栏目已在最前面，无法移动\");window.location.href=\"ColumnShow.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    int mOColumnID = 0;//得到与mColumnID进行转换的栏目ID
                    try
                    {
                        // The partner is the nearest later sibling: same parent, with the lowest
                        // OrderID above this one.
                        mOColumnID = (int)LorvobexSqlHelper.ExecuteScalar("select top 1 [ColumnID] from [Lorvobex_Column] where [ParentID]=" + mParentID + " and  [OrderID]>" + mOrderID + " order by [OrderID]");
                    }
                    catch
                    {
                    }
                    if (mOColumnID != 0)
                    {
                        int mnum = GetNum(mColumnID);
                        int onum = GetNum(mOColumnID);
                        string mColumnIDstr = AGetColumnID(mColumnID);//得到要移动的栏目ID
                        string oColumnIDstr = AGetColumnID(mOColumnID);//得到要转移进行转换的栏目ID
                        // Mirror of the move up: the moved block advances by the partner's size
                        // and the partner block moves back by the moved block's size.
                        LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]+" + onum + " where [ColumnID] in (" + mColumnIDstr + ")");
                        LorvobexSqlHelper.ExecuteNonQuery("update [Lorvobex_Column] set [OrderID]=[OrderID]-" + mnum + " where [ColumnID] in (" + oColumnIDstr + ")");
                    }
                    else
                    {
                        // Already last among its siblings: an alert is shown with a redirect to
                        // ColumnShow.aspx and the response ends.
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此栏目已在最后面，无法移动\");window.location.href=\"ColumnShow.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }
                }
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C05<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
        }


        /// <summary>
        /// 返回指定栏目的子栏目ID的字符串(递归调用)
        /// </summary>
        private static string AGetColumnID(int mColumnID)
        {
            string rStr = "";
            try
            {
                // A subtree occupies the OrderID range from the column's own OrderID to the end
                // found by GetOrderID_Rec, so one range query collects the column and all its
                // descendants.
                int mOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select [OrderID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                int mMOrderID = GetOrderID_Rec(mColumnID);

                // BETWEEN is inclusive on both ends; for a column at 4 whose subtree ends at 6,
                // the rows at 4, 5 and 6 are returned.
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader("select [ColumnID]  from [Lorvobex_Column] where [OrderID] between " + mOrderID + " and " + mMOrderID);
                while (msqlRead.Read())
                {
                    // ColumnIDs, not OrderIDs, are joined with commas for use in an IN list, where
                    // their order does not matter.
                    rStr += msqlRead["ColumnID"].ToString() + ",";
                }
                msqlRead.Close();
                msqlRead.Dispose();
                // Drops the trailing comma. With no rows the string is empty, Substring gets
                // length -1 and throws, ending the response with Inf_C05.
                rStr = rStr.Substring(0, rStr.Length - 1);
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C05<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }


        /// <summary>
        /// 返回指定栏目的子栏目数+1
        /// </summary>
        private static int GetNum(int mColumnID)
        {
            // Starts at 1 to count the column itself.
            int rNum = 1;
            try
            {
                int mOrderID = (int)LorvobexSqlHelper.ExecuteScalar("select [OrderID] from [Lorvobex_Column] where [ColumnID]=" + mColumnID);
                int mMOrderID = GetOrderID_Rec(mColumnID);
                // Adds the distance to the subtree end: own OrderID 4 and end 6 give 3, and a
                // childless column gives 1. This equals the block size only while the subtree's
                // OrderIDs have no gaps.
                rNum += mMOrderID - mOrderID;
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_C05<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rNum;
        }

        #endregion

        #region 外部链接管理
        /// <summary>
        /// (读取)外部链接管理
        /// </summary>
        public static string ALinkList(int currentPage)
        {
            string rStr = "";
            try
            {
                // Ten links per page.
                int mPageSize = 10;//每页显示的记录数
                // Rounds up: 23 links give (23 + 9) / 10 = 3 pages; no links give 0 pages.
                int mPageCount = ((int)LorvobexSqlHelper.ExecuteScalar("SELECT count(*) FROM [Lorvobex_ALinks]") + mPageSize - 1) / mPageSize;
                // Paging skips the first mPageSize * (currentPage - 1) LinkIDs in descending order
                // and takes the next ten in the same order. Page 1 gives TOP 0, an empty exclusion
                // list, so the newest ten appear; page 3 skips 20. A currentPage below 1 gives a
                // negative TOP, which SQL Server rejects, ending with D07.
                string msqlStr = "SELECT TOP " + mPageSize + " * FROM [Lorvobex_ALinks] WHERE [LinkID] NOT IN (SELECT TOP " + mPageSize * (currentPage - 1) + " [LinkID] FROM [Lorvobex_ALinks] ORDER BY [LinkID] DESC) ORDER BY  [LinkID] DESC";
                rStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                rStr += "<tr>";
                rStr += "<td class=\"stitle\" >名称</td>";
                rStr += "<td class=\"stitle\" >描述</td>";
                rStr += "<td class=\"stitle\" >操作</td>";
                rStr += "</tr>\r\n";
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader(msqlStr);
                while (msqlRead.Read())
                {
                    rStr += "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">";
                    // The link name opens the stored URL in a new window; the description follows
                    // in its own cell.
                    rStr += "<td class=\"srow\"><a href=\"" + msqlRead["LinkUrl"].ToString() + "\" target=\"_blank\">" + LorvobexFunction.OutputText(msqlRead["LinkName"].ToString()) + "</a></td>";
                    rStr += "<td class=\"srow\">" + LorvobexFunction.OutputText(msqlRead["LinkDes"].ToString()) + "</td>\n";
                    rStr += "<td class=\"srow\" >";
                    // Delete and modify carry the current Page so the list can come back to the
                    // same page.
                    rStr += "<a href=\"javascript:iurl();\" onClick=\"javascript:itip('确定要删除该外链吗？','?Page=" + currentPage + "&delID=" + msqlRead["LinkID"].ToString() + "');return false;\" >删除</a>";
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('ALinkModify.aspx?Page=" + currentPage + "&LinkID=" + msqlRead["LinkID"].ToString() + "');return false;\" >修改</a>";
                    rStr += "</td>";
                    rStr += "</tr>\r\n";
                }
                msqlRead.Close();
                msqlRead.Dispose();
                rStr += "<tr>";
                rStr += "<td colspan=\"3\" class=\"spage\">";
                // The base '?' plus the page count and current page go to PageShow for the pager
                // row spanning all three columns.
                rStr += LorvobexFunction.PageShow("?", mPageCount, currentPage);
                rStr += "</td>";
                rStr += "</tr>\r\n";
                rStr += "</table>\n";
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("D07<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }
        #endregion

        #region 信息管理
        /// <summary>
        /// 列出信息
        /// </summary>
        public static string InfoList(int mColumnID, int currentPage)
        {
            string rStr = "";
            // Twelve info rows per page.
            int mPageSize = 12;//每页显示的记录数
            try
            {
                // The page count is rounded up over this column's rows only: 25 rows give (25 +
                // 11) / 12 = 3.
                int mPageCount = ((int)LorvobexSqlHelper.ExecuteScalar("SELECT count(*) FROM [Lorvobex_Info] where [ColumnID]=" + mColumnID) + mPageSize - 1) / mPageSize;
                // Same skip-then-take paging as ALinkList, limited to one column in both the inner
                // and the outer query. Both sort by PubTime then InfoID descending; the InfoID
                // tie-break keeps rows with equal PubTime in a fixed order so no row lands on two
                // pages or on none. Page 2 skips the first 12.
                string msqlStr = "SELECT TOP " + mPageSize + " * FROM [Lorvobex_Info] WHERE [ColumnID]=" + mColumnID + " and ([InfoID] NOT IN (SELECT TOP " + mPageSize * (currentPage - 1) + " [InfoID] FROM [Lorvobex_Info] where [ColumnID]=" + mColumnID + " ORDER BY [PubTime] DESC,[InfoID] DESC)) ORDER BY  [PubTime] DESC,[InfoID] DESC";
                rStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">";
                rStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rStr += "<td class=\"stitle\" >标题</td>";
                rStr += "<td class=\"stitle\" >发布时间</td>";
                rStr += "<td class=\"stitle\" >操作</td>";
                rStr += "</tr>";
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader(msqlStr);
                while (msqlRead.Read())
                {
                    rStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    string mElite = "";//推荐
                    // IsElite 1 adds a red marker before the title.
                    if (Convert.ToInt32(msqlRead["IsElite"].ToString()) == 1)
                    {
                        mElite += "<font color=\"#ff0000\">荐</font>&nbsp;&nbsp;";
                    }
                    string mPicStr = "";//图片
                    // IsPic 1 adds a green marker.
                    if (Convert.ToInt32(msqlRead["IsPic"].ToString()) == 1)
                    {
                        mPicStr += "<font color=\"#009900\">图</font>&nbsp;&nbsp;";
                    }
                    // Without FontColor both markers sit inside the link; with FontColor the
                    // picture marker moves outside the link and the title is wrapped in a font tag
                    // of that color.
                    if (string.Compare(msqlRead["FontColor"].ToString(), "") == 0)
                    {
                        // The title passes through OutputText first and is then cut by stringCut
                        // to 70, so the limit applies to the already converted text.
                        rStr = rStr + "<td class=\"srow\" ><a href=\"" + msqlRead["VisitURL"].ToString() + "\"  target=\"_blank\">" + mPicStr + mElite + LorvobexFunction.stringCut(LorvobexFunction.OutputText(msqlRead["Title"].ToString()), 70) + "</a>&nbsp;<span style=\"color: #999999;\">(点击：" + msqlRead["ViewCount"].ToString() + "次)</span></td>\n";
                    }
                    else
                    {
                        rStr = rStr + "<td class=\"srow\" >" + mPicStr + "<a href=\"" + msqlRead["VisitURL"].ToString() + "\"  target=\"_blank\">" + mElite + "<font color=\"" + msqlRead["FontColor"].ToString() + "\">" + LorvobexFunction.stringCut(LorvobexFunction.OutputText(msqlRead["Title"].ToString()), 70) + "</font></a>&nbsp;<span style=\"color: #999999;\">(点击：" + msqlRead["ViewCount"].ToString() + "次)</span></td>\n";
                    }
                    // PubTime is formatted as yyyy-MM-dd HH:mm:ss by way of its string form parsed
                    // back with Convert.ToDateTime.
                    rStr += "<td class=\"srow\" >" + Convert.ToDateTime(msqlRead["PubTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "</td>\n";
                    rStr += "<td class=\"srow\" >";
                    // Actions post ColumnID and Page back to the current page so the same list
                    // page reappears.
                    rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该信息吗？','?ColumnID=" + mColumnID + "&Page=" + currentPage + "&delID=" + msqlRead["InfoID"].ToString() + "');return false;\" >删除</a>";

                    // The toggle sends the opposite IsElite value: 0 for recommended rows, 1 for
                    // the rest.
                    if (Convert.ToInt32(msqlRead["IsElite"].ToString()) == 1)
                    {
                        rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?ColumnID=" + mColumnID + "&Page=" + currentPage + "&InfoID=" + msqlRead["InfoID"].ToString() + "&IsElite=0');return false;\" >取消</a>";
                    }
                    else
                    {
                        rStr += "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?ColumnID=" + mColumnID + "&Page=" + currentPage + "&InfoID=" + msqlRead["InfoID"].ToString() + "&IsElite=1');return false;\" >推荐</a>";
                    }
                    rStr = rStr + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('InfoModify.aspx?InfoID=" + msqlRead["InfoID"].ToString() + "');return false;\" >修改</a>";
                    rStr += "</td>\n";
                    rStr += "</tr>\n";
                }
                msqlRead.Close();
                msqlRead.Dispose();
                rStr += "<tr>\n";
                rStr += "<td colspan=\"3\" class=\"spage\" >\n";
                // Unlike ALinkList, the base given to PageShow carries ColumnID and ends with '&',
                // so the pager stays within this column.
                rStr += LorvobexFunction.PageShow("?ColumnID=" + mColumnID + "&", mPageCount, currentPage);
                rStr += "</td>\n";
                rStr += "</tr>\n";
                rStr += "</table>\n";
            }
            catch (Exception mEx)
            {
                HttpContext.Current.Response.Write("Inf_D01<br/>" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }
        #endregion

        #region 标签管理

        /// <summary>
        /// 列出标签
        /// </summary>
        public static string LabelList()
        {
            string rStr = "";
            try
            {
                rStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                rStr += "<tr>";
                rStr += "<td class=\"stitle\">类型</td>";
                rStr += "<td class=\"stitle\">名称</td>";
                rStr += "<td class=\"stitle\">标签</td>";
                rStr += "<td class=\"stitle\">操作</td>";
                rStr += "</tr>";
                // Labels appear in LabelID order, all on one page.
                string msqlStr = "SELECT  * FROM [Lorvobex_Label]  ORDER BY  [LabelID]";
                SqlDataReader msqlRead = LorvobexSqlHelper.ExecuteReader(msqlStr);
                while (msqlRead.Read())
                {
                    rStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    // IsSystem 1 marks a system label; any other value is shown as a user label.
                    if (Convert.ToInt32(msqlRead["IsSystem"].ToString()) == 1)
                    {
                        rStr += "<td class=\"srow\" >系统</td>";
                    }
                    else
                    {
                        rStr += "<td class=\"srow\" >用户</td>";
                    }
                    rStr += "<td class=\"srow\" >" + msqlRead["LabelTitle"] + "</td>";

                    // Shows the label as the token {label_LabelName}.
                    rStr += "<td class=\"srow\" >{label_" + msqlRead["LabelName"] + "}</td>";
                    rStr += "<td class=\"srow\" >\n";
                    // Only IsSystem 0 labels get a delete link, while every label gets modify; a
                    // value other than 0 or 1 is shown as user yet gets no delete link.
                    if (Convert.ToInt32(msqlRead["IsSystem"].ToString()) == 0)
                    {
                        rStr = rStr + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该标签吗？','?delID=" + msqlRead["LabelID"].ToString() + "');\" >删除</a>";
                    }
                    rStr = rStr + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('LabelModify.aspx?LabelID=" + msqlRead["LabelID"].ToString() + "');\" >修改</a>\n";
                    rStr += "</td>\n";
                    rStr += "</tr>";

                }
                msqlRead.Close();
                msqlRead.Dispose();
                rStr += "</table>\n";
            }
            catch (Exception mEx)
            {
                // This error prefix is plain text rather than one of the short Inf_ codes.
                HttpContext.Current.Response.Write("错误提示[内容管理A01]：" + mEx.Message);
                HttpContext.Current.Response.End();
            }
            return rStr;
        }
        #endregion
    }
}
