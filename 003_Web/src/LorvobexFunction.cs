/*
 * Collects the static helpers the site's pages share: a reversible encoding for stored text
 * (InputText, partly undone by OutputText), a double MD5 hash with extra characters, client
 * address lookup, byte- or character-based truncation, HTML and script stripping, format checks,
 * file and folder work through Server.MapPath, thumbnail cropping and pager HTML. Most members
 * stand alone. ByteLength backs the byte-counting checks and stringCutDb, while ExtFPic and
 * GetDiaryIntro build on OutputText, HTMLRemove and stringCut. Several methods report a failure by
 * writing a short code and the exception message to the current response and ending it, so they
 * need a live HttpContext.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;

namespace Lorvobex
{
    /// <summary>
    /// 公共函数库
    /// </summary>
    public class LorvobexFunction
    {
        //上传文件名随机数
        private static readonly Random fileRandom = new Random();

        #region ByteLength 字节长度
        /// <summary>
        /// 字节长度：大于U+00FF的字符（中文）计2字节，其余计1字节
        /// </summary>
        private static int ByteLength(string s)
        {
            int len = 0;
            foreach (char c in s)
            {
                // Each char above U+00FF costs 2 and every other char costs 1, so "ab中" gives 1 +
                // 1 + 2 = 4; each half of a surrogate pair is above U+00FF and so also counts 2.
                len += c > '\u00FF' ? 2 : 1;
            }
            return len;
        }
        #endregion

        #region InputText
        /// <summary>
        /// 写入数据函数
        /// </summary>
        /// <param name="inputString">数据字符串</param>
        /// <returns></returns>
        public static string InputText(string inputString)
        {
            // The replacements are case-sensitive and run in this order. The first three phrases
            // are deleted outright and cannot be restored, while every later change is undone by
            // OutputText. Example: "it's or not" becomes "it┏s ┱or┱ ┱not┱", which OutputText turns
            // back into "it's or not".
            try
            {
                inputString = inputString.Replace("net user", "");
                inputString = inputString.Replace("delete from", "");
                inputString = inputString.Replace("drop table", "");

                // Only these two characters are mapped to other characters, ┓ and ┏, and
                // OutputText maps exactly these two back.
                inputString = inputString.Replace("&", "┓");
                inputString = inputString.Replace("'", "┏");
                // Each listed word is wrapped in ┱ marks even inside a longer word, so "order"
                // becomes "┱or┱der"; because OutputText removes every ┱, the text reads the same
                // after the round trip.
                inputString = inputString.Replace("or", "┱or┱");
                inputString = inputString.Replace("and", "┱and┱");
                inputString = inputString.Replace("not", "┱not┱");
                inputString = inputString.Replace("select", "┱select┱");
                inputString = inputString.Replace("insert", "┱insert┱");
                inputString = inputString.Replace("char", "┱char┱");
                inputString = inputString.Replace("mid", "┱mid┱");
                inputString = inputString.Replace("delete", "┱delete┱");
                inputString = inputString.Replace("drop", "┱drop┱");
            }
            catch (Exception myerr)
            {
                // A null input makes Replace throw; instead of returning, the method writes the
                // error text to the response and ends the request.
                HttpContext.Current.Response.Write("写入数据函数：<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return inputString;
        }
        #endregion

        #region OutputText
        /// <summary>
        /// 读出数据函数（还原InputText的替换）
        /// </summary>
        /// <param name="s">数据字符串</param>
        /// <returns></returns>
        public static string OutputText(string s)
        {
            // Null gives an empty string, so templates can pass any database value. The chained
            // replaces undo InputText's two character mappings and remove every ┱ mark.
            if (s == null)
            {
                return "";
            }
            return s.Replace("┓", "&").Replace("┏", "'").Replace("┱", "");
        }
        #endregion

        #region MD5()
        /// <summary>
        /// 二次MD5函数，计算出来48位字符串
        /// </summary>
        /// <param name="md5content">需md5的内容</param>
        /// <returns></returns>
        public static string MD5(string md5content)
        {
            string strMD5content = "";
            try
            {
                // Hashes twice: the 32-character hex MD5 of the input is itself hashed, giving
                // another 32 hex characters.
                strMD5content = FormsAuthentication.HashPasswordForStoringInConfigFile(md5content, "md5");
                strMD5content = FormsAuthentication.HashPasswordForStoringInConfigFile(strMD5content, "md5");
                // Sixteen single characters are then inserted at fixed positions. Each position is
                // counted in the string as it stands after the earlier inserts, so the result has
                // 48 characters, and ToUpper makes all of it uppercase. The same input always
                // gives the same output, so a stored value can be checked by hashing the candidate
                // again and comparing.
                strMD5content = strMD5content.Insert(1, "F");
                strMD5content = strMD5content.Insert(3, "A");
                strMD5content = strMD5content.Insert(5, "N");
                strMD5content = strMD5content.Insert(7, "M");
                strMD5content = strMD5content.Insert(11, "V");
                strMD5content = strMD5content.Insert(13, "T");
                strMD5content = strMD5content.Insert(15, "Y");
                strMD5content = strMD5content.Insert(17, "J");
                strMD5content = strMD5content.Insert(1, "1");
                strMD5content = strMD5content.Insert(7, "5");
                strMD5content = strMD5content.Insert(15, "Y");
                strMD5content = strMD5content.Insert(21, "J");
                strMD5content = strMD5content.Insert(23, "5");
                strMD5content = strMD5content.Insert(25, "2");
                strMD5content = strMD5content.Insert(27, "T");
                strMD5content = strMD5content.Insert(29, "1");
                strMD5content = strMD5content.ToUpper();
            }
            catch (Exception myerr)
            {
                // If hashing fails, for example on a null input, the error code and message are
                // written out and the response ends.
                HttpContext.Current.Response.Write("FI_D02<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return strMD5content;
        }
        #endregion

        #region GetClientIP()
        /// <summary>
        /// 获得ip
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP()
        {
            string tempAddr = "";
            try
            {
                // The X-Forwarded-For header is preferred, then REMOTE_ADDR, then UserHostAddress.
                // The header value is returned unchanged, so it can hold several comma-separated
                // addresses.
                tempAddr = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (tempAddr == null || tempAddr == string.Empty)
                {
                    tempAddr = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                if (tempAddr == null || tempAddr == string.Empty)
                {
                    tempAddr = System.Web.HttpContext.Current.Request.UserHostAddress;
                }
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("FI_D01:<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return tempAddr;
        }
        #endregion

        #region GetClientDomain()
        /// <summary>
        /// 获得当前访问的域名
        /// </summary>
        /// <returns></returns>
        public static string GetClientDomain()
        {
            // Host name only, without scheme, port or path.
            return HttpContext.Current.Request.Url.Host;
        }
        #endregion

        #region stringCutDb
        /// <summary>
        /// 按字节截取字符串（中文计2字节），不加后缀
        /// </summary>
        /// <param name="s">字符串</param>
        /// <param name="n">最多字节数</param>
        /// <returns></returns>
        public static string stringCutDb(string s, int n)
        {
            // n is a byte budget in which chars above U+00FF cost 2; null or a non-positive budget
            // yields an empty string.
            if (s == null || n <= 0)
            {
                return "";
            }
            // A prefix of n chars already costs at least n bytes, so nothing longer is needed. The
            // loop then drops trailing chars until the cost fits. Example: "中文ab" with n = 5 costs
            // 6, and dropping "b" leaves "中文a" at 5.
            string result = s.Length > n ? s.Substring(0, n) : s;
            int len = ByteLength(result);
            while (len > n)
            {
                len -= ByteLength(result.Substring(result.Length - 1));
                result = result.Substring(0, result.Length - 1);
            }
            // If the cut left a lone high surrogate at the end, it is removed, so half of a
            // surrogate pair is never returned.
            if (result.Length < s.Length && result.Length > 0 && char.IsHighSurrogate(result[result.Length - 1]))
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }
        #endregion

        #region stringCut
        /// <summary>
        /// 按字符截取字符串，不加后缀
        /// </summary>
        /// <param name="s">字符串</param>
        /// <param name="n">最多字符数</param>
        /// <returns></returns>
        public static string stringCut(string s, int n)
        {
            if (s == null || n <= 0)
            {
                return "";
            }
            // n counts UTF-16 chars, and a string already within n is returned as is.
            if (s.Length <= n)
            {
                return s;
            }
            // When the last kept char would be the first half of a surrogate pair, one char fewer
            // is kept; "ab" followed by an emoji, cut at n = 3, gives "ab".
            if (char.IsHighSurrogate(s[n - 1]))
            {
                n--;
            }
            return s.Substring(0, n);
        }
        #endregion

        #region HTMLRemove
        /// <summary>
        /// 去除HTML标记，保留文字
        /// </summary>
        /// <param name="s">HTML内容</param>
        /// <returns></returns>
        public static string HTMLRemove(string s)
        {
            if (s == null)
            {
                return "";
            }
            // Script and style blocks are removed first, together with their content, so their
            // code does not survive as text once the tags are stripped. \1 makes the closing tag
            // match the opening one. Entities other than &nbsp; stay encoded.
            s = Regex.Replace(s, @"<(script|style)\b[^>]*>.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"<[^>]*>", "");
            s = Regex.Replace(s, @"&nbsp;", " ", RegexOptions.IgnoreCase);
            return s;
        }
        #endregion

        #region XssRemove
        /// <summary>
        /// 过滤跨站脚本：去除script、style、iframe、object、embed等标记，on事件属性及javascript:链接，保留其他格式
        /// </summary>
        /// <param name="s">HTML内容</param>
        /// <returns></returns>
        public static string XssRemove(string s)
        {
            if (s == null)
            {
                return "";
            }
            // Elements that are removed wholesale; names match case-insensitively.
            string tags = "script|style|iframe|frame|frameset|object|embed|applet|meta|link|base";
            string old;
            // 重复过滤直到不再变化：去除后拼出的标记、解码后出现的事件属性也一并去除
            do
            {
                // Each pass removes paired blocks of the listed elements, then any leftover
                // opening or closing tag of those names (the final > is optional, so an unclosed
                // tag start is caught as well), then cleans every remaining tag. Repeating until
                // nothing changes catches pieces that join into a new tag after a removal:
                // "<scr<script></script>ipt>" becomes "<script>" after the first replacement and
                // is removed by the next.
                old = s;
                s = Regex.Replace(s, @"<(" + tags + @")\b[^>]*>.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                s = Regex.Replace(s, @"</?(" + tags + @")\b[^>]*>?", "", RegexOptions.IgnoreCase);
                s = Regex.Replace(s, @"<[^>]+>", delegate (Match m)
                {
                    // Removes on… event attributes, quoted or not, whether they follow whitespace
                    // or a slash, and leaves a space in their place.
                    string tag = Regex.Replace(m.Value, @"[\s/]+on\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]*)", " ", RegexOptions.IgnoreCase);
                    // The tag is HTML-decoded only for the check. If the decoded form contains a
                    // javascript: or vbscript: scheme or a CSS expression( call, that decoded form
                    // replaces the tag with those pieces removed (expression( becomes a bare
                    // parenthesis). Otherwise the tag keeps its original encoding.
                    string plain = HttpUtility.HtmlDecode(tag);
                    if (Regex.IsMatch(plain, @"(java|vb)\s*script\s*:|expression\s*\(", RegexOptions.IgnoreCase))
                    {
                        tag = Regex.Replace(plain, @"(java|vb)\s*script\s*:", "", RegexOptions.IgnoreCase);
                        tag = Regex.Replace(tag, @"expression\s*\(", "(", RegexOptions.IgnoreCase);
                    }
                    return tag;
                });
            }
            while (s != old);
            return s;
        }
        #endregion

        #region IsEmail
        /// <summary>
        /// 验证邮箱格式
        /// </summary>
        /// <param name="s">邮箱</param>
        /// <returns></returns>
        public static bool IsEmail(string s)
        {
            return s != null && Regex.IsMatch(s, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }
        #endregion

        #region IsPass
        /// <summary>
        /// 验证密码格式（6～20字节）
        /// </summary>
        /// <param name="s">密码</param>
        /// <returns></returns>
        public static bool IsPass(string s)
        {
            if (s == null)
            {
                return false;
            }
            // Length is measured in bytes by ByteLength, so a six-letter ASCII password and a
            // three-character CJK one both count 6 and pass.
            int len = ByteLength(s);
            return len >= 6 && len <= 20;
        }
        #endregion

        #region IsNickName
        /// <summary>
        /// 验证昵称格式（4～24字节，不含尖括号及引号）
        /// </summary>
        /// <param name="s">昵称</param>
        /// <returns></returns>
        public static bool IsNickName(string s)
        {
            // Angle brackets and both kinds of quote are rejected outright. "张三" counts 4 bytes,
            // so two CJK characters is the shortest CJK name accepted.
            if (s == null || s.IndexOfAny(new char[] { '<', '>', '"', '\'' }) >= 0)
            {
                return false;
            }
            int len = ByteLength(s);
            return len >= 4 && len <= 24;
        }
        #endregion

        #region IsNumeric
        /// <summary>
        /// 验证是否纯数字
        /// </summary>
        /// <param name="s">字符串</param>
        /// <returns></returns>
        public static bool IsNumeric(string s)
        {
            // ASCII digits only, with no sign, space or decimal point. The empty string fails, but
            // values too large for int still pass.
            return s != null && Regex.IsMatch(s, @"^[0-9]+$");
        }
        #endregion

        #region IsImage
        /// <summary>
        /// 验证是否图片文件（jpg、jpeg、gif、png、bmp）
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public static bool IsImage(string fileName)
        {
            // Compares the lower-cased extension, so "a.JPG" passes and a name without an
            // extension fails; only the name is checked, not the file contents. A null name makes
            // ToLower throw, because GetExtension returns null.
            return Array.IndexOf(new string[] { ".jpg", ".jpeg", ".gif", ".png", ".bmp" }, Path.GetExtension(fileName).ToLower()) >= 0;
        }
        #endregion

        #region IsInFolder
        /// <summary>
        /// 验证路径是否在目录之内（均为站点路径，目录本身也算在内）
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="folder">目录</param>
        /// <returns></returns>
        public static bool IsInFolder(string path, string folder)
        {
            // Both paths are mapped to physical paths, normalized by GetFullPath and given exactly
            // one trailing separator before the prefix test. So "/upload" contains "/upload"
            // itself and "/upload/a.jpg", but not "/uploads/a.jpg".
            string dir = Path.GetFullPath(HttpContext.Current.Server.MapPath(folder)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return (Path.GetFullPath(HttpContext.Current.Server.MapPath(path)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(dir);
        }
        #endregion

        #region ExportNumber
        /// <summary>
        /// 文本转整数，为空或非数字时返回默认值
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns></returns>
        public static int ExportNumber(string text, int defaultValue)
        {
            int result;
            // Trims and accepts an optional sign, so " -12 " gives -12. Null, empty, non-numeric
            // and out-of-range text give defaultValue.
            if (text != null && int.TryParse(text.Trim(), out result))
            {
                return result;
            }
            return defaultValue;
        }
        #endregion

        #region RequestIsNumber
        /// <summary>
        /// 读取数字型Request参数，不存在或非数字时返回0
        /// </summary>
        /// <param name="name">参数名</param>
        /// <returns></returns>
        public static int RequestIsNumber(string name)
        {
            int result = 0;
            try
            {
                // Request[name] searches the query string, form, cookies and server variables. The
                // regex rejects signs and inner spaces, and TryParse rejects values beyond
                // int.MaxValue, so "-3" and "99999999999" both give 0.
                string value = HttpContext.Current.Request[name];
                if (value == null || !Regex.IsMatch(value.Trim(), @"^[0-9]+$") || !int.TryParse(value.Trim(), out result))
                {
                    result = 0;
                }
            }
            catch
            {
                // Any exception while reading the request also yields 0.
                result = 0;
            }
            return result;
        }
        #endregion

        #region XMLRead
        /// <summary>
        /// 从xml文件中读取节点值
        /// </summary>
        /// <param name="filePath">xml文件路径</param>
        /// <param name="nodeName">节点名称</param>
        /// <returns></returns>
        public static string XMLRead(string filePath, string nodeName)
        {
            // LorvobexHtml reads every one of its settings through this call.
            return Lorvobex.Upgrade.LorvobexUpgrade.XmlRead(filePath, nodeName);
        }
        #endregion

        #region XMLUpdate
        /// <summary>
        /// 更新XML节点的值
        /// </summary>
        /// <param name="filePath">XML文件路径</param>
        /// <param name="nodeName">XML节点名称</param>
        /// <param name="nodeValue">XML节点新值</param>
        public static void XMLUpdate(string filePath, string nodeName, string nodeValue)
        {
            // Forwards unchanged. LorvobexHtml caches values read through XMLRead, so its UpBuild
            // must run before new values reach generated pages.
            Lorvobex.Upgrade.LorvobexUpgrade.XmlUpdate(filePath, nodeName, nodeValue);
        }
        #endregion

        #region FolderCreat
        /// <summary>
        /// 创建目录（路径中最后一个“/”之前的部分，含上级目录）
        /// </summary>
        /// <param name="path">目录或文件的虚拟路径</param>
        public static void FolderCreat(string path)
        {
            // Only the part up to and including the last '/' is created, so "/upload/img/a.jpg"
            // creates "/upload/img/", and a path with no '/' is ignored. CreateDirectory also
            // makes any missing parent folders.
            if (path == null || path.LastIndexOf('/') < 0)
            {
                return;
            }
            string dir = HttpContext.Current.Server.MapPath(path.Substring(0, path.LastIndexOf('/') + 1));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
        #endregion

        #region FolderDelete
        /// <summary>
        /// 删除目录（含子目录及文件）
        /// </summary>
        /// <param name="dir">目录虚拟路径</param>
        public static void FolderDelete(string dir)
        {
            if (dir == null || dir == "")
            {
                return;
            }
            try
            {
                // Deletes recursively, with all files and subfolders. A missing folder is not an
                // error, while a locked file or a bad path writes CF_A05 and ends the response.
                dir = HttpContext.Current.Server.MapPath(dir);
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("CF_A05<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region FileDelete
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="FileUrl">文件虚拟路径</param>
        public static void FileDelete(string FileUrl)
        {
            if (FileUrl == null || FileUrl == "")
            {
                return;
            }
            try
            {
                // Null, empty and non-existent files are skipped silently; other failures end the
                // response with CF_A03.
                FileUrl = HttpContext.Current.Server.MapPath(FileUrl);
                if (System.IO.File.Exists(FileUrl))
                {
                    System.IO.File.Delete(FileUrl);
                }
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("CF_A03：<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region GetFileName
        /// <summary>
        /// 生成上传文件名：时间(yyyyMMddHHmmssfff)+4位随机数+原扩展名（小写）
        /// </summary>
        /// <param name="originalName">原文件名</param>
        /// <returns></returns>
        public static string GetFileName(string originalName)
        {
            string ext = "";
            // The extension is the text after the last dot, lower-cased. With no dot, the
            // generated name still ends in a bare ".".
            if (originalName != null && originalName.LastIndexOf('.') >= 0)
            {
                ext = originalName.Substring(originalName.LastIndexOf('.') + 1).ToLower();
            }
            int rnd;
            // Random is not thread-safe, so the shared instance is locked for each draw.
            lock (fileRandom)
            {
                rnd = fileRandom.Next(0, 10000);
            }
            // 17 timestamp digits plus a zero-padded random number from 0 to 9999 (42 becomes
            // "0042"). Two uploads in the same millisecond clash only when their random numbers
            // also match.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + rnd.ToString("0000") + "." + ext;
        }
        #endregion

        #region FileNameFilter
        /// <summary>
        /// 别名/目录名过滤：只保留字母、数字、“-”和“_”
        /// </summary>
        /// <param name="s">名称</param>
        /// <returns></returns>
        public static string FileNameFilter(string s)
        {
            if (s == null)
            {
                return "";
            }
            // Every other character is removed rather than replaced, so "my dir/../x" becomes
            // "mydirx"; the result can be empty.
            return Regex.Replace(s, @"[^A-Za-z0-9_-]", "");
        }
        #endregion

        #region FeileSizeFormat
        /// <summary>
        /// 文件大小格式化（B、KB、MB、GB）
        /// </summary>
        /// <param name="bytes">字节数</param>
        /// <returns></returns>
        public static string FeileSizeFormat(double bytes)
        {
            // Invariant culture keeps '.' as the decimal separator whatever the server's locale.
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            if (bytes < 1024)
            {
                // Thresholds are 1024-based: 500 gives "500 B", 1536 gives "1.50 KB" and 1048576
                // gives "1.00 MB".
                return bytes.ToString("0", ci) + " B";
            }
            if (bytes < 1024 * 1024)
            {
                return (bytes / 1024).ToString("0.00", ci) + " KB";
            }
            if (bytes < 1024 * 1024 * 1024)
            {
                return (bytes / 1024 / 1024).ToString("0.00", ci) + " MB";
            }
            return (bytes / 1024 / 1024 / 1024).ToString("0.00", ci) + " GB";
        }
        #endregion

        #region MakeThumbnail
        /// <summary>
        /// 生成缩略图，XT：按宽高裁剪填满（不变形）
        /// </summary>
        /// <param name="srcPath">原图虚拟路径</param>
        /// <param name="dstPath">缩略图虚拟路径</param>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        /// <param name="mode">模式</param>
        public static void MakeThumbnail(string srcPath, string dstPath, int width, int height, string mode)
        {
            string src = HttpContext.Current.Server.MapPath(srcPath);
            string dst = HttpContext.Current.Server.MapPath(dstPath);
            // The output format follows the destination extension; anything other than png, gif or
            // bmp is saved as JPEG.
            string ext = Path.GetExtension(dst).ToLower();
            ImageFormat format = ImageFormat.Jpeg;
            if (ext == ".png") { format = ImageFormat.Png; }
            if (ext == ".gif") { format = ImageFormat.Gif; }
            if (ext == ".bmp") { format = ImageFormat.Bmp; }
            Bitmap thumb;
            using (Image img = Image.FromFile(src))
            {
                int x = 0, y = 0, w = img.Width, h = img.Height;
                // Crops the centred region that has the target's aspect ratio, then scales it to
                // exactly width by height. Example: 800x600 to 200x200 has a ratio of 1.33 > 1, so
                // w = 600*200/200 = 600 and x = (800-600)/2 = 100, and the 600x600 square at x =
                // 100 is scaled down. Integer division can shave a pixel.
                if ((double)img.Width / img.Height > (double)width / height)
                {
                    w = img.Height * width / height;
                    x = (img.Width - w) / 2;
                }
                else
                {
                    h = img.Width * height / width;
                    y = (img.Height - h) / 2;
                }
                thumb = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(thumb))
                {
                    // A new Bitmap starts fully transparent; for formats other than png and gif
                    // the image is drawn over white.
                    if (ext != ".png" && ext != ".gif")
                    {
                        g.Clear(Color.White);
                    }
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.DrawImage(img, new Rectangle(0, 0, thumb.Width, thumb.Height), new Rectangle(x, y, w, h), GraphicsUnit.Pixel);
                }
            }
            // The thumbnail is saved only after the source image is disposed, which releases the
            // file lock Image.FromFile holds, so dstPath may name the source file itself.
            using (thumb)
            {
                thumb.Save(dst, format);
            }
        }
        #endregion

        #region ExtFPic
        /// <summary>
        /// 提取内容中第一张本站图片的地址（站内根路径，文件存在），没有则返回空
        /// </summary>
        /// <param name="content">内容（已经InputText处理）</param>
        /// <returns></returns>
        public static string ExtFPic(string content)
        {
            if (content == null)
            {
                return "";
            }
            // Captures the src value. The delimiter may be a double quote, a single quote or ┏
            // (InputText's form of '), because the content is passed in its stored form.
            MatchCollection mImgs = Regex.Matches(content, @"<img\b[^>]*?\ssrc\s*=\s*[""'┏]?([^""'┏\s>]+)", RegexOptions.IgnoreCase);
            foreach (Match m in mImgs)
            {
                try
                {
                    // The value is decoded with OutputText and its query string dropped. It must
                    // then be root-relative (one leading '/', not '//') and exist on disk, so
                    // src="/upload/a.jpg?v=2" yields "/upload/a.jpg" if that file exists. An
                    // exception on one candidate just skips it.
                    string src = OutputText(m.Groups[1].Value);
                    if (src.IndexOf('?') >= 0)
                    {
                        src = src.Substring(0, src.IndexOf('?'));
                    }
                    if (src.StartsWith("/") && !src.StartsWith("//") && File.Exists(HttpContext.Current.Server.MapPath(src)))
                    {
                        return src;
                    }
                }
                catch
                {
                }
            }
            return "";
        }
        #endregion

        #region GetDiaryIntro
        /// <summary>
        /// 由内容生成简介：去除HTML后截取n个字符
        /// </summary>
        /// <param name="content">内容</param>
        /// <param name="n">字符数</param>
        /// <returns></returns>
        public static string GetDiaryIntro(string content, int n)
        {
            // Runs of whitespace, including newlines left after tag removal, collapse to single
            // spaces before the cut; null content gives an empty string through HTMLRemove.
            return stringCut(Regex.Replace(HTMLRemove(content), @"\s+", " ").Trim(), n);
        }
        #endregion

        #region TimeDiffer
        /// <summary>
        /// 时间差（秒），a晚于b时为正
        /// </summary>
        /// <param name="a">时间a</param>
        /// <param name="b">时间b</param>
        /// <returns></returns>
        public static int TimeDiffer(DateTime a, DateTime b)
        {
            // The cast truncates toward zero, so a gap of 90.7 seconds gives 90 and -90.7 gives
            // -90.
            return (int)(a - b).TotalSeconds;
        }
        #endregion

        #region PageShow
        /// <summary>
        /// 分页导航：共N页 首页 上一页 页码 下一页 尾页，链接为 url+"Page="+页码
        /// </summary>
        /// <param name="url">链接前缀，如“?”或“?ColumnID=1&amp;”</param>
        /// <param name="pageCount">总页数</param>
        /// <param name="currentPage">当前页码</param>
        /// <returns></returns>
        public static string PageShow(string url, int pageCount, int currentPage)
        {
            // Zero pages renders nothing, and an out-of-range currentPage is clamped into
            // 1..pageCount.
            if (pageCount < 1)
            {
                return "";
            }
            if (currentPage < 1) { currentPage = 1; }
            if (currentPage > pageCount) { currentPage = pageCount; }
            string result = "共" + pageCount + "页&nbsp;";
            // First and previous are links only after page 1; on page 1 they are plain font
            // elements.
            if (currentPage > 1)
            {
                result += "<a href=\"" + url + "Page=1\">首页</a>&nbsp;";
                result += "<a href=\"" + url + "Page=" + (currentPage - 1) + "\">上一页</a>&nbsp;";
            }
            else
            {
                result += "<font>首页</font>&nbsp;<font>上一页</font>&nbsp;";
            }
            // Shows up to 11 page numbers around the current page and shifts the window back near
            // the end. Example: 20 pages, page 18 gives first = 13 and last = min(20, 23) = 20,
            // then first = max(1, 10) = 10, so pages 10 to 20 are shown. With 3 pages, all three
            // are shown.
            int first = Math.Max(1, currentPage - 5);
            int last = Math.Min(pageCount, first + 10);
            first = Math.Max(1, last - 10);
            for (int i = first; i <= last; i++)
            {
                if (i == currentPage)
                {
                    result += "<span>[" + i + "]</span>&nbsp;";
                }
                else
                {
                    result += "<a href=\"" + url + "Page=" + i + "\">" + i + "</a>&nbsp;";
                }
            }
            if (currentPage < pageCount)
            {
                result += "<a href=\"" + url + "Page=" + (currentPage + 1) + "\">下一页</a>&nbsp;";
                result += "<a href=\"" + url + "Page=" + pageCount + "\">尾页</a>";
            }
            else
            {
                result += "<font>下一页</font>&nbsp;<font>尾页</font>";
            }
            return result;
        }
        #endregion
    }
}
