/*
 * Drives the head-office sync window end to end. Each test empties the database, shows a fresh
 * DbMangerForm and types a server and shop code into its private text boxes. It then clicks the
 * form's private buttons, answers every message box with OK, and checks the window's labels and
 * lists, the archive in the FTP folder and the rows in the database. Sales are seeded with Sell,
 * and each bill gets two detail lines and one payment, so imported and uploaded line counts can be
 * checked against their bill. Uploads land in FtpRoot as DB_<shop>.RAR, and downloads fetch
 * DB_<shop>.rar, which UploadFromAnotherShop builds with the form's own upload code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DBManger;
using DevExpress.XtraEditors;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests
{
    public class DBMangerTests : IDisposable
    {
        // The head office's FTP server and the folder it serves (scripts/services.sh).
        const string Server = "127.0.0.2";
        /// <summary>
        /// The tests write to and delete from this folder directly, to stage the files the form
        /// fetches and to inspect the files it sends; /tmp/headoffice is used when FTP_ROOT is
        /// unset.
        /// </summary>
        static readonly string FtpRoot = Environment.GetEnvironmentVariable("FTP_ROOT") ?? "/tmp/headoffice";

        readonly DbMangerForm form = new DbMangerForm();

        public DBMangerTests()
        {
            // xUnit builds a new instance for each test, so every table is emptied before each
            // test and no test sees another's rows.
            Db.Reset();
            form.Show();
        }

        public void Dispose()
        {
            form.Close();
        }

        T Control<T>(string name)
        {
            return Priv.Get<T>(form, name);
        }

        void Type(string server, string shop)
        {
            Control<TextEdit>("ShopServerText").Text = server;
            Control<TextEdit>("ShopNameText").Text = shop;
        }

        List<string> Click(string button)
        {
            // Every box the click raises is answered OK. The returned texts are in the order the
            // boxes appeared, and the list is empty when none showed.
            return Dialogs.Answer(DialogResult.OK, () => Control<SimpleButton>(button).PerformClick());
        }

        /// <summary>Bills with two details and a payment each; the given ones already sent.</summary>
        static void Sell(string[] bills, params string[] sent)
        {
            foreach (string bill in bills)
            {
                // SaleTime is an hour back. UpTime is a day back for the bills named in sent and
                // null for the others, and a null UpTime is what the upload test treats as unsent.
                Db.Exec("insert into saleday (SaleDay_BilleCode, SaleDay_SaleTime, SaleDay_UpTime) values (@p0, @p1, @p2)",
                    bill, DateTime.Now.AddHours(-1), sent.Contains(bill) ? (object)DateTime.Now.AddDays(-1) : DBNull.Value);
                // The row just inserted is read as the highest id; this holds because sales are
                // inserted one at a time and tests never run in parallel.
                long id = Convert.ToInt64(Db.Scalar("select max(SaleDay_ID) from saleday"));
                // The same pair of values is listed twice, which gives two detail rows per bill.
                Db.Exec("insert into saledaydetaille (SaleDayDetaille_SaleDayID, SaleDay_BilleCode) values (@p0, @p1), (@p0, @p1)", id, bill);
                Db.Exec("insert into saledaypayment (SaleDayPayMent_SaleDayID, SaleDay_BilleCode) values (@p0, @p1)", id, bill);
            }
        }

        [Fact]
        public void StartBuildsTheWindowWithItsHandlers()
        {
            foreach (string name in new[] { "ShopNameText", "ShopServerText", "IsMultiShop", "ManuelUpLoadBtn", "ManuelDownload", "TestConnaction",
                "progressBar1", "StatusText", "StatusMessageText", "progressBar2", "StatusText2", "StatusMessageText2", "lstMessages" })
                Assert.True(Control<Control>(name).Visible, name);
            Assert.Equal(5, Control<ListView>("lstMessages").Columns.Count);

            // With no server typed in, a manual download fails at once and says so.
            Click("ManuelDownload");
            // With the server box empty the download fails before any transfer, and the failure
            // text goes to the second status label.
            Assert.Equal("下载失败", Control<Control>("StatusMessageText2").Text);
        }

        [Fact]
        public void MultiShopSwitchChecksServerAndShop()
        {
            CheckEdit box = Control<CheckEdit>("IsMultiShop");
            var cases = new[]
            {
                new[] { "", "S01", "总店服务器IP必须填写。" },
                new[] { "127.0.0.1", "S01", "总店服务器IP不能为127.0.0.1。" },
                new[] { "300.1.1.1", "S01", "总店服务器IP格式不正确，参考格式192.168.0.1 。" },
                new[] { "abc", "S01", "总店服务器IP格式不正确，参考格式192.168.0.1 。" },
                new[] { Server, "", "分店标志编码必须填写。" },
            };
            foreach (string[] c in cases)
            {
                Type(c[0], c[1]);
                // CheckBox has no PerformClick, so its protected OnClick is invoked by reflection.
                // Through CheckEdit's OnClick the handler runs first and reads the box as it was;
                // the box flips afterwards only if the handler did not assign Checked. Each bad
                // entry must raise exactly one box with its own message.
                Assert.Equal(new[] { c[2] }, Dialogs.Answer(DialogResult.OK, () => Priv.Call(box, "OnClick", EventArgs.Empty)));
                // The box starts unchecked, and with no assignment CheckEdit would toggle it on,
                // so staying unchecked means the handler set Checked to false on rejection.
                Assert.False(box.Checked, c[2]);
            }

            Type(Server, "S01");
            // With valid entries no box appears, and CheckEdit's toggle turns the box on.
            Assert.Empty(Dialogs.Answer(DialogResult.OK, () => Priv.Call(box, "OnClick", EventArgs.Empty)));
            Assert.True(box.Checked);
        }

        [Fact]
        public void UploadSendsTheUnsentSalesAndMarksThem()
        {
            // U0 is marked as sent, so only U1 and U2 are expected in the upload.
            Sell(new[] { "U1", "U2", "U0" }, "U0");
            Db.Exec("insert into receivedpay (ReceivedPay_Code) values (@p0)", "R1");
            // The old archive is deleted first, so that opening it later proves this click wrote
            // it.
            File.Delete(Path.Combine(FtpRoot, "DB_UP.RAR"));
            // The shop code UP gives the archive name DB_UP.RAR.
            Type(Server, "UP");

            Click("ManuelUpLoadBtn");

            Assert.Equal("上传成功!", Control<Control>("StatusText").Text);
            ProgressBar bar = Control<ProgressBar>("progressBar1");
            Assert.Equal(bar.Maximum, bar.Value);
            // The fourth column of the message list holds the server's reply code; 226 is the FTP
            // reply for a completed transfer.
            Assert.Contains(Control<ListView>("lstMessages").Items.Cast<ListViewItem>(), i => i.SubItems[3].Text == "226");
            using (ZipFile zip = new ZipFile(Path.Combine(FtpRoot, "DB_UP.RAR")))
            {
                // The .RAR file is read as a zip archive holding one XML file per table, and the
                // names are compared after sorting.
                Assert.Equal(new[] { "cardclient.xml", "cardmoney.xml", "receivedpay.xml", "saleday.xml", "saledaydetaille.xml", "saledaypayment.xml" },
                    zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
                DataSet sales = new DataSet();
                sales.ReadXml(zip.GetInputStream(zip.GetEntry("saleday.xml")));
                // Only the unsent bills appear, in insert order.
                Assert.Equal(new[] { "U1", "U2" }, sales.Tables[0].Rows.Cast<DataRow>().Select(r => r["SaleDay_BilleCode"].ToString()));
            }
            foreach (string table in new[] { "saleday", "saledaydetaille", "saledaypayment" })
            {
                // The upload must also stamp UpTime on the detail and payment rows, which Sell
                // left null.
                Assert.Equal(0L, Db.Scalar("select count(*) from " + table + " where " + table + "_UpTime is null"));
            }
        }

        /// <summary>Puts on the server, as DB_SHOP.rar, an upload of the given sales, then empties the tables.</summary>
        void UploadFromAnotherShop(params string[] bills)
        {
            Sell(bills);
            Db.Exec("insert into receivedpay (ReceivedPay_Code) values (@p0)", "R9");
            // MakeDBForUpload returns a working directory, which is removed here. The test relies
            // on the method also leaving the archive at upload/DB_SHOP.RAR, relative to the
            // current directory.
            Directory.Delete(form.MakeDBForUpload("SHOP"), true);
            File.Copy("upload/DB_SHOP.RAR", Path.Combine(FtpRoot, "DB_SHOP.rar"), true);
            // The tables are emptied after staging, so every sale seen later came from the
            // download.
            Db.Reset();
        }

        [Fact]
        public void DownloadImportsNewSalesUnderNewIds()
        {
            UploadFromAnotherShop("D1", "D2");
            // A local sale at id 40000 makes the auto-increment continue above it, so imported
            // sales must get ids past 40000 and not the ones they carried in the archive.
            Db.Exec("insert into saleday (SaleDay_ID, SaleDay_BilleCode) values (@p0, @p1)", 40000, "LOCAL");
            Type(Server, "SHOP");

            Click("ManuelDownload");

            Assert.Equal("下载成功!", Control<Control>("StatusText2").Text);
            DataTable sales = Db.Rows("select SaleDay_ID, SaleDay_BilleCode from saleday where SaleDay_ID > @p0 order by SaleDay_ID", 40000);
            Assert.Equal(new[] { "D1", "D2" }, sales.Rows.Cast<DataRow>().Select(r => r[1].ToString()));
            foreach (DataRow sale in sales.Rows)
            {
                // Detail and payment rows must follow their sale to its new id, two and one per
                // bill, as Sell made them.
                Assert.Equal(2L, Db.Scalar("select count(*) from saledaydetaille where SaleDayDetaille_SaleDayID=@p0", sale[0]));
                Assert.Equal(1L, Db.Scalar("select count(*) from saledaypayment where SaleDayPayMent_SaleDayID=@p0", sale[0]));
            }
            Assert.Equal(1L, Db.Scalar("select count(*) from receivedpay where ReceivedPay_Code=@p0", "R9"));

            // A second download of the same archive must add nothing. The counts stay at LOCAL
            // plus D1 and D2, their four details and one receivedpay row.
            Click("ManuelDownload");
            Assert.Equal(3L, Db.Scalar("select count(*) from saleday"));
            Assert.Equal(4L, Db.Scalar("select count(*) from saledaydetaille"));
            Assert.Equal(1L, Db.Scalar("select count(*) from receivedpay"));
        }

        [Fact]
        public void ConnectionTestSaysWhetherTheFileCanBeFetched()
        {
            UploadFromAnotherShop("T1");
            Type(Server, "SHOP");
            // The connection test fetches the DB_SHOP.rar staged above and reports success in a
            // single box.
            Assert.Equal(new[] { "测试成功，您可以正常使用。" }, Click("TestConnaction"));

            // Nothing listens on this address: the server is as good as stopped.
            Type("127.0.0.3", "SHOP");
            Assert.Equal(new[] { "测试失败，请重新配置连接参数。" }, Click("TestConnaction"));

            Type(Server, "SHOP");
            // After a failed connection test the window can still download.
            Click("ManuelDownload");
            Assert.Equal("下载成功!", Control<Control>("StatusText2").Text);
        }

        [Fact]
        public void ImportSkipsPresentBillsAndPointsLinesAtNewIds()
        {
            Sell(new[] { "OLD" });
            // The tables read back also hold the OLD rows already in the database, which the
            // import must recognise and skip.
            DataTable sales = Db.Rows("select * from saleday");
            sales.Rows.Add(99, "NEW", DateTime.Now);
            DataTable payments = Db.Rows("select * from saledaypayment");
            payments.Rows.Add(7, 99, "NEW");
            DataTable details = Db.Rows("select * from saledaydetaille");
            details.Rows.Add(8, 99, "NEW");

            // The map returned holds the bills actually inserted, with the ids the database gave
            // them; the payment and detail imports use it to repoint their lines.
            DataTable map = form.InsertBatchForSaleDay(sales);
            form.InsertBatchForSaleDayPayMent(payments, map);
            form.InsertBatchForSaleDayDetaille(details, map);

            // OLD is already stored, so only NEW is mapped.
            Assert.Equal(new[] { "NEW" }, map.Rows.Cast<DataRow>().Select(r => r["SaleDay_BilleCode"].ToString()));
            Assert.Equal(2L, Db.Scalar("select count(*) from saleday"));
            object newId = Db.Scalar("select SaleDay_ID from saleday where SaleDay_BilleCode=@p0", "NEW");
            Assert.Equal(newId, map.Rows[0]["SaleDay_ID"]);
            Assert.Equal(1L, Db.Scalar("select count(*) from saledaypayment where SaleDayPayMent_SaleDayID=@p0", newId));
            // That makes three details in all: OLD's two already stored and one for NEW. OLD's
            // rows in the table were not inserted again.
            Assert.Equal(3L, Db.Scalar("select count(*) from saledaydetaille"));
            Assert.Equal(1L, Db.Scalar("select count(*) from saledaydetaille where SaleDayDetaille_SaleDayID=@p0", newId));
        }
    }
}
