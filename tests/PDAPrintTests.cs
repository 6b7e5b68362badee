/*
 * Tests the PDAMonitor window on a seeded kirin_res database. It covers the toolbar, tray icon and
 * close prompt, starting and stopping the base station process, printing the tickets dropped into
 * the PDAPrint folder to the CUPS-PDF printer, and writing the base station's fixed-width GB2312
 * files. The fixture seeds the database once for the class, and each test gets a fresh, shown
 * window. Tests drive that window through toolbar captions, private handlers invoked by reflection
 * and message boxes answered by Dialogs. Until pumps window messages so that the station's
 * messages can arrive, and Printer waits for the PDF a print produces and returns its text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CoreLib;
using CoreLib.BusinessLayer;
using CoreLib.DataApiLayer.DataModel;
using PDAPrint;
using Xunit;

namespace Tests
{
    /// <summary>A kirin_res with halls, tables, dishes, classes, notes and a user, and PDAMonitor on it.</summary>
    public class PDAPrintFixture : IDisposable
    {
        /// <summary>
        /// WX/TXT beside the test executable holds T1.txt, R1.txt and the table files that sync
        /// writes.
        /// </summary>
        public static readonly string Txt = Path.Combine(Application.StartupPath, "WX", "TXT");

        public PDAPrintFixture()
        {
            // This runs once per test class, so every test here shares these rows; tests that need
            // orders clear those tables themselves.
            Db.Reset();
            Db.Exec("insert into user (User_Code, User_Name, User_Pwd) values (@p0, @p1, @p2)", "0001", "张三", "123");
            Db.Exec("insert into hall (Hall_Code, Hall_Name) values (@p0, @p1), (@p2, @p3)", "01", "大厅", "02", "包间");
            // Tables 101 and 102 are in hall 1 and table 201 is in hall 2, with hall ids following
            // insert order after the truncate.
            Db.Exec("insert into `table` (Table_Code, Table_HallID) values (@p0, @p1), (@p2, @p1), (@p3, @p4)", "101", 1, "102", "201", 2);
            Db.Exec("insert into emp (Emp_Code, Emp_Name) values (@p0, @p1)", "08", "李四");
            Db.Exec("insert into stockclass (StockClass_Code, StockClass_Name) values (@p0, @p1), (@p2, @p3)", "1", "热菜", "A2", "凉菜");
            // Stock 1 has a numeric code and is in class 1. Stock 2 has a lettered code, a
            // fractional price and is in class 2, so sync exercises both kinds of code conversion.
            Db.Exec("insert into stock (Stock_Code, Stock_Name, Stock_SalePrice, Stock_Unit, Stock_StockClassID, Stock_Pinyin)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5), (@p6, @p7, @p8, @p9, @p10, @p11)", "12", "宫保鸡丁", 28, "份", 1, "gbjd", "B3", "拍黄瓜", 12.5, "盘", 2, "phg");
            Db.Exec("insert into deletenote (DeleteNote_Text) values (@p0), (@p1)", "上错菜", "客人不要");
            Db.Exec("insert into message (Message_Msg) values (@p0), (@p1)", "不要辣", "多放葱");
            // This folder is relative to the current directory; tickets wait there for the print
            // monitor.
            Directory.CreateDirectory("PDAPrint");
            Directory.CreateDirectory(Txt);
        }

        public void Dispose()
        {
        }
    }

    public class PDAPrintTests : IClassFixture<PDAPrintFixture>, IDisposable
    {
        protected readonly PDAMonitor form = new PDAMonitor();

        public PDAPrintTests()
        {
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        protected ToolStripItem Button(string caption)
        {
            // The window must hold exactly one tool strip with one item per caption, otherwise
            // Single throws.
            ToolStrip strip = form.Controls.OfType<ToolStrip>().Single();
            return strip.Items.Cast<ToolStripItem>().Single(i => i.Text == caption);
        }

        /// <summary>Runs the print monitor's timer once.</summary>
        protected void Tick()
        {
            // The timer's handler is called directly, so a test decides exactly when one pass
            // runs.
            Priv.Call(form, "PrintTime_Tick", form, EventArgs.Empty);
        }

        string Status()
        {
            return Priv.Get<Control>(form, "DCBStatus").Text;
        }

        /// <summary>Lets the window take its messages until the condition holds.</summary>
        static void Until(Func<bool> condition)
        {
            // This makes up to 100 rounds of 100 ms, about ten seconds, handling window messages
            // between checks; the final assert fails if time ran out.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        /// <summary>The base station's processes: WX\wx.exe, as PDAMonitor finds them.</summary>
        static Process[] Wx()
        {
            return Process.GetProcessesByName("wx");
        }

        void StartStation()
        {
            Button("启动点菜宝").PerformClick();
            // The test waits, while handling window messages, for the status the window shows once
            // the station is up.
            Until(() => Status() == "点菜宝程序启动成功。");
        }

        [Fact]
        public void WindowStartsWithItsToolBarAndMonitor()
        {
            foreach (string caption in new[] { "最小化到托盘", "同步点菜宝数据", "启动点菜宝", "关闭" })
                Assert.NotNull(Button(caption).Image);
            // The print timer runs from the start, and the print count begins at zero.
            Assert.True(Priv.Get<System.Windows.Forms.Timer>(form, "PrintTime").Enabled);
            Assert.Equal("0", Priv.Get<Label>(form, "PrintTimesLabel").Text);
        }

        [Fact]
        public void StationStartsStopsAndRegistersAgain()
        {
            StartStation();
            Assert.NotEmpty(Wx());
            Button("停止点菜宝").PerformClick();
            // The stop status is set at once, while the process itself may take a moment to end.
            Assert.Equal("点菜宝退出成功。", Status());
            Until(() => Wx().Length == 0);

            // Started again, its announcement registers it and does not replay the last command.
            string r1 = Path.Combine(PDAPrintFixture.Txt, "R1.txt");
            // A command is left in T1.txt and R1.txt is absent. If the new station's announcement
            // were handled as a relay, a reply would appear in R1.txt.
            File.WriteAllText(Path.Combine(PDAPrintFixture.Txt, "T1.txt"), "DL  0001\r\n", TxtTooler.Gb2312);
            File.Delete(r1);
            StartStation();
            Assert.False(File.Exists(r1));
            Button("停止点菜宝").PerformClick();
        }

        [Fact]
        public void TrayHidesTheWindowUntilTheIconIsDoubleClicked()
        {
            NotifyIcon icon = Priv.Get<NotifyIcon>(form, "notifyIcon1");
            Button("最小化到托盘").PerformClick();
            Assert.False(form.Visible);
            Assert.True(icon.Visible);

            // NotifyIcon has no public way to raise a double click, so its protected
            // OnMouseDoubleClick is called.
            Priv.Call(icon, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.True(form.Visible);
            Assert.False(icon.Visible);
        }

        [Fact]
        public void CloseAsksFirstAndEndsTheStation()
        {
            StartStation();
            string[] ask = { "您确认要关闭？关闭后程序将无法打印PDA端发送过来的任何文档。" };
            // Answering Cancel must keep the window open and the station running.
            Assert.Equal(ask, Dialogs.Answer(DialogResult.Cancel, () => Button("关闭").PerformClick()));
            Assert.True(form.Visible);
            Assert.NotEmpty(Wx());

            Assert.Equal(ask, Dialogs.Answer(DialogResult.OK, () => Button("关闭").PerformClick()));
            // Application.Exit queued a quit message: it is taken here, so that it ends no later test's dialog.
            Application.DoEvents();
            Assert.True(form.IsDisposed);
            Until(() => Wx().Length == 0);
        }

        [Fact]
        public void PrintMonitorPrintsDroppedTickets()
        {
            // Earlier orders are cleared, so the max id read next belongs to this command.
            Db.Exec("delete from salecommand");
            Db.Exec("delete from salecommanddetaille");
            ClassFactory.MainFormDbLogicHelper.AddSaleCommand(new SaleCommandModel { SaleCommand_HallID = 1, SaleCommand_TableID = 1, SaleCommand_PropleCount = 4, SaleCommand_ServiceID = 1, SaleCommand_Status = 1 });
            int command = Convert.ToInt32(Db.Scalar("select max(SaleCommand_ID) from salecommand"));
            // Two lines are added, for stocks 1 and 2, each priced 10 with quantity 2; the value 1
            // in @p1 fills hall, table, operator and ticket status alike.
            foreach (int stock in new[] { 1, 2 })
                Db.Exec("insert into salecommanddetaille (SaleCommandDetaille_SaleCommandID, SaleCommandDetaille_HallID, SaleCommandDetaille_TableID, SaleCommandDetaille_StockID,"
                    + " SaleCommandDetaille_Price, SaleCommandDetaille_Qte, SaleCommandDetaille_Oprator, SaleCommandDetaille_TicketStatus, SaleCommandDetaille_Note) values (@p0, @p1, @p1, @p2, @p3, @p4, @p1, @p1, @p5)", command, 1, stock, 10, 2, "不要辣");
            // The lines of hall 1, table 1 are turned into XML for two tickets: a kitchen ticket
            // and an urge ticket whose kind carries 2.
            DataTable lines = ClassFactory.MainFormDbLogicHelper.SelectSaleDetaille(1, 1).Tables[0];
            ClassFactory.MainFormDbLogicHelper.PDAPrint(PDAMonitor.CDataToXml(lines), command, "chufangdan");
            ClassFactory.MainFormDbLogicHelper.PDAPrint(PDAMonitor.CDataToXml(lines), command, "cuicaidan@2@");

            // Each tick prints one ticket. The order is not assumed, so the two texts are told
            // apart by their titles.
            string[] pdfs = { Printer.Print(Tick), Printer.Print(Tick) };

            string kitchen = Assert.Single(pdfs, t => t.Contains("厨房小票"));
            string urge = Assert.Single(pdfs, t => t.Contains("催菜小票"));
            Assert.Contains("大厅", kitchen);
            Assert.Contains("101", kitchen);
            Assert.Contains("宫保鸡丁", kitchen);
            Assert.Contains("拍黄瓜", kitchen);
            Assert.Contains("不要辣", kitchen);
            // The urge ticket must list the second dish and not the first.
            Assert.Contains("拍黄瓜", urge);
            Assert.DoesNotContain("宫保鸡丁", urge);
            // Both tickets are counted, and each file leaves the folder once printed.
            Assert.Equal("2", Priv.Get<Label>(form, "PrintTimesLabel").Text);
            Assert.Empty(Directory.GetFiles("PDAPrint"));
        }

        [Fact]
        public void ATicketWhoseOrderIsGoneIsShownAndTakenAway()
        {
            foreach (string f in Directory.GetFiles("PDAPrint"))
                File.Delete(f);
            DataTable lines = new DataTable("t");
            lines.Columns.Add("SaleCommandDetaille_SaleCommandID", typeof(int));
            lines.Rows.Add(-1);
            // The ticket names command -1, which matches no order.
            ClassFactory.MainFormDbLogicHelper.PDAPrint(PDAMonitor.CDataToXml(lines), -1, "chufangdan");

            Tick();
            // The ticket is removed rather than kept for another try, and the failure is shown on
            // the status label.
            Assert.Empty(Directory.GetFiles("PDAPrint"));
            Assert.StartsWith("打印失败：", Priv.Get<Label>(form, "StatusText").Text);
        }

        [Fact]
        public void SyncWritesTheBaseStationFiles()
        {
            Assert.Equal(new[] { "同步结束，请到WX外部程序内进行数据传输" }, Dialogs.Answer(DialogResult.OK, () => Button("同步点菜宝数据").PerformClick()));

            // Traced for stock 1: code 12 becomes 00012 and class 1 becomes 01. The name fills 8
            // columns with four Chinese characters, plus 12 spaces to make 20. Then come the price
            // right-aligned in 9, the unit in 4, a space and the unit again, "  0", 45 spaces and
            // the upper-cased pinyin in 10. For stock 2, code B3 becomes 00913 and class A2
            // becomes 02.
            Assert.Equal(new[] { "00012" + "01" + "宫保鸡丁            " + "    28.00" + "份  " + " 份  " + "  0" + new string(' ', 45) + "GBJD      ",
                                 "00913" + "02" + "拍黄瓜              " + "    12.50" + "盘  " + " 盘  " + "  0" + new string(' ', 45) + "PHG       " },
                Read("菜品表.txt"));
            Assert.Equal(new[] { "01热菜      ", "02凉菜      " }, Read("菜品类别表.txt"));
            // Customer notes get three-digit codes from 000 and delete reasons get two-digit codes
            // from 00, each with its text padded to 20 columns.
            Assert.Equal(new[] { "000不要辣              ", "001多放葱              " }, Read("客户要求表.txt"));
            Assert.Equal(new[] { "00上错菜              ", "01客人不要            " }, Read("退菜理由表.txt"));
        }

        static string[] Read(string name)
        {
            // The files are GB2312 text with CRLF line ends; the empty entry after the final break
            // is dropped.
            return File.ReadAllText(Path.Combine(PDAPrintFixture.Txt, name), TxtTooler.Gb2312).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void FixedWidthFieldsCountChineseAsTwo()
        {
            // Chinese characters count as two columns, so 宫保鸡丁 fills 8 of the 10 and two spaces
            // follow.
            Assert.Equal("宫保鸡丁  ", Outils.MakePrintStr("宫保鸡丁", 10, "left"));
            Assert.Equal("    12.50", Outils.MakePrintStr("12.50", 9, "right"));
            // Cutting to 5 keeps 宫保 (4 columns), because adding 鸡 would make 6, and one space
            // fills the odd column.
            Assert.Equal("宫保 ", Outils.MakePrintStr("宫保鸡丁", 5, "left"));
            // An over-long value is cut to its start even when it is right-aligned.
            Assert.Equal("ABCD", Outils.MakePrintStr("ABCDEF", 4, "right"));
        }

        [Fact]
        public void CodesConvertForTheBaseStation()
        {
            Func<string, string, string> run = (method, code) => (string)Priv.Call(form, method, code);
            // Lettered codes pass through the ABC step and then the DCB step: A12 gives 09012 and
            // Z gives 00025.
            Assert.Equal("09012", run("MakeStockCodeForDCB", run("MakeStockCodeForABC", "A12")));
            Assert.Equal("00025", run("MakeStockCodeForDCB", run("MakeStockCodeForABC", "Z")));
            // A numeric code goes straight to the DCB step; with six digits only the first five
            // are kept.
            Assert.Equal("12345", run("MakeStockCodeForDCB", "123456"));
            // Class codes come down to two characters: AB123 gives 12, and XY gives 00.
            Assert.Equal("12", run("Make2CodeForDCB", run("MakeStockClassCodeForABC", "AB123")));
            Assert.Equal("00", run("Make2CodeForDCB", run("MakeStockClassCodeForABC", "XY")));
            Assert.Equal("007", run("Make3CodeForDCB", "7"));
        }
    }

    /// <summary>The PDF printer: CUPS-PDF writes each job to ~/PDF.</summary>
    static class Printer
    {
        /// <summary>
        /// CUPS-PDF writes to PDF under HOME, and /root is used when HOME is unset.
        /// </summary>
        static readonly string Folder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");

        /// <summary>Runs the action and returns the text of the PDF it printed.</summary>
        public static string Print(Action action)
        {
            Directory.CreateDirectory(Folder);
            // The PDFs already present are recorded, so that the one this action prints can be
            // told apart.
            HashSet<string> before = new HashSet<string>(Directory.GetFiles(Folder, "*.pdf"));
            action();
            // This polls up to 100 times at 200 ms, about 20 seconds, before giving up.
            for (int i = 0; i < 100; i++)
            {
                string pdf = Directory.GetFiles(Folder, "*.pdf").FirstOrDefault(f => !before.Contains(f));
                // A new file counts as finished only once lpstat -o lists no pending jobs, and the
                // code waits a further 300 ms before reading it.
                if (pdf != null && Run("lpstat", "-o") == "")
                {
                    Thread.Sleep(300);
                    // -layout keeps the ticket's columns, and "-" sends the text to standard
                    // output, which Run returns.
                    return Run("pdftotext", "-layout \"" + pdf + "\" -");
                }
                Thread.Sleep(200);
            }
            throw new TimeoutException("nothing printed");
        }

        static string Run(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.StandardOutputEncoding = Encoding.UTF8;
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // The output is trimmed, so an empty print queue reads as an empty string.
                return output.Trim();
            }
        }
    }
}
