/*
 * Hides a serial string inside a padded text file under the web application's bin folder, reads it
 * back, decrypts it into a license value, and hashes domain names into short tokens. SNCreate adds
 * seven random characters at fixed offsets, puts a random filler after each character, and writes
 * the result between a fixed 1600-character prefix and a random tail. SNRead undoes this by
 * offset. GetLicense calls SNRead, then decrypts the recovered hex with DES.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
namespace Lorvobex
{
    public class LorvobexSN
    {
        /// <summary>
        /// App-relative path that both the writer and the reader map with Server.MapPath. SNRead
        /// skips reading the file when this is empty.
        /// </summary>
        public static string SNfilePath = "/bin/Lorvobex.License.dll";
        public LorvobexSN()
        {
        }
        #region 生成SN 
        public static void SNCreate(string strSN)
        {
            try
            {
                string strReturnContent = "";
                string SNFrontContent = "";
                string SNBackContent = "";
                string SNEncryptContent = "";
                string SNString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-$-ABCDEFGHIJKLMNOPQRSTUVWXYZ耈椹渵煇厷虧黉脽麏糔\uE82A跍駜書袎翌蟚荈麚絒泅酅櫲αβγδεζηθικλμνξοπρωψχφυτσабвгдеёжзийклмнопрстуфхяюьыъщшчцㄅㄉˇˋㄓㄚㄞㄢㄣㄟㄛㄧㄗㄔㄐㄍㄊㄆㄇㄋㄎㄑㄕㄘㄨㄜㄠㄤㄡㄝㄩㄙㄖㄒㄏㄌㄈぁぃぅぇぉかきくけこさしすせそたちつってとゐなにぬねのはひふへほゎょゅゃもめむみまァィゥヴェォカヵキクケヰトテッツタチセスシニミムメモャュョフヒハネヘホヱABCDEFGHIJKLMNOPQRSTUVWXYZ-0123456789-$ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                char[] SNArray = SNString.ToCharArray();
                Random sessionidRand = new Random();

                // Each insert offset applies to the already grown string, so later offsets count
                // earlier inserts. Insert(35) needs 35 characters by then, so the input must have
                // at least 29, or the catch block reports SN_A01.
                strSN = strSN.Insert(1, SNArray[sessionidRand.Next(0, 35)].ToString());
                strSN = strSN.Insert(5, SNArray[sessionidRand.Next(0, 35)].ToString());
                strSN = strSN.Insert(8, SNArray[sessionidRand.Next(0, 35)].ToString());
                strSN = strSN.Insert(11, SNArray[sessionidRand.Next(0, 35)].ToString());
                strSN = strSN.Insert(17, SNArray[sessionidRand.Next(0, 35)].ToString());
                strSN = strSN.Insert(21, SNArray[sessionidRand.Next(0, 35)].ToString());
                strSN = strSN.Insert(35, SNArray[sessionidRand.Next(0, 35)].ToString());
                char[] charsN = strSN.ToCharArray();
                for (int i = 0; i < charsN.Length; i++)
                {
                    // Each serial character becomes four characters: itself, space, filler, space.
                    SNFrontContent = SNFrontContent + charsN[i].ToString() + " " + SNArray[sessionidRand.Next(0, 322)].ToString() + " ";
                }

                // Runs 800 times at two characters each, which gives the 1600 characters SNRead
                // skips.
                for (int i = 1; i < 801; i++)
                {
                    SNEncryptContent = SNEncryptContent + SNArray[sessionidRand.Next(0, 322)].ToString() + " ";
                }
                // The bound is drawn again on every check, so the tail stops at the first i that
                // is not below a fresh draw in 998..1587.
                for (int i = 1; i < sessionidRand.Next(998, 1588); i++)
                {
                    SNBackContent = SNBackContent + SNArray[sessionidRand.Next(0, 322)].ToString() + " ";
                }

                strReturnContent = SNEncryptContent + SNFrontContent + SNBackContent + "                  \r\n          \r\n    \r\n    \r\nvendor.example,作者：王五";

                System.IO.StreamWriter swWriter = null;
                // Passing false overwrites any existing file instead of appending.
                swWriter = new System.IO.StreamWriter(HttpContext.Current.Server.MapPath(SNfilePath), false, Encoding.GetEncoding("utf-8"));
                swWriter.Write(strReturnContent);
                swWriter.Flush();
                swWriter.Close();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("SN_A01" + "<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion
        #region 读SN
        public static string SNRead()
        {
            string ReadBuffer = "";
            try
            {
                string SNFrontContent = "";
                if (String.Compare(SNfilePath, "", false) != 0)
                {
                    System.IO.StreamReader srReader = null;
                    srReader = new System.IO.StreamReader(HttpContext.Current.Server.MapPath(SNfilePath), Encoding.GetEncoding("utf-8"));
                    SNFrontContent = srReader.ReadToEnd();
                    srReader.Close();
                }
                if (String.Compare(SNFrontContent, "", false) != 0)
                {
                    // Skips the 1600-character prefix and takes 60 four-character groups. The file
                    // must be at least 1840 characters long, or the swallowed exception leaves the
                    // result empty.
                    SNFrontContent = SNFrontContent.Substring(1600, 240);
                    // Removing spaces leaves serial and filler characters alternating. A serial
                    // containing a space would shift this alignment.
                    SNFrontContent = SNFrontContent.Replace(" ", "");
                    char[] charsN = SNFrontContent.ToCharArray();
                    for (int i = 0; i < charsN.Length; i++)
                    {
                        // Keeps even indexes only, which are the serial characters.
                        if ((i + 2) % 2 == 0)
                        {
                            ReadBuffer = ReadBuffer + charsN[i].ToString();
                        }
                    }
                    // Removes in descending order so that each offset is still unshifted. Example:
                    // "abcdef" with inserts at 1 and 5 becomes "aXbcdYef". Remove(5) then
                    // Remove(1) gives "abcdef" again.
                    ReadBuffer = ReadBuffer.Remove(35, 1);
                    ReadBuffer = ReadBuffer.Remove(21, 1);
                    ReadBuffer = ReadBuffer.Remove(17, 1);
                    ReadBuffer = ReadBuffer.Remove(11, 1);
                    ReadBuffer = ReadBuffer.Remove(8, 1);
                    ReadBuffer = ReadBuffer.Remove(5, 1);
                    ReadBuffer = ReadBuffer.Remove(1, 1);
                }


            }
            catch
            {
            }
            return ReadBuffer;
        }
        #endregion

        #region md5DomainCreate
        public static string DomainMD5(string mDomain)
        {
            string returnString = "";
            try
            {
                mDomain = mDomain.Trim();
                mDomain = mDomain.ToLower();
                mDomain = mDomain.Replace("www.", "");
                // The MD5 hex is 32 characters. Characters 8 to 23 are kept.
                mDomain = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(mDomain, "MD5").ToUpper().Substring(8, 16);
                mDomain = mDomain.ToLower();
                returnString = mDomain;
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("SN_C02" + "<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        #endregion
        #region 后台代码加密
        public static string GetLicense()
        {
            string ReadBuffer = "";
            try
            {
                string lic = SNRead();
                // Hyphens are dropped so that only hex pairs reach SNDecrypt.
                lic = lic.Replace("-", "");

                if (String.Compare(lic, "", false) != 0)
                {
                    // Any failure, such as an empty serial, bad hex or bad padding, is swallowed,
                    // and the caller gets an empty string.
                    ReadBuffer = SNDecrypt(lic, "CHANGEME");
                    ReadBuffer = ReadBuffer.ToLower();
                }
            }
            catch
            {
            }
            return ReadBuffer;

        }
        #endregion
        #region 解密
        private static string SNDecrypt(string pToDecrypt, string sKey)
        {
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
            byte[] inputByteArray =
            new byte[pToDecrypt.Length / 2];
            // Each pair of hex digits becomes one byte. An odd trailing digit is ignored.
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }

            // DES needs an 8-byte key, so sKey must encode to exactly eight ASCII bytes. The same
            // bytes also serve as the IV.
            des.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
            des.IV = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms,
             des.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);

            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Finishes the last block and strips the padding. With the default PKCS7 padding, a
            // wrong key or corrupt data throws here.
            cs.FlushFinalBlock();
            // Decodes with the system default encoding, not the UTF-8 used for the file.
            return System.Text.Encoding.Default.GetString(ms.ToArray());
        }
        #endregion
    }
}
