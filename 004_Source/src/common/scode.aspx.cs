/*
 * Generates a five-character captcha, stores it lowercased in Session["vCode"], where the comment
 * and registration pages read it, and returns it as a GIF image. Characters are picked with a
 * cryptographic random generator, while the noise lines, dots, colours, fonts and offsets use
 * System.Random. After drawing, the GIF bytes are rewritten so white becomes transparent. The
 * result is written to the response as image/gif.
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
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace Lorvobex.Blog
{
    public class common_scode : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CreateCheckCodeImage(GenCode(5));
        }

        /// <summary>
        /// Each character takes four random bytes as a UInt32 and uses the remainder modulo the
        /// alphabet length as an index. For example, a value of 40 leaves 4 and picks "e".
        /// </summary>
        private string GenCode(int num)
        {
            string str = "abcdefghijklmnopqrstuvwxyz0123456789";
            char[] arr = str.ToCharArray();
            string code = "";
            byte[] bytes = new byte[4];
            using (RNGCryptoServiceProvider ran = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < num; i++)
                {
                    ran.GetBytes(bytes);
                    code += str.Substring((int)(BitConverter.ToUInt32(bytes, 0) % (uint)str.Length), 1);
                }
            }
            return code;
        }

        private void CreateCheckCodeImage(string checkCode)
        {
            // A blank code returns early, so no image is written and the session value is left as
            // it was.
            if (checkCode.Trim() == "" || checkCode == null)
            {
                return;
            }
            Session["vCode"] = checkCode.ToLower();
            Random random = new Random();
            Color[] colors = { Color.Red, Color.Green, Color.Blue, Color.Black, Color.Orange };
            string[] fonts = { "Arial", "Helvetica", "Times New Roman", "Times", "Georgia" };
            int width = 110;
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(width, 30);
            Graphics g = Graphics.FromImage(image);
            g.Clear(Color.White);
            // Draws six lines between random points on the 110×30 canvas, each in one of the five
            // colours.
            for (int i = 0; i < 6; i++)
            {
                int pp = random.Next(5);
                int x1 = random.Next(image.Width);//起点x坐标
                int x2 = random.Next(image.Width);//终点x坐标
                int y1 = random.Next(image.Height);//起点y坐标
                int y2 = random.Next(image.Height);//终点y坐标
                g.DrawLine(new Pen(colors[pp]), x1, y1, x2, y2);//画线
            }

            // Draws nine light-grey 1×1 rectangles at random points as speckle noise.
            for (int i = 0; i < 9; i++)
            {
                int x = random.Next(image.Width);
                int y = random.Next(image.Height);
                g.DrawRectangle(new Pen(Color.LightGray, 0), x, y, 1, 1);
            }
            for (int i = 0; i < checkCode.Length; i++)
            {
                // findex comes from Next(4), so only the first four fonts in the array are ever
                // chosen.
                int cindex = random.Next(5), findex = random.Next(4);
                Font f = new System.Drawing.Font(fonts[findex], 14, System.Drawing.FontStyle.Bold);
                Brush b = new System.Drawing.SolidBrush(colors[cindex]);
                // Characters sit 18 pixels apart starting at x=10, so the fifth starts at 82. The
                // second and fourth characters are drawn at y 2 and the others at y 4.
                int ii = 4;
                if ((i + 1) % 2 == 0)//控制验证码不在同一高度
                {
                    ii = 2;
                }
                g.DrawString(checkCode.Substring(i, 1), f, b, 10 + (i * 18), ii);
            }

            // The white border makes the edge pixels the same colour that the next step turns
            // transparent.
            g.DrawRectangle(new Pen(Color.White, 0), 0, 0, image.Width - 1, image.Height - 1);
            // If the GIF header check fails, MakeTransparentGif returns null and the Save on the
            // next lines throws.
            image = MakeTransparentGif(image, Color.White);
            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
            HttpContext.Current.Response.ClearContent();
            HttpContext.Current.Response.ContentType = "image/gif";
            HttpContext.Current.Response.BinaryWrite(ms.ToArray());
            g.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// Makes one colour transparent by editing the encoded GIF bytes. It copies the 13-byte
        /// header, scans a 256-entry global colour table for the given RGB, and then copies
        /// extension blocks. In each Graphic Control Extension it sets the transparency flag and
        /// the transparent colour index. The edited bytes are loaded back as a new Bitmap. It
        /// returns null if the data does not start with "GIF" or an extension sub-block is shorter
        /// than its length byte says.
        /// </summary>
        public Bitmap MakeTransparentGif(Bitmap bitmap, Color color)
        {
            Byte[] buffer = new byte[256];
            Byte newIndex = 0;
            Byte red = color.R;
            Byte green = color.G;
            Byte blue = color.B;

            MemoryStream src = new MemoryStream();
            bitmap.Save(src, ImageFormat.Gif);
            MemoryStream dest = new MemoryStream((int)src.Length);
            int count = 0;

            // 检查文件头
            src.Seek(0, SeekOrigin.Begin);
            count = src.Read(buffer, 0, 13);
            if (buffer[0] != (byte)'G' || buffer[1] != (byte)'I' || buffer[2] != (byte)'F')
            {
                return null;
            }
            dest.Write(buffer, 0, 13);
            int i = 0;
            // Bit 0x80 of the packed byte at offset 10 marks a global colour table, whose size is
            // 2^(low three bits + 1). Only a size of 256 starts the scan; any other size leaves i
            // at 0 and skips the loop.
            if ((buffer[10] & 0x80) > 0)
            {
                i = 1 << ((buffer[10] & 0x7) + 1) == 256 ? 256 : 0;
            }
            while (i != 0)
            {
                src.Read(buffer, 0, 3);
                if (buffer[0] == red && buffer[1] == green && buffer[2] == blue)
                {
                    // i counts down from 256, so 256-i is the index of the triple just read; for
                    // example, the fourth triple is read at i=253 and gives index 3. If the colour
                    // appears more than once, the last match wins.
                    newIndex = (Byte)(256 - i);
                }
                dest.Write(buffer, 0, 3);
                i--;
            }
            bool is89a = false;
            while (true)
            {
                src.Read(buffer, 0, 1);
                dest.Write(buffer, 0, 1);
                // 0x21 starts an extension block. The next byte is its label, and 0xF9 marks a
                // Graphic Control Extension.
                if (buffer[0] == 0x21)
                {
                    src.Read(buffer, 0, 1);
                    dest.Write(buffer, 0, 1);
                    is89a = (buffer[0] == 0xf9);
                    while (true)
                    {
                        src.Read(buffer, 0, 1);
                        dest.Write(buffer, 0, 1);
                        // Extension data is a chain of sub-blocks, each prefixed by its length,
                        // ending with a zero-length block.
                        if (buffer[0] == 0x0)
                        {
                            break;
                        }
                        count = (int)buffer[0];
                        if (src.Read(buffer, 0, count) != count)
                        {
                            return null;
                        }
                        if (is89a && count == 4)
                        {
                            // In the 4-byte control block, bit 0 of the first byte is the
                            // transparency flag and the fourth byte is the transparent colour
                            // index.
                            buffer[0] |= 0x01;
                            buffer[3] = newIndex;
                        }
                        dest.Write(buffer, 0, count);
                    }
                }
                else
                {
                    // Any other introducer leads to copying the rest of the stream one byte at a
                    // time until Read returns 0, which ends the scan.
                    while (count > 0)
                    {
                        count = src.Read(buffer, 0, 1);
                        dest.Write(buffer, 0, 1);
                    }
                    break;
                }
            }
            src.Close();
            dest.Flush();
            return new Bitmap(dest);

        } 

    }
}
