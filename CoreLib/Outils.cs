/*
 * Pads or cuts text to a fixed printed width for ticket columns, charging each character its
 * GB2312 byte count. For example, "红烧肉" at width 5 keeps two characters (4 bytes) and adds one
 * space.
 */
using System.Text;

namespace CoreLib
{
    public static class Outils
    {
        /// <summary>
        /// 生成定宽字段：宽度按GB2312字节计（汉字占2位），过长截断，不足用空格补齐；
        /// align为"right"时右对齐，否则左对齐
        /// </summary>
        public static string MakePrintStr(string text, int width, string align)
        {
            StringBuilder sb = new StringBuilder();
            int used = 0;
            foreach (char c in text)
            {
                int w = TxtTooler.Gb2312.GetByteCount(c.ToString());
                if (used + w > width)
                    break;
                sb.Append(c);
                used += w;
            }
            string pad = new string(' ', width - used);
            return align == "right" ? pad + sb : sb + pad;
        }
    }
}
