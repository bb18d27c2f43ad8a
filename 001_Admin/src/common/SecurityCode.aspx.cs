/*
 * Serves a five-character captcha image. Page_Load asks GenCode for the characters.
 * CreateCheckCodeImage stores them lower-cased in a vCode cookie that expires one day later, then
 * draws them over noise lines and dots on a 110×30 bitmap. White is then made transparent by
 * MakeTransparentGif, and the result is written out as a GIF.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace Lorvobex.Group
{
    /// <summary>
    /// 验证码
    /// </summary>
    public partial class common_SecurityCode : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CreateCheckCodeImage(GenCode(5));
        }

        /// <summary> 
        /// 生成CheckCode 
        /// </summary> 
        private string GenCode(int num)
        {
            //验证码可以显示的字符集合 
            string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            char[] pattern = chars.ToCharArray();

            string tmp = "";

            // Each character comes from one cryptographic random byte taken modulo 36; for
            // example, byte 40 gives index 4, which is 'e'.
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] rb = new byte[1];

            for (int i = 0; i < num; i++)
            {
                rng.GetBytes(rb);
                tmp += (chars.Substring(rb[0] % chars.Length, 1));
            }
            return tmp;
        }

        /// <summary> 
        /// 创建验证码的图片 
        /// </summary> 
        /// <param name="checkCode">生成的验证码</param> 
        private void CreateCheckCodeImage(string checkCode)
        {
            // A blank code gives no cookie and no image.
            if (checkCode.Trim() == "" || checkCode == null) return;

            //输出验证码到客户端cookie
            HttpCookie c = new HttpCookie("vCode");
            c.Value = checkCode.ToLower();
            c.Expires = DateTime.Now.AddDays(1.0);
            HttpContext.Current.Response.Cookies.Add(c);



            Random intRandom = new Random();
            int intWidth = 110;

            Bitmap oBitmap = new Bitmap(intWidth, 30);
            Graphics g = Graphics.FromImage(oBitmap);
            g.Clear(Color.White);


            //生成干扰线
            int i, r, x, y;
            // The variable named y serves as each line's second x coordinate, while r and w are
            // the two y coordinates, so every line lies inside the 110×30 area.
            for (i = 0; i < 6; i++)
            {
                x = intRandom.Next(oBitmap.Width);
                y = intRandom.Next(oBitmap.Width);
                r = intRandom.Next(oBitmap.Height);
                int w = intRandom.Next(oBitmap.Height);
                g.DrawLine(new Pen(Color.Silver), x, r, y, w);
            }

            //可用颜色种类
            Color[] color = { Color.Red, Color.Green, Color.Blue, Color.Black, Color.Orange };
            //可用字体种类
            string[] font = { "Arial", "Helvetica", "Times New Roman", "Times", "Georgia" };


            //生成干扰点
            int x1, y1;
            for (i = 0; i < 9; i++)
            {
                x1 = intRandom.Next(oBitmap.Width);
                y1 = intRandom.Next(oBitmap.Height);
                g.DrawRectangle(new Pen(Color.LightGray, 0), x1, y1, 1, 1);
            }

            //生成验证码字符
            int cindex, findex;
            for (i = 0; i < checkCode.Length; i++)
            {
                // cindex can pick any of the five colours, but findex, from Next(4), only picks
                // among the first four font names.
                cindex = intRandom.Next(5);
                findex = intRandom.Next(4);
                Font f = new System.Drawing.Font(font[findex], 14, System.Drawing.FontStyle.Bold);
                Brush b = new System.Drawing.SolidBrush(color[cindex]);
                // Characters sit 18 pixels apart starting at x = 10, and every second one is
                // raised from y 4 to y 2. For example, the fifth character (i = 4) is drawn at x
                // 82, y 4.
                int f1 = 4;

                if ((i + 1) % 2 == 0)
                {
                    f1 = 2;
                }

                g.DrawString(checkCode.Substring(i, 1), f, b, 10 + (i * 18), f1);
            }


            //画一个边框 边框颜色为白色
            g.DrawRectangle(new Pen(Color.White, 0), 0, 0, oBitmap.Width - 1, oBitmap.Height - 1);
            oBitmap = MakeTransparentGif(oBitmap, System.Drawing.Color.White);

            ///////////////////////////////////////输出图片///////////////////////////////////////
            //直接输出显示文件
            System.IO.MemoryStream Stream = new System.IO.MemoryStream();
            // The GIF is encoded into memory first so it can be sent with a single BinaryWrite
            // after the content is cleared.
            oBitmap.Save(Stream, ImageFormat.Gif);
            HttpContext.Current.Response.ClearContent();
            HttpContext.Current.Response.ContentType = "image/gif";
            HttpContext.Current.Response.BinaryWrite(Stream.ToArray());


            g.Dispose();
            oBitmap.Dispose();
        }


        //生成透明图片
        public Bitmap MakeTransparentGif(Bitmap bitmap, Color color)
        {
            // Re-encodes the bitmap as a GIF and patches its bytes directly. It finds the global
            // colour table entry equal to the given colour. It then sets the transparency flag and
            // index in each Graphic Control Extension and builds a new Bitmap from the patched
            // stream.
            byte removedColorRed;
            byte removedColorBlue;
            byte removedColorGreen;
            byte paletteIndex;
            int i;
            int count;
            removedColorRed = color.R;
            removedColorGreen = color.G;
            removedColorBlue = color.B;
            MemoryStream inMemoryStream = new MemoryStream();
            bitmap.Save(inMemoryStream, ImageFormat.Gif);
            MemoryStream outMemoryStream = new MemoryStream((int)inMemoryStream.Length);
            byte[] buf = new byte[256];
            paletteIndex = 0;
            inMemoryStream.Seek(0, SeekOrigin.Begin);
            // The first 13 bytes are the GIF header and the logical screen descriptor, and they
            // must begin with the signature letters "GIF".
            i = inMemoryStream.Read(buf, 0, 13);
            if (buf[0] != 0x47 || buf[1] != 0x49 || buf[2] != 0x46)	// Not valid GIF file
            {
                return null;
            }
            outMemoryStream.Write(buf, 0, 13);
            count = 0;
            // Byte 10's 0x80 bit marks a global colour table, and its low three bits n give the
            // size as 2^(n+1). Only a 256-entry table (n = 7) is scanned; any other size sets
            // count to 0, and no entry is compared.
            if ((buf[10] & 0x80) > 0)
            {
                count = 1 << ((buf[10] & 7) + 1) == 256 ? 256 : 0;
            }
            while (count > 0)
            {
                inMemoryStream.Read(buf, 0, 3);
                if (buf[0] == removedColorRed && buf[1] == removedColorGreen && buf[2] == removedColorBlue)
                {
                    // 256 - count turns the countdown into the entry's position: count 256 is
                    // entry 0 and count 1 is entry 255. A later match overwrites an earlier one.
                    paletteIndex = (byte)(256 - count);
                }
                outMemoryStream.Write(buf, 0, 3);
                count--;
            }
            bool isgce = false;
            while (true)
            {
                inMemoryStream.Read(buf, 0, 1);
                outMemoryStream.Write(buf, 0, 1);
                if (buf[0] != 0x21) break; // No more extension blocks
                inMemoryStream.Read(buf, 0, 1);
                outMemoryStream.Write(buf, 0, 1);
                // Label 0xF9 marks a Graphic Control Extension, whose 4-byte data block holds the
                // flags in byte 0 and the transparent colour index in byte 3.
                isgce = (buf[0] == 0xf9);
                while (true) // Transversal of all blocs
                {
                    inMemoryStream.Read(buf, 0, 1);
                    outMemoryStream.Write(buf, 0, 1);
                    if (buf[0] == 0) break; // Blocs ended?
                    i = buf[0];
                    if (inMemoryStream.Read(buf, 0, i) != i) return null;
                    if (isgce && i == 4)
                    {
                        // Setting bit 0 tells decoders that the transparent index is in use.
                        buf[0] |= 0x1;
                        buf[3] = paletteIndex;
                    }
                    outMemoryStream.Write(buf, 0, i);
                }
            }
            // Copy the rest of the file
            while (i > 0)
            {
                i = inMemoryStream.Read(buf, 0, 1);
                outMemoryStream.Write(buf, 0, 1);
            }
            inMemoryStream.Close();
            outMemoryStream.Flush();
            return new Bitmap(outMemoryStream);
        }








    }
}
