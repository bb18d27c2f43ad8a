/*
 * Runs when installation finishes: removes the installer's own files, writes a serial-number file,
 * then unloads the application so the installer pages stop answering. Page_Load deletes the
 * installer assembly, the root Default.aspx and the whole /Install/ folder, then calls SNCreate.
 * SNCreate takes a serial from SNGet, which combines DomainGet (a slice of an MD5 of the request
 * host), DkeyEN (an eight-digit date) and SNEncrypt (DES of that slice keyed by the date). It
 * interleaves further characters and splits the result into eight hyphenated groups. SNCreate then
 * buries the serial among random filler and writes it as text to the given path. Each helper
 * writes its own code and ends the response on error, which stops every later step.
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
using System.IO;
using System.Security.Cryptography;

namespace Lorvobex.Group.Install
{
    public partial class Install_succeed : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Each delete helper skips a path that does not exist, so a repeated run does not fail
            // on these lines.
            FileDelete("/bin/Lorvobex.Group.Install.dll");
            FileDelete("/Default.aspx");
            // The recursive delete also removes this page and the sqlscript folder under
            // /Install/.
            FolderDelete("/Install/");
            // "tgroup" is padded to eight characters inside SNGet; the output is a UTF-8 text file
            // written to the .dll path.
            SNCreate("tgroup","/bin/Lorvobex.Groupt.dll");
            //页面发送完毕后再卸载应用程序，安装程序的页面随即失效
            ((HttpWorkerRequest)((IServiceProvider)Context).GetService(typeof(HttpWorkerRequest))).SetEndOfSendNotification(delegate { HttpRuntime.UnloadAppDomain(); }, null);
        }

        #region FileDelete
        /// <summary>
        /// Maps the virtual path and deletes the file only if it exists; an error writes CF_A03 and
        /// ends the response.
        /// </summary>
        private static void FileDelete(string FileUrl)
        {
            try
            {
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
        #region FolderDelete
        /// <summary>
        /// The true argument removes all contents too; an error writes CF_A05 and ends the
        /// response.
        /// </summary>
        private static void FolderDelete(string dir)
        {
            try
            {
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

        #region DomainGet()域名001
        /// <summary>
        /// CF_A04、玩转点点通域名摘要
        /// </summary>
        /// <returns>string</returns>
        public static string DomainGet()
        {
            string SiteS = "";
            try
            {
                SiteS = HttpContext.Current.Request.Url.Host.ToString();
                SiteS = SiteS.Replace("www.", "");
                SiteS = SiteS.ToLower();
                // Characters 8 to 23 of the 32-character uppercase digest are kept, giving 16 hex
                // characters, then lowercased.
                SiteS = (System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(SiteS, "MD5")).ToUpper().Substring(8, 16);
                SiteS = SiteS.ToLower();
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("SNT_A01<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return SiteS;
        }
        #endregion

        #region DkeyEN()试用期
        /// <summary>
        /// CF_A05、(试用期)日期格式化(yyyyMMdd)
        /// </summary>
        /// <returns></returns>
        public static string DkeyEN(DateTime dt)
        {
            string AS = "";
            try
            {
                // Month and day are padded to two digits, so a four-digit year always yields eight
                // digits.
                AS += dt.Year;
                AS += dt.Month.ToString().PadLeft(2, '0');
                AS += dt.Day.ToString().PadLeft(2, '0');
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("SNT_A02<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return AS;
        }
        #endregion

        #region SNEncrypt序列号
        /// <summary>
        /// SNf_A06、序列号生成02
        /// </summary>
        /// <param name="pToEncrypt"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static string SNEncrypt(string pToEncrypt, string sKey)
        {
            string Substr = "";
            try
            {
                // Only the first eight characters are used, as both DES key and IV; a shorter key
                // throws and ends the response with SNT_A03.
                sKey = sKey.Substring(0, 8);
                System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
                des.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                des.IV = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                // The 16-character digest from DomainGet is two DES blocks; the default PKCS7
                // padding adds a third, so 24 bytes come out.
                Byte[] inputByteArray = System.Text.Encoding.Default.GetBytes(pToEncrypt);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                System.Text.StringBuilder ret = new System.Text.StringBuilder();
                foreach (byte b in ms.ToArray())
                {
                    // Each byte becomes two uppercase hex digits, so the 24 bytes give 48
                    // characters.
                    ret.AppendFormat("{0:X2}", b);
                }
                ret.ToString();
                Substr = ret.ToString();
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("SNT_A03<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return Substr;
        }
        #endregion

        #region SNGet()序列号
        /// <summary>
        /// SNf_A01、序列号生成01
        /// </summary>
        /// <param name="mpName">模块编号</param>
        /// <returns>string</returns>
        public static string SNGet(string mpName)
        {
            string SNresutlt = "";
            try
            {
                //####玩转点点通序列号算法####//
                string Dkey = DomainGet();
                //KEY 标准时间加839天
                DateTime myDatetime = System.DateTime.Now;
                // The key date is today plus 839 days, written as eight digits by DkeyEN.
                string Dkeyz = DkeyEN(Convert.ToDateTime(myDatetime.AddDays(839)));
                //模块名称 不足8位补“0”
                string myName = mpName.PadRight(8, '0');
                SNresutlt = SNEncrypt(Dkey, Dkeyz);
                string intStr = "2,9,18,22,27,30,33,37,41,45,47,49,53,56,59,63";
                string[] Strs = intStr.Split(',');
                // The 8 date digits followed by the 8 name characters give the 16 characters to
                // insert.
                string SNintstr = Dkeyz + myName;
                char[] SNintchar = SNintstr.ToCharArray();
                for (int j = 0; j < SNintchar.Length; j++)
                {
                    // Each insert shifts the text after it and the listed positions already count
                    // earlier inserts, so 48 cipher characters plus 16 give 64, the last landing
                    // at the very end.
                    SNresutlt = SNresutlt.Insert(Convert.ToInt32(Strs[j].ToString()), SNintchar[j].ToString());
                }
                string SNtostr = SNresutlt;
                // Eight groups of eight joined by hyphens, 71 characters in all.
                SNtostr = SNtostr.Substring(0, 8) + "-" + SNtostr.Substring(8, 8) + "-" + SNtostr.Substring(16, 8) + "-" + SNtostr.Substring(24, 8) + "-" + SNtostr.Substring(32, 8) + "-" + SNtostr.Substring(40, 8) + "-" + SNtostr.Substring(48, 8) + "-" + SNtostr.Substring(56, 8);
                SNtostr = SNtostr.ToUpper();
                SNresutlt = SNtostr;
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("SNT_A04<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
            return SNresutlt;
        }
        #endregion

        #region SNCreate()
        /// <summary>
        /// 六、认证
        /// </summary>
        /// <param name="mpName"></param>
        /// <param name="SnfilePath"></param>
        private static void SNCreate(string mpName,string SnfilePath)
        {
            try
            {
                string SNresutlt = SNGet(mpName);
                string pstr = "";
                string sfile = SnfilePath;
                string tostrstr = "";
                string fstrstr = "";
                string fenfin = "";
                //随机数
                Random rd = new Random();

                //标准ASSIC(0-9,A-Z,-)不用“ ”
                string assiCvalue = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-$-ABCDEFGHIJKLMNOPQRSTUVWXYZ耈椹渵煇厷虧黉脽麏糔\uE82A跍駜書袎翌蟚荈麚絒泅酅櫲αβγδεζηθικλμνξοπρωψχφυτσабвгдеёжзийклмнопрстуфхяюьыъщшчцㄅㄉˇˋㄓㄚㄞㄢㄣㄟㄛㄧㄗㄔㄐㄍㄊㄆㄇㄋㄎㄑㄕㄘㄨㄜㄠㄤㄡㄝㄩㄙㄖㄒㄏㄌㄈぁぃぅぇぉかきくけこさしすせそたちつってとゐなにぬねのはひふへほゎょゅゃもめむみまァィゥヴェォカヵキクケヰトテッツタチセスシニミムメモャュョフヒハネヘホヱABCDEFGHIJKLMNOPQRSTUVWXYZ-0123456789-$ABCDEFGHIJKLMNOPQRSTUVWXYZ";

                char[] assiCchar = assiCvalue.ToCharArray();
                // Nine characters from indices 0 to 34 of the table go in at fixed positions that
                // count earlier inserts, taking the serial to 80 characters.
                SNresutlt = SNresutlt.Insert(1, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(5, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(8, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(11, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(17, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(21, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(35, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(41, assiCchar[rd.Next(0, 35)].ToString());
                SNresutlt = SNresutlt.Insert(51, assiCchar[rd.Next(0, 35)].ToString());
                char[] resultCha = SNresutlt.ToCharArray();

                for (int j = 0; j < resultCha.Length; j++)
                {
                    // Each serial character is followed by a space, a random table character from
                    // indices 0 to 321 and another space, so serial characters sit at every fourth
                    // place in this block.
                    tostrstr = tostrstr + resultCha[j].ToString() + " " + assiCchar[rd.Next(0, 322)].ToString() + " ";
                }
                // Exactly 800 random characters, each followed by a space, so the serial block
                // always begins 1600 characters into the file.
                for (int j = 1; j < 801; j++)
                {
                    fstrstr = fstrstr + assiCchar[rd.Next(0, 322)].ToString() + " ";
                }
                // The bound is redrawn on each pass, so the loop stops at the first j not below a
                // fresh draw between 998 and 1587, and the trailing filler's length is random.
                for (int j = 1; j < rd.Next(998, 1588); j++)
                {
                    fenfin = fenfin + assiCchar[rd.Next(0, 322)].ToString() + " ";
                }
                // Leading filler, serial block, trailing filler, then a fixed tail of spaces, line
                // breaks and a text line.
                pstr = fstrstr + tostrstr + fenfin + "                  " + "\r\n" + "          " + "\r\n" + "    " + "\r\n" + "    " + "\r\n" + "Lorvobex.example,作者：李明";
                //写入序列号
                StreamWriter myFile = null;
                // The false argument overwrites any existing file.
                myFile = new StreamWriter(HttpContext.Current.Server.MapPath(sfile), false, System.Text.Encoding.GetEncoding("utf-8"));
                myFile.Write(pstr);
                myFile.Flush();
                myFile.Close();
            }
            catch (Exception myerr)
            {
                HttpContext.Current.Response.Write("SNT_B01<br/>" + myerr.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

    }
}
