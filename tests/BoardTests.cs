using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LorviNo.Tests
{
    /// <summary>
    /// Tests in the "Program" collection run one at a time, because they share World, Gui and the
    /// state those hold.
    /// </summary>
    [Collection("Program")]
    public class BoardTests : ProgramTest
    {
        private const string Order = "LV24060101";
        private const string Version = "V8-T653T01-LF1V001";
        private const string ClientType = "LV55U7";

        /// <summary>
        /// Counts shown messages that contain the text, so a prompt with extra detail still counts.
        /// The lock keeps the count from racing messages added while a pass runs.
        /// </summary>
        private static int Asked(string text)
        {
            lock (Gui.Messages)
            {
                return Gui.Messages.Count(m => m.Contains(text));
            }
        }

        [Fact]
        public void FailuresEndThePassAsNgWithTheirMessage()
        {
            World.Fresh(config =>
            {
                // Barcodes must be 11 characters and contain "SN-". "XX-FAULT-01" has 11 but lacks
                // the keyword, "SN-FAULT" has the keyword but only 8 characters, and "SN-FAULT-01"
                // passes both rules.
                config["BarcodeLimit"] = "True";
                config["BarcodeLength"] = 11;
                config["BarcodeKeyword"] = "SN-";
            });
            using (TvPort port = new TvPort(82, Version, ClientType))
            {
                Form1 main = World.MainWindow(0);
                OperationPanel panel = Panel.Submit(main, port.Name, Order);

                Panel.Scan(panel, "XX-FAULT-01");
                Assert.True(Gui.Shown(LResource.WrongBarcode + "\r\nXX-FAULT-01"));
                // A rejected barcode re-enables the serial box and never starts a pass, so the
                // status stays Wait.
                Assert.True(Gui.Run(() => Gui.Find<TextBox>(panel, "SNText").Enabled));
                Panel.Scan(panel, "SN-FAULT");
                Assert.True(Gui.Shown(LResource.WrongBarcode + "\r\nSN-FAULT"));
                Assert.Equal("Wait", Panel.Text(panel, "ResultStatus"));

                // With the board's DID worn, the DID check still passes but the readback differs.
                // The pass stops there, so MAC, which is written later, is never stored.
                port.Board.Wear("DID");
                Panel.Scan(panel, "SN-FAULT-01");
                Assert.Equal("NG", Panel.Result(panel));
                Assert.True(Gui.Shown(LResource.ContrastDIDError));
                Assert.Equal("OK", Panel.Text(panel, "m_checkdid"));
                Assert.Equal("NG", Panel.Text(panel, "m_readdid"));
                Assert.Null(port.Board.Stored("MAC"));

                // With the board stopped, entering factory mode fails after retries. Only the log
                // after this serial's last mention is searched, so earlier passes in the same
                // day's log cannot satisfy the check.
                port.Board.Stop();
                Panel.Scan(panel, "SN-FAULT-02");
                Assert.Equal("NG", Panel.Result(panel));
                Assert.True(Gui.Shown(LResource.EnterFactoryError));
                string log = File.ReadAllText(Path.Combine(World.Base, "Log", "Info_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));
                Assert.Contains("Retry enter factory 2", log.Substring(log.LastIndexOf("SN-FAULT-02")));
                // NG passes are not counted in the production number.
                Assert.Equal("0", Panel.Text(main, "ProductionNum_Text"));
            }
        }

        [Fact]
        public void VersionAndClientTypeMismatchFailsTheBoardOrSkipsTheCheck()
        {
            World.Fresh();
            using (TvPort port = new TvPort(83, "V-OTHER", "CT-OTHER"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, Order);
                // The answer is set before the scan because the version prompt appears during the
                // pass. Cancel fails the board and shows the board's own version.
                Gui.Answer(LResource.MainboardFV, DialogResult.Cancel);
                Panel.Scan(panel, "SN-MISMATCH-1");
                Assert.Equal("NG", Panel.Result(panel));
                Assert.Equal("V-OTHER", Panel.Text(panel, "SoftwareVersionNote"));
                Assert.Null(port.Board.Stored("DID"));

                // OK skips both the version check and the client-type check. The third scan passes
                // without prompting again, so the choice holds for later passes: the version
                // prompt is asked twice in all and the client-type prompt once.
                Gui.Answer(LResource.MainboardFV, DialogResult.OK);
                Panel.Scan(panel, "SN-MISMATCH-2");
                Assert.Equal("OK", Panel.Result(panel));
                Assert.Equal(LResource.SkipChecking, Panel.Text(panel, "SoftwareVersionNote"));
                Assert.Equal(LResource.SkipChecking, Panel.Text(panel, "ClientTypeNote"));

                Panel.Scan(panel, "SN-MISMATCH-3");
                Assert.Equal("OK", Panel.Result(panel));
                Assert.Equal(2, Asked(LResource.MainboardFV));
                Assert.Equal(1, Asked(LResource.MainboardCType));
            }
        }

        [Fact]
        public void BoardHoldingAnotherProjectIdIsCoveredSkippedOrFailed()
        {
            World.Fresh();
            // The board starts out holding project ID 5.
            using (TvPort port = new TvPort(84, Version, ClientType, 5))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, Order);
                // Cancel on the covering prompt fails the board. No lets it pass but leaves the
                // board's ID at 5.
                Gui.Answer(LResource.CoveringPID, DialogResult.Cancel);
                Panel.Scan(panel, "SN-PID-1");
                Assert.Equal("NG", Panel.Result(panel));
                Assert.Equal("5", Panel.Text(panel, "ProjectIDNote"));

                Gui.Answer(LResource.CoveringPID, DialogResult.No);
                Panel.Scan(panel, "SN-PID-2");
                Assert.Equal("OK", Panel.Result(panel));
                Assert.Equal(LResource.SkipCovering, Panel.Text(panel, "ProjectIDNote"));
                Assert.Equal(new byte[] { 5 }, port.Board.Stored("ProjectId"));
            }
        }

        [Fact]
        public void PanelButtonsShowWhiteBalanceAndRokuDataAndRefreshStopsAPass()
        {
            World.Fresh(config => config["WriteDone"]["AutoWhiteBalance"] = true);
            using (TvPort port = new TvPort(85, Version, ClientType))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(0), port.Name, Order);
                // skinButton1 shows the white balance values and skinButton3 shows the Roku data,
                // both without a scan.
                World.Click(panel, "skinButton1");
                Assert.True(Gui.Shown("NormalR:128\r\nNormalG:134\r\nNormalB:138\r\nCoolR:120"));
                World.Click(panel, "skinButton3");
                Assert.True(Gui.Shown("Roku TV\r\nBrand:Lorvi\r\nOEM Model:55LV7\r\nDate:24-6-25"));

                Panel.Scan(panel, "SN-REFRESH-1");
                // Refresh is pressed only after DID is written, so it stops a pass midway.
                Assert.True(Gui.WaitFor(() => Panel.Text(panel, "m_writedid") == "OK"));
                World.Click(panel, "skinButton4");
                // Refresh resets the status, the write results and the used time, reopens the
                // serial box and ends the write thread. The pass never reached project ID or HDCP,
                // so the board's ID stays 0.
                Assert.True(Gui.Shown(LResource.RefreshPanel));
                Assert.Equal("Wait", Panel.Text(panel, "ResultStatus"));
                Assert.Equal("Null", Panel.Text(panel, "m_writedid"));
                Assert.Equal("0", Panel.Text(panel, "UsingTime_Text"));
                Assert.True(Gui.Run(() => Gui.Find<TextBox>(panel, "SNText").Enabled));
                // Reads the private WritekeyThread field by name, so renaming that field breaks
                // this check.
                Assert.False(Gui.Run(() => ((Thread)typeof(OperationPanel).GetField("WritekeyThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel)).IsAlive));
                Assert.Equal(new byte[] { 0 }, port.Board.Stored("ProjectId"));
                Assert.Equal("Null", Panel.Text(panel, "m_writehdcp"));
            }
        }

        [Fact]
        public void PanelsOpenRightOfTheMainWindowWrapFollowAndCloseUp()
        {
            World.Fresh();
            // Five boards, on ttyUSB86 to ttyUSB90.
            TvPort[] ports = Enumerable.Range(86, 5).Select(n => new TvPort(n, Version, ClientType)).ToArray();
            try
            {
                Form1 main = World.MainWindow(3);
                OperationPanel[] panels = ports.Select(p => Panel.Submit(main, p.Name, "Demo")).ToArray();
                Rectangle first = Gui.Run(() => main.Bounds);
                Size size = Gui.Run(() => panels[0].Size);
                // Panels fill a row of four from the main window's right edge, then wrap below the
                // first. With right edge R, top T and panel size W×H, the positions are R, R+W,
                // R+2W and R+3W on T, then R on T+H.
                Point[] expected =
                {
                    new Point(first.Right, first.Top),
                    new Point(first.Right + size.Width, first.Top),
                    new Point(first.Right + size.Width * 2, first.Top),
                    new Point(first.Right + size.Width * 3, first.Top),
                    new Point(first.Right, first.Top + size.Height),
                };
                Assert.Equal(expected, panels.Select(p => Gui.Run(() => p.Location)));

                // Moving the main window moves the panels with it. At (10, 20) the second panel
                // sits at 10 + main width + W.
                Gui.Do(() => main.Location = new Point(10, 20));
                Assert.Equal(new Point(10 + first.Width + size.Width, 20), Gui.Run(() => panels[1].Location));
                Assert.Equal(new Point(10 + first.Width, 20 + size.Height), Gui.Run(() => panels[4].Location));

                // Closing the first panel shifts the rest up one slot. Its focus thread must end
                // within 5 s first.
                Gui.Do(() => panels[0].Close());
                Assert.True(Gui.WaitFor(() => !((Thread)typeof(OperationPanel).GetField("SNTextFocus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panels[0])).IsAlive, 5));
                Assert.Equal(new Point(10 + first.Width, 20), Gui.Run(() => panels[1].Location));

                // After a scan, the next panel takes the yellow/orange caption and the focus.
                // Panels further along keep RoyalBlue.
                Panel.Scan(panels[1], "SN-NEXT-1");
                Assert.True(Gui.WaitFor(() => panels[2].CaptionBackColorTop == Color.Yellow && panels[2].CaptionBackColorBottom == Color.Orange, 5));
                Assert.True(Gui.WaitFor(() => Gui.Find<TextBox>(panels[2], "SNText").Focused, 5));
                Assert.Equal(Color.RoyalBlue, Gui.Run(() => panels[3].CaptionBackColorTop));

                // OnDoubleClick is protected, so it is invoked by reflection. A double-click on
                // the serial box restores the RoyalBlue/Cyan caption.
                Gui.Do(() => typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Gui.Find<TextBox>(panels[2], "SNText"), new object[] { EventArgs.Empty }));
                Assert.Equal(Color.RoyalBlue, Gui.Run(() => panels[2].CaptionBackColorTop));
                Assert.Equal(Color.Cyan, Gui.Run(() => panels[2].CaptionBackColorBottom));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests in the collection start with
                // no windows or ports left open.
                World.CloseAll();
                foreach (TvPort port in ports)
                {
                    port.Dispose();
                }
            }
        }
    }
}
