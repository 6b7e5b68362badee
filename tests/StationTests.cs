/*
 * Tests drive a PDAMonitor form through files and window messages. Each command is written as
 * GB2312 text lines to T1.txt, the form is sent one message, and the reply is read back from
 * R1.txt. Before every test, the sales tables and the PDAPrint folder are cleared and a fresh
 * Station is created; it is disposed afterwards. The tests then check the reply lines, the
 * database rows, the queued print files, and the text printed when the private PrintTime_Tick
 * handler is called.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CoreLib;
using PDAPrint;
using Xunit;

namespace Tests
{
    /// <summary>PDAMonitor as the base station reaches it: T1.txt written, then message 0x0500.</summary>
    class Station : PDAMonitor
    {
        /// <summary>
        /// Both the constructor and Send deliver this message number straight to DefWndProc.
        /// </summary>
        const int WM_H = 0x0500;

        public Station()
        {
            Show();
            // This first delivery passes a zero wParam and an lParam of 4242, whereas Send passes
            // the window's own Handle in both.
            Message m = Message.Create(Handle, WM_H, IntPtr.Zero, new IntPtr(4242));
            DefWndProc(ref m);
        }

        /// <summary>Sends one handset command and returns the reply's lines.</summary>
        public string[] Send(params string[] lines)
        {
            // Deleting R1.txt first means a reply left over from an earlier command can never be
            // read back; if no new reply is written, ReadAllText throws and the test fails.
            File.Delete(Path.Combine(PDAPrintFixture.Txt, "R1.txt"));
            // Every line, including the last, is ended with CRLF before the text is encoded.
            File.WriteAllText(Path.Combine(PDAPrintFixture.Txt, "T1.txt"), string.Concat(lines.Select(l => l + "\r\n")), TxtTooler.Gb2312);
            Message m = Message.Create(Handle, WM_H, Handle, Handle);
            // The reply is read as soon as DefWndProc returns, so the command must be fully
            // handled inside this call.
            DefWndProc(ref m);
            // Empty entries are dropped; callers take element [1] as the answer, so element 0 is a
            // leading line of the reply.
            return File.ReadAllText(Path.Combine(PDAPrintFixture.Txt, "R1.txt"), TxtTooler.Gb2312).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string Login(string code, string password)
        {
            // For example, Login("0001","123") sends "DL  0001" followed by eleven spaces and
            // "0001 123".
            return Send("DL  0001", new string(' ', 11) + code + " " + password)[1];
        }

        public string Open(string table, string people, string waiter)
        {
            // For example, Open("101","04","08") sends the line "101  04 08", with the table
            // padded to four characters.
            return Send("KT  0001", table.PadRight(4) + " " + people + " " + waiter)[1];
        }

        /// <summary>A dish line: table, dish code, quantity, note index, as the handset pads them.</summary>
        public static string Dish(string table, string code, string qty, string note)
        {
            // For example, Dish("101","00012","2","1") gives "101    " + " 00012" + "    2" + "
            // 1", which is 22 characters padded out to 46.
            return (table.PadRight(7) + " " + code + qty.PadLeft(5) + note.PadLeft(4)).PadRight(46);
        }
    }

    public class StationTests : IClassFixture<PDAPrintFixture>, IDisposable
    {
        readonly Station station;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with empty tables and an
        /// empty PDAPrint folder.
        /// </summary>
        public StationTests()
        {
            Db.Exec("delete from salecommand");
            Db.Exec("delete from salecommanddetaille");
            Directory.CreateDirectory("PDAPrint");
            foreach (string f in Directory.GetFiles("PDAPrint"))
                File.Delete(f);
            station = new Station();
        }

        public void Dispose()
        {
            station.Dispose();
        }

        /// <summary>
        /// The order is two of 00012 with note 1 and one of 00913 with no note, on table 101 for 4
        /// people with waiter 08; later assertions rely on these values.
        /// </summary>
        void OrderAt101()
        {
            station.Login("0001", "123");
            station.Open("101", "04", "08");
            station.Send("DC  0001", Station.Dish("101", "00012", "2", "1"), Station.Dish("101", "00913", "1", ""));
        }

        DataTable Lines()
        {
            // Ordering by ID makes Rows[0] the first line inserted.
            return Db.Rows("select * from salecommanddetaille order by SaleCommandDetaille_ID");
        }

        [Fact]
        public void LoginAnswersWithTheUserName()
        {
            Assert.Equal("0 用户名密码不正确，您点的菜不会被服务器确认。", station.Login("0001", "999"));
            Assert.Equal("1 张三", station.Login("0001", "123"));
        }

        [Fact]
        public void OpenTableAddsACommand()
        {
            Assert.Equal("101开台成功。", station.Open("101", "04", "08"));

            DataRow command = Db.Rows("select * from salecommand").Rows.Cast<DataRow>().Single();
            Assert.Equal(1, command["SaleCommand_TableID"]);
            Assert.Equal(4, command["SaleCommand_PropleCount"]);
            Assert.Equal(1, command["SaleCommand_ServiceID"]);
        }

        [Fact]
        public void OrderAddsTheDishes()
        {
            OrderAt101();

            DataTable lines = Lines();
            Assert.Equal(2, lines.Rows.Count);
            Assert.Equal(new object[] { 1, 2.0, 28.0, "多放葱", 1, 1 }, new[] { "StockID", "Qte", "Price", "Note", "Oprator", "PrintTimes" }.Select(c => lines.Rows[0]["SaleCommandDetaille_" + c]));
            Assert.Equal(new object[] { 2, 1.0, 12.5, "" }, new[] { "StockID", "Qte", "Price", "Note" }.Select(c => lines.Rows[1]["SaleCommandDetaille_" + c]));
            // The total is 2 × 28.0 + 1 × 12.5 = 68.5, with no discount and a quantity of 2 + 1 =
            // 3.
            Assert.Equal(new object[] { 68.5, 68.5, 0.0, 3.0 }, Db.Rows("select SaleCommand_Total, SaleCommand_TotalFinal, SaleCommand_Discout, SaleCommand_TotalQte from salecommand").Rows[0].ItemArray);
        }

        [Fact]
        public void AnOrderThatFailsHalfwayWritesNothingAndHoldsNoLock()
        {
            OrderAt101();
            // The quantity "x" fails to parse in the second dish, and the row count staying at 2
            // shows the valid first dish was not kept either.
            Assert.StartsWith("0 服务器错误：System.FormatException", station.Send("DC  0001", Station.Dish("101", "00012", "1", ""), Station.Dish("101", "00913", "x", ""))[1]);
            Assert.Equal(2, Lines().Rows.Count);

            // A following order succeeding shows the failed command left nothing blocking.
            Assert.Equal("101 号台点菜成功。", station.Send("DC  0001", Station.Dish("101", "00913", "1", ""))[1]);
            Assert.Equal(3, Lines().Rows.Count);
        }

        [Fact]
        public void KitchenPrintPrintsTheOrderAndMarksIt()
        {
            OrderAt101();
            Assert.Equal("台号：101 打印成功。", station.Send("DYDC0001", "101    ")[1]);

            // Priv.Call runs the private timer handler, and Printer.Print returns the text of what
            // it printed.
            string pdf = Printer.Print(() => Priv.Call(station, "PrintTime_Tick", station, EventArgs.Empty));
            Assert.Contains("厨房小票", pdf);
            Assert.Contains("宫保鸡丁", pdf);
            Assert.Contains("拍黄瓜", pdf);
            // After printing, every line of the order has a TicketStatus of 2.
            Assert.All(Lines().Rows.Cast<DataRow>(), r => Assert.Equal(2, r["SaleCommandDetaille_TicketStatus"]));
        }

        [Fact]
        public void ReturnAddsANegativeLineWithTheReason()
        {
            OrderAt101();
            // The return line is the table padded to 7, then " 00012", the quantity right-aligned
            // in 7, and the reason index right-aligned in 11.
            Assert.Equal("101 号台退菜成功。", station.Send("TC  0001", "101".PadRight(7) + " 00012" + "1".PadLeft(7) + "1".PadLeft(11))[1]);

            DataRow line = Lines().Rows[2];
            Assert.Equal(new object[] { 1, -1.0, "客人不要", 3 }, new[] { "StockID", "Qte", "DeleteNote", "StockStatus" }.Select(c => line["SaleCommandDetaille_" + c]));
        }

        [Fact]
        public void UrgePrintsOnlyThatDish()
        {
            OrderAt101();
            Assert.Equal("101 号台催菜成功。", station.Send("CPCC0001", "101".PadRight(7) + " 00913")[1]);
            Assert.StartsWith("cuicaidan@2@" + Db.Scalar("select SaleCommand_ID from salecommand") + "_", Path.GetFileName(Directory.GetFiles("PDAPrint").Single()));

            string pdf = Printer.Print(() => Priv.Call(station, "PrintTime_Tick", station, EventArgs.Empty));
            Assert.Contains("催菜小票", pdf);
            Assert.Contains("拍黄瓜", pdf);
            Assert.DoesNotContain("宫保鸡丁", pdf);
        }

        [Fact]
        public void CommandsAnswerWhatStopsThem()
        {
            // Table 101 is not yet open here, so only the unknown table and the unknown waiter can
            // stop these two openings.
            Assert.Equal("没有台号为：999的台。", station.Open("999", "02", "08"));
            Assert.Equal("没有编号为：77的服务员。", station.Open("102", "02", "77"));
            station.Open("101", "02", "08");
            Assert.Equal("台号为：101的台已经开台，不能重复开台。", station.Open("101", "02", "08"));
            Assert.Equal("没有台号为：999的台。", station.Send("DC  0001", Station.Dish("999", "00012", "1", ""))[1]);
            Assert.Equal("102 台没有开台，不能点菜。", station.Send("DC  0001", Station.Dish("102", "00012", "1", ""))[1]);
            Assert.Equal("102 台没有开台，不能退菜。", station.Send("TC  0001", "102".PadRight(7) + " 00012" + "1".PadLeft(7) + "1".PadLeft(11))[1]);
            Assert.Equal("102 台没有开台，不能催菜。", station.Send("CPCC0001", "102".PadRight(7) + " 00913")[1]);
            // None of the refused commands above wrote a detail line or a print file.
            Assert.Equal(0, Lines().Rows.Count);
            Assert.Empty(Directory.GetFiles("PDAPrint"));
            Assert.Equal("102 台没有点单，不能打印。", station.Send("DYDC0001", "102    ")[1]);
            // A salecommand row with hall 2, table 3 and status 4 is inserted directly; after
            // that, printing table 201 is refused with a different reply from the one given for
            // 102.
            Db.Exec("insert into salecommand (SaleCommand_HallID, SaleCommand_TableID, SaleCommand_Status) values (@p0, @p1, @p2)", 2, 3, 4);
            Assert.Equal("201 台为停用台，不能打印。", station.Send("DYDC0001", "201    ")[1]);
        }
    }
}
