/*
 * Reads and writes whole text files in GB2312. Writing puts CRLF after every line, including the
 * last, and replaces any existing file. Outils uses Gb2312 to measure print widths.
 */
using System.IO;
using System.Text;

namespace CoreLib
{
    /// <summary>
    /// 点菜宝基站的文本文件：GB2312编码，每行以CRLF结束
    /// </summary>
    public static class TxtTooler
    {
        public static readonly Encoding Gb2312 = Encoding.GetEncoding("GB2312");

        public static void WriteToTxtFile(string path, string[] lines)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string line in lines)
                sb.Append(line).Append("\r\n");
            File.WriteAllText(path, sb.ToString(), Gb2312);
        }

        public static string ReadFromTxtFile(string path)
        {
            return File.ReadAllText(path, Gb2312);
        }
    }
}
