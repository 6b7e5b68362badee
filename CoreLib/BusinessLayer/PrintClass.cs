/*
 * Lays out a ticket as text lines first, then prints them to the default printer. Header lines
 * come from TableInfo and item lines from its BilleTable view, each padded to fixed columns by
 * Outils.MakePrintStr. The print handler only draws the prepared list from top to bottom.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using CoreLib.DataApiLayer.DataModel;

namespace CoreLib.BusinessLayer
{
    /// <summary>
    /// 打印小票到默认打印机
    /// </summary>
    public class PrintClass
    {
        /// <summary>
        /// 小票：标题，厅台、人数、服务员、操作员、时间，再逐行打印菜品、数量、单位、单价与备注；
        /// 退菜小票、催菜小票只打印ReturenedArticleID、UrgeArticleID那道菜
        /// </summary>
        public void PrintTicket(SystemModel sysmodel, string title)
        {
            TableInfo info = sysmodel.TableInfo;
            DataView rows = info.BilleTable;
            List<string> lines = new List<string>();
            lines.Add(title);
            lines.Add("大厅：" + info.HallName + "  桌号：" + info.TableName);
            lines.Add("人数：" + info.TableCount + "  服务员：" + info.Emp_Name);
            // The operator name is read from the first bill row, so an empty bill prints an empty
            // operator.
            lines.Add("操作员：" + (rows.Count > 0 ? rows[0]["User_Name"] : "") + "  时间：" + info.TableTime.ToString("yyyy-MM-dd HH:mm"));
            // The columns are 20, 8, 1, 4 and 9 wide, 42 in all, counted in GB2312 bytes, so each
            // Chinese character takes two.
            lines.Add(Outils.MakePrintStr("菜品", 20, "left") + Outils.MakePrintStr("数量", 8, "right") + " " + Outils.MakePrintStr("单位", 4, "left") + Outils.MakePrintStr("单价", 9, "right"));
            foreach (DataRowView row in rows)
            {
                int stockId = Convert.ToInt32(row["SaleCommandDetaille_StockID"]);
                // Every row with that dish ID is kept, so a dish ordered on two lines prints
                // twice; any other title prints all rows.
                if ((title == "退菜小票" && stockId != info.ReturenedArticleID) || (title == "催菜小票" && stockId != info.UrgeArticleID))
                    continue;
                // The quantity drops trailing zeros, so 2.50 prints as 2.5 and 3 as 3; the price
                // always has two decimals, so 12 prints as 12.00.
                lines.Add(Outils.MakePrintStr(row["Stock_Name"].ToString(), 20, "left") + Outils.MakePrintStr(Convert.ToDouble(row["SaleCommandDetaille_Qte"]).ToString("0.##"), 8, "right")
                    + " " + Outils.MakePrintStr(row["Stock_Unit"].ToString(), 4, "left") + Outils.MakePrintStr(Convert.ToDouble(row["SaleCommandDetaille_Price"]).ToString("0.00"), 9, "right"));
                // The note and the delete note are joined with a space and trimmed; DBNull becomes
                // an empty string, so a note row appears only when either value has text.
                string note = (row["SaleCommandDetaille_Note"] + " " + row["SaleCommandDetaille_DeleteNote"]).Trim();
                if (note != "")
                    lines.Add("  备注：" + note);
            }

            PrintDocument doc = new PrintDocument();
            // The handler never sets HasMorePages, so all lines go on a single page.
            doc.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                // A monospaced font keeps the space-padded columns lined up.
                using (Font font = new Font("WenQuanYi Zen Hei Mono", 10))
                {
                    float y = e.MarginBounds.Top;
                    foreach (string line in lines)
                    {
                        e.Graphics.DrawString(line, font, Brushes.Black, e.MarginBounds.Left, y);
                        // Each line moves down by one font height, starting at the top margin.
                        y += font.GetHeight(e.Graphics);
                    }
                }
            };
            // Print runs synchronously and raises PrintPage before it returns.
            doc.Print();
        }
    }
}
