/*
 * Runs the program's online mode against World.Server, which hands out keys and takes reports,
 * with a TvPort per test. Each test resets the world, submits an order on the port's name and
 * scans a serial. It then checks that the bytes the board stored match what the server's report
 * for that serial says was sent, and reads panel labels for counts and colours. Other tests stop
 * the server, refuse reports or drain stock, and wait for the program to restart counts, restock
 * and upload the kept error and delay reports once the server answers again.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace LorviNo.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, which the shared World state and
    /// fixed ports need.
    /// </summary>
    [Collection("Program")]
    public class OnlineTests : ProgramTest
    {
        private const string Order = "LV24060101";

        /// <summary>
        /// A report matches only when it has an sn field equal to the serial; reports without one
        /// never match.
        /// </summary>
        private static bool ReportOf(FactoryServer.Record report, string sn)
        {
            string value;
            return report.Fields.TryGetValue("sn", out value) && value == sn;
        }

        private static byte[] Hex(string hex)
        {
            return SerialInit.HexToByte(hex);
        }

        [Fact]
        public void ScanRunsTheWholePassWithKeysFromTheKeyServer()
        {
            World.Fresh(config =>
            {
                // Switches on channel, OSD and shop language writes and white balance init, so the
                // pass writes the extra board values checked below.
                config["WriteChannel"] = "True";
                config["WriteOSDLanguage"] = "True";
                config["OSDLanguageSelect"] = "French";
                config["WriteSHOPLanguage"] = "True";
                config["WhiteBalanceInit"] = "True";
                config["WriteDone"]["AutoWhiteBalance"] = true;
            });
            using (TvPort port = new TvPort(81, "V8-T653T01-LF1V001", "LV55U7"))
            {
                Form1 main = World.MainWindow(0);
                OperationPanel panel = Panel.Submit(main, port.Name, Order);
                Assert.NotNull(panel);
                Panel.Scan(panel, "SN-ONLINE-1");
                Assert.Equal("OK", Panel.Result(panel));

                FactoryServer.Record report = World.Server.Reports.Single(r => ReportOf(r, "SN-ONLINE-1"));
                TVBoard.Board board = port.Board;
                Assert.Equal(Encoding.ASCII.GetBytes(report.Fields["deviceid"]), board.Stored("DID"));
                // The report's MAC carries dashes, removed before the hex parse.
                Assert.Equal(Hex(report.Fields["mac"].Replace("-", "")), board.Stored("MAC"));
                Assert.Equal(Hex(report.Fields["hdcpkey"]), board.Stored("HDCP"));
                Assert.Equal(Hex(report.Fields["hdcpkey2"]), board.Stored("HDCP22"));
                Assert.Equal(Hex(report.Fields["widevine"]), board.Stored("Widevine"));
                // The report carries only the attestation's MD5, so the stored bytes are hashed
                // and compared as hex, ignoring case.
                Assert.Equal(report.Fields["attestationmd5"], BitConverter.ToString(MD5.Create().ComputeHash(board.Stored("Attestation"))).Replace("-", "").ToLower(), StringComparer.OrdinalIgnoreCase);
                Assert.Equal(new byte[] { 0x00 }, board.Stored("Channel"));
                Assert.Equal(new byte[] { 0x01 }, board.Stored("OSDLanguage"));
                Assert.Equal(new byte[] { 0x00 }, board.Stored("ShopLanguage"));
                Assert.Equal(new byte[] { 58 }, board.Stored("ProjectId"));
                Assert.NotNull(board.Stored("WBInit"));
                Assert.True(Gui.Shown(LResource.FindWBfromServer));
                // With white balance init on, the values come from the server, as the
                // FindWBfromServer message confirms.
                Assert.Equal(new byte[] { 128, 134, 138 }, board.Stored("WBNormal"));
                Assert.Equal(new byte[] { 120, 130, 146 }, board.Stored("WBCool"));
                Assert.Equal(Encoding.ASCII.GetBytes("Lorvi"), board.Stored("RokuBrand"));
                Assert.Equal(new byte[] { 24, 6, 25 }, board.Stored("RokuProductionDate"));
                Assert.Equal(new byte[] { 2 }, board.Stored("RokuRemoteType"));
                Assert.Contains(board.Requests(), r => r.SequenceEqual(new byte[] { 0x10, 0x00 }));

                // Each step label the pass fills must end as OK.
                foreach (string label in new[] { "m_writedid", "m_checkdid", "m_readdid", "m_writemac", "m_readhdcp22", "m_readattestation", "m_readesn" })
                {
                    Assert.Equal("OK", Panel.Text(panel, label));
                }
                Assert.NotEqual("0", Panel.Text(panel, "UsingTime_Text"));
                Assert.True(Gui.Run(() => Gui.Find<Button>(panel, "skinButton2").Enabled));
                // The production count on the main window updates after the result, hence the wait
                // of up to 5 seconds.
                Assert.True(Gui.WaitFor(() => Panel.Text(main, "ProductionNum_Text") == "1", 5));
            }
        }

        /// <summary>
        /// Reads a label property on the UI thread, so colours can be checked without touching the
        /// control from the test thread.
        /// </summary>
        private static T Label<T>(Control parent, string name, Func<Label, T> read)
        {
            return Gui.Run(() => read(Gui.Find<Label>(parent, name)));
        }

        [Fact]
        public void SubmitShowsTheServersOrderCountsAndNeedOrRefusesAnUnknownOrder()
        {
            // Local project id 7, to show when the online id wins and when the local one does.
            World.Fresh(config => config["Custom_ProjectID"] = "7");
            using (TvPort first = new TvPort(91, "V", "C"))
            using (TvPort second = new TvPort(92, "V", "C"))
            {
                Form1 main = World.MainWindow(0);
                Assert.Null(Panel.Submit(main, first.Name, "NO-SUCH-ORDER"));
                Assert.True(Gui.Shown(LResource.GetMidInfoerror));
                // A project id past the spinner's maximum opens no panel.
                Assert.Null(Panel.Submit(main, first.Name, "LV24060404"));
                // The refused submits leave the spinner at its local value.
                Assert.Equal(7, Gui.Run(() => Gui.Find<NumericUpDown>(main, "PID_Num").Value));

                OperationPanel panel = Panel.Submit(main, first.Name, Order);
                Assert.True(Gui.Shown(LResource.WilluseOnlinePID));
                // The accepted submit replaces the spinner value with the order's online id 58.
                Assert.Equal(58, Gui.Run(() => Gui.Find<NumericUpDown>(main, "PID_Num").Value));
                Assert.Equal("LV55U7", Panel.Text(panel, "ClientTypeText"));
                Assert.Equal("V8-T653T01-LF1V001", Panel.Text(panel, "SVText"));
                Assert.Equal("58", Panel.Text(panel, "ProjectIDText"));
                Assert.Equal("Roku:", Panel.Text(panel, "ProductMsg_Text"));
                Assert.Equal(World.Server.StockCount("DeviceID").ToString(), Panel.Text(panel, "DIDCount"));
                Assert.Equal(World.Server.StockCount("HDCP2.2_KEY").ToString(), Panel.Text(panel, "HDCP22Count"));
                Assert.Equal(Color.Green, Label(panel, "MacCount", l => l.ForeColor));
                Assert.True(Gui.Run(() => Gui.Find<CheckBox>(panel, "WriteAttestation").Checked));
                Assert.False(Gui.Run(() => Gui.Find<CheckBox>(panel, "WriteMGK").Checked));
                // Raises the protected OnMouseEnter by reflection, which sets the order label's
                // tooltip, then reads it from the private toolTip1 field.
                Gui.Do(() => typeof(Control).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Gui.Find<Label>(panel, "OrderText"), new object[] { EventArgs.Empty }));
                string need = Gui.Run(() => ((ToolTip)typeof(OperationPanel).GetField("toolTip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel)).GetToolTip(Gui.Find<Label>(panel, "OrderText")));
                // The tooltip is the AvailableKey text followed by a number, which must lie
                // between 1 and 30.
                Assert.InRange(int.Parse(need.Substring(LResource.AvailableKey.Length)), 1, 30);

                Gui.Do(() =>
                {
                    Gui.Find<NumericUpDown>(main, "PID_Num").Value = 9;
                    // With the local id box ticked and the spinner at 9, the next submit on the
                    // second port uses 9 instead of the online 58.
                    Gui.Find<CheckBox>(main, "UsinglocalIDCheck").Checked = true;
                });
                panel = Panel.Submit(main, second.Name, Order);
                Assert.True(Gui.Shown(LResource.WilluseLocalPID));
                Assert.Equal("9", Panel.Text(panel, "ProjectIDText"));
            }
        }

        [Fact]
        public void ScanWritesWiDiCiPlusAndMgkKeys()
        {
            World.Fresh();
            using (TvPort port = new TvPort(93, "V8-T653T01-LF1V002", "LV43F5"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, "LV24060202");
                // This order has no Roku text, unlike the other order's "Roku:".
                Assert.Equal("", Panel.Text(panel, "ProductMsg_Text"));
                port.Board.SlowTail = 2100;
                Panel.Scan(panel, "SN-ONLINE-2");
                Assert.Equal("OK", Panel.Result(panel));

                FactoryServer.Record report = World.Server.Reports.Single(r => ReportOf(r, "SN-ONLINE-2"));
                // The WiDi key is written into the HDCP22 slot.
                Assert.Equal(Hex(report.Fields["widi"]), port.Board.Stored("HDCP22"));
                Assert.Equal(Hex(report.Fields["cikey"]), port.Board.Stored("CI"));
                Assert.Equal(Hex(report.Fields["mgk"]), port.Board.Stored("MGK"));
                Assert.Equal("OK", Panel.Text(panel, "m_readMGK"));
            }
        }

        [Fact]
        public void EmptyStockShowsRedAndStartMakesTheFirstPanelRestockIt()
        {
            World.Fresh();
            // Takes MAC keys under distinct serials until the server's stock reads 0. The assert
            // stops the loop on the first failed fetch.
            for (int i = 0; World.Server.StockCount("MAC") > 0; i++)
            {
                string key, error, id;
                Assert.True(CommonMethod.GetKeys(World.Server.KeyServerUrl, "MAC", "DRAIN-" + i, "lv_mac", null, out key, out error, "LV24060202", out id));
            }
            using (TvPort port = new TvPort(94, "V8-T653T01-LF1V001", "LV55U7"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, Order);
                Assert.Equal("0", Panel.Text(panel, "MacCount"));
                // A count of zero is shown in red.
                Assert.Equal(Color.Red, Label(panel, "MacCount", l => l.ForeColor));

                World.Click(panel, "skinButton2");
                // Pressing start on the panel leads to the MAC stock being refilled, waited on for
                // up to 20 seconds.
                Assert.True(Gui.WaitFor(() => World.Server.StockCount("MAC") > 0, 20));
                // Waits for the pass to end before the port is disposed; its outcome is not
                // checked.
                Panel.Result(panel);
            }
        }

        [Fact]
        public void FailedCountsShowTheErrorAndTheirErrorReportsAreSentLater()
        {
            World.Fresh();
            using (TvPort port = new TvPort(95, "V8-T653T01-LF1V001", "LV55U7"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, Order);
                // Stopped after the submit, so the counts fetched by the start button fail.
                World.Server.Stop();
                try
                {
                    World.Click(panel, "skinButton2");
                    Assert.Equal("NG", Panel.Result(panel));
                    Assert.True(Gui.Shown(LResource.GetDIDError));
                    // The DID count label shows the connection error text on a red background.
                    Assert.Contains("Connection refused", Panel.Text(panel, "DIDCount"));
                    Assert.Equal(Color.Red, Label(panel, "DIDCount", l => l.BackColor));
                }
                finally
                {
                    // Restarted in finally, so later tests have the server even when an assert
                    // above fails.
                    World.Server.Start();
                }
                // The count failure's error report reaches the server once it is back, within 40
                // seconds.
                Assert.True(Gui.WaitFor(() => World.Server.ErrorReports.Any(r => r.Fields["title"] == "Fail to get GetOrderRemainKeyCount"), 40));
                // Its row in the Error database's ErrorReport table gets a report_date; the
                // content is form-encoded, hence the + for spaces.
                Assert.True(Gui.WaitFor(() => (long)World.Sql("Error", "select count(*) from ErrorReport where report_date is not null and content like 'title=Fail+to+get+GetOrderRemainKeyCount%'") == 1, 5));
            }
        }

        [Fact]
        public void ReportThatFailsIsKeptAndSentByTheUploaderOnceTheServerTakesIt()
        {
            World.Fresh();
            using (TvPort port = new TvPort(96, "V8-T653T01-LF1V001", "LV55U7"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, Order);
                // The write report for the scan is refused, so the pass ends NG and the report is
                // kept in CopyDelayReport with no report_date.
                World.Server.RefuseReports = true;
                Panel.Scan(panel, "SN-DELAYED-1");
                Assert.Equal("NG", Panel.Result(panel));
                Assert.Equal(1, (long)World.Sql("Error", "select count(*) from CopyDelayReport where report_date is null and content like 'sn=SN-DELAYED-1&%'"));

                World.Server.RefuseReports = false;
                // Once reports are taken again, the kept one is uploaded and its row gets a
                // report_date.
                Assert.True(Gui.WaitFor(() => World.Server.Reports.Any(r => ReportOf(r, "SN-DELAYED-1")), 40));
                Assert.True(Gui.WaitFor(() => (long)World.Sql("Error", "select count(*) from CopyDelayReport where report_date is not null") == 1, 5));
            }
        }

        [Fact]
        public void KeyServerThatStopsAnsweringAfterTheWriteCountsTheBoardWithoutAReport()
        {
            World.Fresh();
            using (TvPort port = new TvPort(97, "V8-T653T01-LF1V001", "LV55U7"))
            {
                Form1 main = World.MainWindow(0);
                OperationPanel panel = Panel.Submit(main, port.Name, Order);
                Panel.Scan(panel, "SN-NOSERVER-1");
                // Waits for the DID write so the server is stopped only after the keys are on the
                // board.
                Assert.True(Gui.WaitFor(() => Panel.Text(panel, "m_writedid") == "OK"));
                World.Server.Stop();
                try
                {
                    // The board still passes although the report cannot be sent.
                    Assert.Equal("OK", Panel.Result(panel));
                }
                finally
                {
                    World.Server.Start();
                }
                Assert.True(Gui.WaitFor(() => Panel.Text(main, "ProductionNum_Text") == "1", 5));
                // The count goes up, but no report for this serial reaches the server, even after
                // it is restarted.
                Assert.DoesNotContain(World.Server.Reports, r => ReportOf(r, "SN-NOSERVER-1"));
            }
        }
    }
}
