/*
 * Tests order panels fed by the local key server. Start builds a fresh program set to Preload and
 * the local server, and builds the order's key database from a JSON package as a download would.
 * It then starts the server on that Keys folder. WithServer adds a simulated board on a tty, runs
 * the test against the first main window, and stops the server afterwards. The tests cover filling
 * the panel from the order message, writing a serial's keys to the board and recording the copy,
 * error messages for bad serials, and the cases that leave no panel open.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorviNo.Tests
{
    /// <summary>
    /// Panels that take their order and keys from the local key server (ServerConfig.UsingLocalServer
    /// with Preload), here the LocalKeyServer stand-in on 127.0.0.1:4530 serving the program's Keys
    /// folder.
    /// </summary>
    [Collection("Program")]
    public class LocalServerTests : ProgramTest
    {
        /// <summary>
        /// The order, version and client type go into both the database and the board, and the
        /// panel is then expected to show the same values.
        /// </summary>
        private const string Order = "LS24070101";
        private const string Version = "V8-T653T01-LS1V001";
        private const string ClientType = "LS50Q1";
        /// <summary>
        /// The folder the database is built in and the server serves.
        /// </summary>
        private static readonly string KeysDir = Path.Combine(World.Base, "Keys");

        // Every serial's keys; WiDi and MGK are left empty.
        private static readonly JObject KeyRecord = new JObject
        {
            ["did"] = "LSDID0A7Q9", ["mac"] = "0A-1B-2C-3D-4E-5F", ["hdcp"] = "A1B2C3D4E5", ["hdcp22"] = "22AA33BB",
            ["widi"] = "", ["widevine"] = "0F1E2D3C", ["esn"] = "E5E5010203", ["cikey"] = "C1C2C3", ["mgk"] = "",
            ["attestation"] = "A7A70102030405",
        };

        /// <summary>
        /// A fresh program set to the local server, Keys/&lt;Order&gt;.db built the way a downloaded
        /// key package is, with these serials, and the server started on it.
        /// </summary>
        private static LocalKeyServer.Server Start(bool roku, params string[] serials)
        {
            World.Fresh(config =>
            {
                // Preload and UsingLocalServer make Submit ask the server for the order; ServerIP
                // matches the address the server listens on.
                config["Preload"] = "True";
                config["ServerConfig"]["UsingLocalServer"] = true;
                config["ServerConfig"]["ServerIP"] = "127.0.0.1";
            }, Order);
            Directory.CreateDirectory(KeysDir);
            string package = Path.Combine(World.Base, "download", Order + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            // A JSON array with one object per serial; "key" holds the whole key record serialized
            // as a string, not a nested object.
            File.WriteAllText(package, new JArray(serials.Select(sn => new JObject { ["sn"] = sn, ["key"] = KeyRecord.ToString() })).ToString());
            // number is the serial count. pid "47" comes back as the panel's ProjectIDText and as
            // the ProjectId byte 47 on the board.
            MidAddress address = new MidAddress { order = Order, number = serials.Length.ToString(), pid = "47", ctype = ClientType, version = Version, host = "" };
            // Only a Roku order gets customer data; its remotetype "3" is later stored on the
            // board as RokuRemoteType 3, and without it the panel shows no Roku product text.
            RokuCustomer customer = roku ? new RokuCustomer { ordernum = Order, brand = "Lorvi", region = "US", oemmodel = "50LS", supporturl = "www.lorvi.example", supportphone = "1-800-555-0100", productiondate = "24-7-1", remotetype = "3" } : null;
            int count;
            string error;
            // The error text is the assertion message, so a failed build says why.
            Assert.True(Download.BuildKeyDatabase(package, address, customer, null, out count, out error), error);
            LocalKeyServer.Server server = new LocalKeyServer.Server("127.0.0.1", 4530, KeysDir);
            server.Start();
            return server;
        }

        /// <summary>
        /// Runs test with the server started on the order and a board on /dev/ttyUSB&lt;tty&gt;; at
        /// the end the server stops, which closes the panels still open.
        /// </summary>
        private static void WithServer(int tty, bool roku, string[] serials, Action<LocalKeyServer.Server, TvPort, Form1> test)
        {
            LocalKeyServer.Server server = Start(roku, serials);
            try
            {
                // The using block disposes the board even when the test throws.
                using (TvPort port = new TvPort(tty, Version, ClientType))
                {
                    test(server, port, World.MainWindow(0));
                }
            }
            finally
            {
                // The server always stops, then the test waits up to 5 seconds for its panels to
                // close, so the next test starts with none open; the wait's result is not
                // asserted.
                server.Stop();
                Gui.WaitFor(() => !Gui.OpenForms<OperationPanel>().Any(), 5);
            }
        }

        private static string CopyDate(string sn)
        {
            // ifnull turns a never-copied serial into "", so an empty string means no copy was
            // recorded.
            return (string)World.Sql(Order, "select ifnull(copy_date,'') from keys where sn=@p0", sn);
        }

        private static bool Ticked(OperationPanel panel, string box)
        {
            // Controls are read on the window thread through Gui.Run.
            return Gui.Run(() => Gui.Find<CheckBox>(panel, box).Checked);
        }

        /// <summary>
        /// Submits the order and waits for the server's order message to fill the panel.
        /// </summary>
        private static OperationPanel Open(Form1 main, TvPort port)
        {
            OperationPanel panel = Panel.Submit(main, port.Name, Order);
            Assert.NotNull(panel);
            // ProjectIDText becoming "47" shows that the server's order message has reached the
            // panel.
            Assert.True(Gui.WaitFor(() => Panel.Text(panel, "ProjectIDText") == "47", 5));
            return panel;
        }

        [Fact]
        public void SubmitOpensAPanelFilledFromTheServersOrderMessage()
        {
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured in a synchronized writer, so writes from other threads
            // are safe while the test reads it.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                WithServer(120, true, new[] { "LS-1" }, (server, port, main) =>
                {
                    OperationPanel panel = Open(main, port);
                    Assert.True(Gui.Shown(LResource.ServerConnect));
                    Assert.Equal(ClientType, Panel.Text(panel, "ClientTypeText"));
                    Assert.Equal(Version, Panel.Text(panel, "SVText"));
                    Assert.StartsWith("Roku", Panel.Text(panel, "ProductMsg_Text"));
                    // The captured output must contain the local host name, ":orderNow:" and the
                    // order.
                    Assert.Contains(Dns.GetHostEntry("localhost").HostName + ":orderNow:" + Order, log.ToString());
                });
            }
            finally
            {
                // Restored in finally so that later tests write to the real console again.
                Console.SetOut(console);
            }
        }

        [Fact]
        public void ScanWritesTheServersKeysAndTheServerRecordsTheCopy()
        {
            WithServer(121, true, new[] { "LS-2", "LS-3" }, (server, port, main) =>
            {
                OperationPanel panel = Open(main, port);
                // The server's answers are slowed by AnswerDelay before the scan, and the result
                // must still come out OK.
                server.AnswerDelay = 1000;
                Panel.Scan(panel, "LS-2");
                Assert.Equal("OK", Panel.Result(panel));

                TVBoard.Board board = port.Board;
                // Each key is compared in its written form: the DID as ASCII text, the MAC with
                // its dashes removed and hex-decoded, and the rest hex-decoded.
                Assert.Equal(Encoding.ASCII.GetBytes((string)KeyRecord["did"]), board.Stored("DID"));
                Assert.Equal(SerialInit.HexToByte(((string)KeyRecord["mac"]).Replace("-", "")), board.Stored("MAC"));
                foreach (var key in new[] { Tuple.Create("hdcp", "HDCP"), Tuple.Create("hdcp22", "HDCP22"), Tuple.Create("widevine", "Widevine"), Tuple.Create("esn", "ESN"), Tuple.Create("cikey", "CI") })
                {
                    Assert.Equal(SerialInit.HexToByte((string)KeyRecord[key.Item1]), board.Stored(key.Item2));
                }
                // WiDi and MGK are empty in the record, so their boxes stay unticked.
                Assert.False(Ticked(panel, "WriteWiDi") || Ticked(panel, "WriteMGK"));
                Assert.Equal(new byte[] { 47 }, board.Stored("ProjectId"));
                Assert.Equal(new byte[] { 3 }, board.Stored("RokuRemoteType"));
                // The copy date may be written after the result shows, so the test waits for it;
                // LS-3 was never scanned and stays unrecorded.
                Assert.True(Gui.WaitFor(() => CopyDate("LS-2").Length > 0, 5));
                Assert.Equal("", CopyDate("LS-3"));
            });
        }

        [Fact]
        public void UnknownSerialAndServerErrorsAreShownAndThePanelGoesOn()
        {
            WithServer(122, false, new[] { "LS-5" }, (server, port, main) =>
            {
                // Every serial is marked as copied beforehand, so the scan of LS-5 must be turned
                // down.
                World.Sql(Order, "update keys set copy_date='2024-07-01 08:00:00'");
                OperationPanel panel = Open(main, port);
                Assert.DoesNotContain("Roku", Panel.Text(panel, "ProductMsg_Text"));

                Panel.Scan(panel, "LS-404");
                // An unknown serial's message ends with the serial, and nothing is ticked for
                // writing.
                Assert.True(Gui.Shown(LResource.FindNullSnInDB + "LS-404"));
                Assert.False(Ticked(panel, "WriteDID"));
                Panel.Scan(panel, "LS-5");
                Assert.True(Gui.WaitFor(() => Gui.Shown("Error: LS-5 already copied"), 5));
                // The panel goes on: its SN box is enabled again, it is not disposed, and no DID
                // reached the board.
                Assert.True(Gui.WaitFor(() => Gui.Find<TextBox>(panel, "SNText").Enabled && !panel.IsDisposed, 5));
                Assert.Null(port.Board.Stored("DID"));
            });
        }

        [Fact]
        public void NoPreloadAWrongOrderAndALostOrUnreachableServerLeaveNoPanel()
        {
            WithServer(123, false, new[] { "LS-6" }, (server, port, main) =>
            {
                Gui.Do(() => Gui.Find<CheckBox>(main, "Preload").Checked = false);
                // With Preload off, Submit opens no panel.
                Assert.Null(Panel.Submit(main, port.Name, Order));
                Gui.Do(() => Gui.Find<CheckBox>(main, "Preload").Checked = true);
                OperationPanel wrong = Panel.Submit(main, port.Name, "LS24079999");
                // An order the server doesn't know opens a panel that then closes.
                Assert.True(Gui.WaitFor(() => wrong.IsDisposed, 5));
                OperationPanel panel = Open(main, port);
                server.Stop();
                // Stopping the server closes the open panel, and a later Submit finds no server.
                Assert.True(Gui.WaitFor(() => panel.IsDisposed, 5));
                Assert.Null(Panel.Submit(main, port.Name, Order));

                // Built from the error code, so it matches the platform's own wording for a
                // refused connection.
                string refused = new SocketException((int)SocketError.ConnectionRefused).Message;
                // Gui.Messages keeps every box in the order it was shown: the config error from
                // Submit without Preload, then ServerConnect before each outcome (the wrong order,
                // the lost server, and the refused connection).
                Assert.Equal(new[] { LResource.ServerWrongConfig, LResource.ServerConnect, "Error order!", LResource.ServerConnect, "Server disconnect error", LResource.ServerConnect, refused }, Gui.Messages);
            });
        }
    }
}
