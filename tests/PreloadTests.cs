/*
 * Drives the preload path end to end: a submit with Preload on fetches an order's key package into
 * a per-order SQLite database under Keys. Later submits open an operation panel from that
 * database, and each scan writes one serial's keys to the board behind a TvPort and reports the
 * copy to the factory server. Fresh and PreloadPanel give the tests a shared config and a shared
 * two-submit sequence. World.Sql reads the key database and Error.db back to check what was
 * stored, copied, queued or reported.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorviNo.Tests
{
    [Collection("Program")]
    public class PreloadTests : ProgramTest
    {
        /// <summary>
        /// Order number most tests share; its serials are the order followed by a dash and four
        /// digits, as the scans and the like pattern in the first test use.
        /// </summary>
        private const string Order = "LV24060303";
        /// <summary>
        /// Download path of the package for Order; the first test puts a file there before the
        /// first submit.
        /// </summary>
        private static readonly string Package = Path.Combine(World.Base, "download", Order + ".json");

        /// <summary>
        /// Path of the per-order key database World.Sql opens for that order; tests overwrite it
        /// with junk or check it was never built.
        /// </summary>
        private static string Database(string order)
        {
            return Path.Combine(World.Base, "Keys", order + ".db");
        }

        /// <summary>
        /// World.Fresh with Preload ticked and the Keys folder login makes.
        /// </summary>
        private static void Fresh(Action<JObject> configure = null, params string[] orders)
        {
            // Preload is set before configure runs, so a test's own changes go on top of it;
            // orders names the key databases World.Fresh deletes.
            World.Fresh(config => { config["Preload"] = "True"; configure?.Invoke(config); }, orders);
            Directory.CreateDirectory(Path.Combine(World.Base, "Keys"));
        }

        /// <summary>
        /// A later submit of the order in a new main window: the first one builds the key
        /// database (through the Download dialog or from the package already downloaded).
        /// </summary>
        private static OperationPanel PreloadPanel(TvPort port, out Form1 main)
        {
            // The first submit builds the database and returns no panel; closing everything then
            // drops that window before a new main window submits again.
            Panel.Submit(World.MainWindow(0), port.Name, Order);
            World.CloseAll();
            main = World.MainWindow(0);
            return Panel.Submit(main, port.Name, Order);
        }

        [Fact]
        public void FirstSubmitDownloadsThePackageIntoTheKeyDatabaseThenAPackageAlreadyThereOpensAPanelAtOnce()
        {
            Fresh(null, Order);
            Directory.CreateDirectory(Path.GetDirectoryName(Package));
            File.WriteAllText(Package, "[]");
            // The server is shared across tests, so reports already recorded are skipped and only
            // the one this submit adds is checked.
            int reports = World.Server.DownloadReports.Count;
            using (TvPort port = new TvPort(100, "V8-T653T01-LF1V003", "LV32H3"))
            {
                // The first submit goes through the Download dialog instead of a panel, hence
                // null; success shows up as the message and the server's download report.
                Assert.Null(Panel.Submit(World.MainWindow(0), port.Name, Order));
                Assert.True(Gui.Shown(LResource.DownloadSuccess));
                Assert.Equal(Order, World.Server.DownloadReports.Skip(reports).Single().Fields["ordernum"]);
                // All 10 downloaded keys are unused: copy_date stays null until a scan writes that
                // serial.
                Assert.Equal(10L, World.Sql(Order, "select count(*) from keys where sn like 'LV24060303-00%' and copy_date is null"));
                // A status of 1 in mid marks the database complete; the later-submits test sets it
                // to 0 and the submit then opens no panel.
                Assert.Equal(1L, World.Sql(Order, "select status from mid where bid='" + Order + "'"));
                // Report, Roku and white balance tables start empty in a database built from a
                // download.
                Assert.Equal(0L, World.Sql(Order, "select (select count(*) from report) + (select count(*) from rokuCustomer) + (select count(*) from whitebalance)"));

                // Fresh deletes the key database but keeps the downloaded package, so this submit
                // rebuilds the 10 keys from it and returns a panel in the same call.
                Fresh(null, Order);
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, Order);
                Assert.Equal(new[] { Order, "LV32H3", "V8-T653T01-LF1V003", "63" }, new[] { "OrderText", "ClientTypeText", "SVText", "ProjectIDText" }.Select(l => Panel.Text(panel, l)));
                Assert.Equal(10L, World.Sql(Order, "select count(*) from keys"));
                // DownloadSuccess is checked again because Fresh reset Gui's message list.
                Assert.True(Gui.Shown(LResource.DownloadSuccess));
            }
        }

        [Fact]
        public void ScanTakesTheSerialsKeysFromTheDatabaseAndReportsTheCopy()
        {
            // ESN writing is switched off, so the board ends with no ESN although the package
            // holds one.
            Fresh(config => config["WriteDone"]["ESN"] = false, Order);
            using (TvPort port = new TvPort(101, "V8-T653T01-LF1V003", "LV32H3"))
            {
                Form1 main;
                OperationPanel panel = PreloadPanel(port, out main);
                Panel.Scan(panel, "LV24060303-0001");
                Assert.Equal("OK", Panel.Result(panel));

                // The keys column holds one JSON object per serial; did is compared as ASCII, mac
                // with its dashes stripped and hex-decoded, hdcp and widevine hex-decoded.
                JObject keys = JObject.Parse((string)World.Sql(Order, "select keys from keys where sn='LV24060303-0001'"));
                Assert.Equal(Encoding.ASCII.GetBytes((string)keys["did"]), port.Board.Stored("DID"));
                Assert.Equal(SerialInit.HexToByte(((string)keys["mac"]).Replace("-", "")), port.Board.Stored("MAC"));
                Assert.Equal(SerialInit.HexToByte((string)keys["hdcp"]), port.Board.Stored("HDCP"));
                Assert.Equal(SerialInit.HexToByte((string)keys["widevine"]), port.Board.Stored("Widevine"));
                Assert.NotEmpty((string)keys["esn"]);
                Assert.Null(port.Board.Stored("ESN"));
                Assert.Null(port.Board.Stored("HDCP22"));

                // copy_date is read as text so it matches the copydate field of the server's
                // report exactly.
                string copied = Convert.ToString(World.Sql(Order, "select cast(copy_date as text) from keys where sn='LV24060303-0001'"));
                Assert.NotEmpty(copied);
                // The scan is counted on the main window; the test waits up to 5 seconds for that
                // before reading the server's last preload report.
                Assert.True(Gui.WaitFor(() => Panel.Text(main, "ProductionNum_Text") == "1", 5));
                FactoryServer.Record report = World.Server.PreloadReports.Last();
                Assert.Equal(new[] { "LV24060303-0001", copied }, new[] { report.Fields["sn"], report.Fields["copydate"] });
                // A report_date on the key row marks the copy as reported.
                Assert.NotNull(World.Sql(Order, "select report_date from keys where sn='LV24060303-0001'"));

                // A serial missing from the database and one already copied are both refused with
                // their own messages; the Single check confirms the repeated scan sent no second
                // report.
                Panel.Scan(panel, "LV24060303-0099");
                Assert.True(Gui.Shown(LResource.FindNullSnInDB + "LV24060303-0099"));
                Panel.Scan(panel, "LV24060303-0001");
                Assert.True(Gui.Shown(LResource.FindcopiedSN + "LV24060303-0001"));
                Assert.Single(World.Server.PreloadReports, r => r.Fields["sn"] == "LV24060303-0001");
            }
        }

        [Fact]
        public void CopyReportThatFailsWaitsAndTheBackgroundUploaderSendsIt()
        {
            Fresh(null, Order);
            using (TvPort port = new TvPort(102, "V8-T653T01-LF1V003", "LV32H3"))
            {
                Form1 main;
                OperationPanel panel = PreloadPanel(port, out main);
                // With reports refused, the scan still ends OK; the report waits in Error.db's
                // CopyDelayReport as serial@copy_date with the key server url, and the key row
                // gets no report_date.
                World.Server.RefuseReports = true;
                Panel.Scan(panel, "LV24060303-0002");
                Assert.Equal("OK", Panel.Result(panel));

                string copied = Convert.ToString(World.Sql(Order, "select cast(copy_date as text) from keys where sn='LV24060303-0002'"));
                Assert.Equal(1L, (long)World.Sql("Error", "select count(*) from CopyDelayReport where content='LV24060303-0002@" + copied + "' and url='" + World.Server.KeyServerUrl + "'"));
                Assert.Null(World.Sql(Order, "select report_date from keys where sn='LV24060303-0002'"));
                // Once reports are accepted again, the test waits up to 30 seconds for the queued
                // report, then for the queue row and the key row to get their report_date.
                World.Server.RefuseReports = false;
                Assert.True(Gui.WaitFor(() => World.Server.PreloadReports.Any(r => r.Fields["sn"] == "LV24060303-0002" && r.Fields["copydate"] == copied), 30));
                Assert.True(Gui.WaitFor(() => (long)World.Sql("Error", "select count(*) from CopyDelayReport where report_date is null") == 0, 5));
                Assert.NotNull(World.Sql(Order, "select report_date from keys where sn='LV24060303-0002'"));
            }
        }

        [Fact]
        public void MasterUsersManualDatabaseServesPreloadSubmitsWithItsRokuAndWhiteBalanceRows()
        {
            // A separate order, so this database is built by hand and not downloaded.
            const string order = "LV24060101";
            Fresh(null, order);
            string package = Path.Combine(World.Base, "manual-package.json");
            // One serial with only did and mac filled; every other key field is an empty string,
            // and the board later holds no HDCP.
            JObject keys = new JObject { { "did", "DRVMANUAL0001" }, { "mac", "02-4D-00-00-00-01" } };
            foreach (string name in new[] { "hdcp", "hdcp22", "widi", "widevine", "esn", "cikey", "mgk", "attestation" })
            {
                keys[name] = "";
            }
            File.WriteAllText(package, new JArray(new JObject { { "sn", "LV24060101-M001" }, { "key", keys } }).ToString());
            using (TvPort port = new TvPort(103, "V8-T653T01-LF1V001", "LV55U7"))
            {
                // The click is posted with BeginInvoke so Gui.Do returns instead of waiting on the
                // dialog it opens.
                Form1 main = World.MainWindow(1);
                Gui.Do(() => main.BeginInvoke(new Action(() => Gui.Find<Button>(main, "CreateKeyManually").PerformClick())));
                Assert.True(Gui.WaitFor(() => Gui.OpenForms<CreateDBManually>().Any(f => f.Visible)));
                // The package is still open in another program.
                using (new FileStream(package, FileMode.Open, FileAccess.Read, FileShare.Read))
                Gui.Do(() =>
                {
                    // The order box is the only editable TextBox; the file is chosen through
                    // Gui.ChooseFile before Browse, and Create runs while the package is held open
                    // read-only with read sharing.
                    CreateDBManually dialog = Gui.OpenForms<CreateDBManually>().Single();
                    dialog.Controls.OfType<TextBox>().Single(t => !t.ReadOnly).Text = order;
                    Gui.ChooseFile(package);
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Browse").PerformClick();
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Create").PerformClick();
                });
                Assert.True(Gui.Shown("Key database of " + order + " created with 1 keys."));
                Assert.True(Gui.WaitFor(() => !Gui.OpenForms<CreateDBManually>().Any()));

                // The hand-built database opens a panel at the very first submit, with no
                // download.
                OperationPanel panel = Panel.Submit(main, port.Name, order);
                Assert.Equal(new[] { order, "LV55U7", "V8-T653T01-LF1V001", "58" }, new[] { "OrderText", "ClientTypeText", "SVText", "ProjectIDText" }.Select(l => Panel.Text(panel, l)));
                Panel.Scan(panel, "LV24060101-M001");
                Assert.Equal("OK", Panel.Result(panel));
                Assert.Equal(Encoding.ASCII.GetBytes("DRVMANUAL0001"), port.Board.Stored("DID"));
                Assert.Null(port.Board.Stored("HDCP"));
                // RokuBrand and both white balance entries reach the board though the package has
                // none, so they come from rows the manual database holds.
                Assert.Equal(Encoding.ASCII.GetBytes("Lorvi"), port.Board.Stored("RokuBrand"));
                Assert.Equal(new byte[] { 128, 134, 138 }, port.Board.Stored("WBNormal"));
                Assert.Equal(new byte[] { 120, 130, 146 }, port.Board.Stored("WBCool"));
            }
        }

        [Fact]
        public void LaterSubmitsOpenThePanelOnlyFromACompleteReadableDatabase()
        {
            // UsingLocalPID with Custom_ProjectID 77 makes the panel show 77 and the program show
            // WilluseLocalPID.
            Fresh(config => { config["UsingLocalPID"] = "True"; config["Custom_ProjectID"] = "77"; }, Order);
            using (TvPort port = new TvPort(104, "V8-T653T01-LF1V003", "LV32H3"))
            {
                Form1 main;
                OperationPanel panel = PreloadPanel(port, out main);
                Assert.Equal("77", Panel.Text(panel, "ProjectIDText"));
                Assert.True(Gui.Shown(LResource.WilluseLocalPID));

                World.CloseAll();
                // Marking the database incomplete makes the submit open no panel and show no
                // message; Gui.Reset clears earlier messages so the Empty check sees only this
                // submit.
                World.Sql(Order, "update mid set status='0'");
                Gui.Reset();
                Assert.Null(Panel.Submit(World.MainWindow(0), port.Name, Order));
                Assert.Empty(Gui.Messages);

                World.CloseAll();
                // A file that is not SQLite yields no panel and exactly one message telling the
                // user to delete it and download again.
                File.WriteAllText(Database(Order), "not a database");
                Assert.Null(Panel.Submit(World.MainWindow(0), port.Name, Order));
                Assert.Equal(new[] { "Read LocalDB error,please delete old db file and download a new one" }, Gui.Messages);
            }
        }

        [Fact]
        public void DownloadThatFailsOrDiffersInSizeOrMd5IsShownAndReportedAndBuildsNoDatabase()
        {
            Fresh(null, "LV-DL-1", "LV-DL-2", "LV-DL-3");
            Gui.Run(() => new login());
            // Download takes its own open connection to Error.db, where each failure lands in
            // ErrorReport.
            SQLiteConnection errorDB = new SQLiteConnection("data source=" + Path.Combine(World.Base, "Error.db"));
            errorDB.Open();
            string url = World.Server.CentralUrl + "/upgrade/DRATAVIK-Factory-Tools-upgrade.txt";
            // Each case is order, package url, size and expected message prefix: a package that
            // fails to download, a real file with size 1 that fails the size check, and the same
            // file with its true size that fails the MD5 check against "0".
            string[][] cases =
            {
                new[] { "LV-DL-1", World.Server.KeyServerUrl + "/package/LV-DL-1.json", "", "Download failed: " },
                new[] { "LV-DL-2", url, "1", "Download failed: Size " },
                new[] { "LV-DL-3", url, new WebClient().DownloadData(url).Length.ToString(), "Download failed: MD5 " },
            };
            foreach (string[] c in cases)
            {
                MidAddress address = new MidAddress() { order = c[0], purl = c[1], psize = c[2], pmd5 = "0" };
                Gui.Do(() => new Download(errorDB, address, 5000, null, null).Show());
                // After case n exactly n+1 messages exist and the Download window has closed,
                // which is what the index-based wait checks.
                Assert.True(Gui.WaitFor(() => Gui.Messages.Count == Array.IndexOf(cases, c) + 1 && !Gui.OpenForms<Download>().Any()));
                Assert.StartsWith(c[3], Gui.Messages.Last());
                Assert.Equal(1, (long)World.Sql("Error", "select count(*) from ErrorReport where content like '%" + c[0] + "%'"));
                Assert.False(File.Exists(Database(c[0])));
            }
        }

    }
}
