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
        public static readonly string Txt = Path.Combine(Application.StartupPath, "WX", "TXT");

        public PDAPrintFixture()
        {
            Db.Reset();
            Db.Exec("insert into user (User_Code, User_Name, User_Pwd) values ('0001', '张三', '123')");
            Db.Exec("insert into hall (Hall_Code, Hall_Name) values ('01', '大厅'), ('02', '包间')");
            Db.Exec("insert into `table` (Table_Code, Table_HallID) values ('101', 1), ('102', 1), ('201', 2)");
            Db.Exec("insert into emp (Emp_Code, Emp_Name) values ('08', '李四')");
            Db.Exec("insert into stockclass (StockClass_Code, StockClass_Name) values ('1', '热菜'), ('A2', '凉菜')");
            Db.Exec("insert into stock (Stock_Code, Stock_Name, Stock_SalePrice, Stock_Unit, Stock_StockClassID, Stock_Pinyin)"
                + " values ('12', '宫保鸡丁', 28, '份', 1, 'gbjd'), ('B3', '拍黄瓜', 12.5, '盘', 2, 'phg')");
            Db.Exec("insert into deletenote (DeleteNote_Text) values ('上错菜'), ('客人不要')");
            Db.Exec("insert into message (Message_Msg) values ('不要辣'), ('多放葱')");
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
            ToolStrip strip = form.Controls.OfType<ToolStrip>().Single();
            return strip.Items.Cast<ToolStripItem>().Single(i => i.Text == caption);
        }

        /// <summary>Runs the print monitor's timer once.</summary>
        protected void Tick()
        {
            Priv.Call(form, "PrintTime_Tick", form, EventArgs.Empty);
        }

        [Fact]
        public void WindowStartsWithItsToolBarAndMonitor()
        {
            foreach (string caption in new[] { "最小化到托盘", "同步点菜宝数据", "启动点菜宝", "关闭" })
                Assert.NotNull(Button(caption).Image);
            Assert.True(Priv.Get<System.Windows.Forms.Timer>(form, "PrintTime").Enabled);
            Assert.Equal("0", Priv.Get<Label>(form, "PrintTimesLabel").Text);
        }

        [Fact]
        public void PrintMonitorPrintsDroppedTickets()
        {
            Db.Exec("delete from salecommand");
            Db.Exec("delete from salecommanddetaille");
            ClassFactory.MainFormDbLogicHelper.AddSaleCommand(new SaleCommandModel { SaleCommand_HallID = 1, SaleCommand_TableID = 1, SaleCommand_PropleCount = 4, SaleCommand_ServiceID = 1, SaleCommand_Status = 1 });
            int command = Convert.ToInt32(Db.Scalar("select max(SaleCommand_ID) from salecommand"));
            foreach (int stock in new[] { 1, 2 })
                Db.Exec("insert into salecommanddetaille (SaleCommandDetaille_SaleCommandID, SaleCommandDetaille_HallID, SaleCommandDetaille_TableID, SaleCommandDetaille_StockID,"
                    + " SaleCommandDetaille_Price, SaleCommandDetaille_Qte, SaleCommandDetaille_Oprator, SaleCommandDetaille_TicketStatus, SaleCommandDetaille_Note) values (@p0, 1, 1, @p1, 10, 2, 1, 1, '不要辣')", command, stock);
            DataTable lines = ClassFactory.MainFormDbLogicHelper.SelectSaleDetaille(1, 1).Tables[0];
            ClassFactory.MainFormDbLogicHelper.PDAPrint(PDAMonitor.CDataToXml(lines), command, "chufangdan");
            ClassFactory.MainFormDbLogicHelper.PDAPrint(PDAMonitor.CDataToXml(lines), command, "cuicaidan@2@");

            string[] pdfs = { Printer.Print(Tick), Printer.Print(Tick) };

            string kitchen = Assert.Single(pdfs, t => t.Contains("厨房小票"));
            string urge = Assert.Single(pdfs, t => t.Contains("催菜小票"));
            Assert.Contains("大厅", kitchen);
            Assert.Contains("101", kitchen);
            Assert.Contains("宫保鸡丁", kitchen);
            Assert.Contains("拍黄瓜", kitchen);
            Assert.Contains("不要辣", kitchen);
            Assert.Contains("拍黄瓜", urge);
            Assert.DoesNotContain("宫保鸡丁", urge);
            Assert.Equal("2", Priv.Get<Label>(form, "PrintTimesLabel").Text);
            Assert.Empty(Directory.GetFiles("PDAPrint"));
        }

        [Fact]
        public void SyncWritesTheBaseStationFiles()
        {
            Assert.Equal(new[] { "同步结束，请到WX外部程序内进行数据传输" }, Dialogs.Answer(DialogResult.OK, () => Button("同步点菜宝数据").PerformClick()));

            Assert.Equal(new[] { "00012" + "01" + "宫保鸡丁            " + "    28.00" + "份  " + " 份  " + "  0" + new string(' ', 45) + "GBJD      ",
                                 "00913" + "02" + "拍黄瓜              " + "    12.50" + "盘  " + " 盘  " + "  0" + new string(' ', 45) + "PHG       " },
                Read("菜品表.txt"));
            Assert.Equal(new[] { "01热菜      ", "02凉菜      " }, Read("菜品类别表.txt"));
            Assert.Equal(new[] { "000不要辣              ", "001多放葱              " }, Read("客户要求表.txt"));
            Assert.Equal(new[] { "00上错菜              ", "01客人不要            " }, Read("退菜理由表.txt"));
        }

        static string[] Read(string name)
        {
            return File.ReadAllText(Path.Combine(PDAPrintFixture.Txt, name), TxtTooler.Gb2312).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void FixedWidthFieldsCountChineseAsTwo()
        {
            Assert.Equal("宫保鸡丁  ", Outils.MakePrintStr("宫保鸡丁", 10, "left"));
            Assert.Equal("    12.50", Outils.MakePrintStr("12.50", 9, "right"));
            Assert.Equal("宫保 ", Outils.MakePrintStr("宫保鸡丁", 5, "left"));
            Assert.Equal("ABCD", Outils.MakePrintStr("ABCDEF", 4, "right"));
        }

        [Fact]
        public void CodesConvertForTheBaseStation()
        {
            Func<string, string, string> run = (method, code) => (string)Priv.Call(form, method, code);
            Assert.Equal("09012", run("MakeStockCodeForDCB", run("MakeStockCodeForABC", "A12")));
            Assert.Equal("00025", run("MakeStockCodeForDCB", run("MakeStockCodeForABC", "Z")));
            Assert.Equal("12345", run("MakeStockCodeForDCB", "123456"));
            Assert.Equal("12", run("Make2CodeForDCB", run("MakeStockClassCodeForABC", "AB123")));
            Assert.Equal("00", run("Make2CodeForDCB", run("MakeStockClassCodeForABC", "XY")));
            Assert.Equal("007", run("Make3CodeForDCB", "7"));
        }
    }

    /// <summary>The PDF printer: CUPS-PDF writes each job to ~/PDF.</summary>
    static class Printer
    {
        static readonly string Folder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");

        /// <summary>Runs the action and returns the text of the PDF it printed.</summary>
        public static string Print(Action action)
        {
            Directory.CreateDirectory(Folder);
            HashSet<string> before = new HashSet<string>(Directory.GetFiles(Folder, "*.pdf"));
            action();
            for (int i = 0; i < 100; i++)
            {
                string pdf = Directory.GetFiles(Folder, "*.pdf").FirstOrDefault(f => !before.Contains(f));
                if (pdf != null && Run("lpstat", "-o") == "")
                {
                    Thread.Sleep(300);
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
                return output.Trim();
            }
        }
    }
}
