/*
 * Drives the program's offline mode end to end through its login window, main window and operation
 * panels, with a TvPort standing in for the TV on each test's port. Each test first calls Fresh,
 * which resets the world with local project id 58, turns off the client type and software version
 * checks, and deletes the order's key folders and its record file. Put then lays key files into
 * Keys/<order>/<type> before the order is submitted and a serial scanned. The asserts compare what
 * the port's board stored with the files left behind or still locked, the order's SQLite database
 * and the <order>.txt record.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorviNo.Tests
{
    /// <summary>
    /// Offline mode (login offline/offline): keys from the folders Keys/&lt;order&gt;/&lt;type&gt;
    /// and the order's local key database, no server.
    /// </summary>
    [Collection("Program")]
    public class OfflineTests : ProgramTest
    {
        /// <summary>
        /// Order shared by most tests here, so each one resets it with Fresh before laying its own
        /// key files.
        /// </summary>
        private const string Order = "OFF24060101";

        /// <summary>
        /// With the default empty type, Path.Combine leaves the order's own folder, which Fresh
        /// deletes recursively.
        /// </summary>
        private static string Folder(string order, string type = "")
        {
            return Path.Combine(World.Base, "Keys", order, type);
        }

        /// <summary>
        /// Creates the type folder first, since WriteAllBytes does not create missing directories,
        /// and returns the full path so tests can later check that file's existence and locks.
        /// </summary>
        private static string Put(string order, string type, string name, byte[] content)
        {
            Directory.CreateDirectory(Folder(order, type));
            string file = Path.Combine(Folder(order, type), name);
            File.WriteAllBytes(file, content);
            return file;
        }

        /// <summary>
        /// Each byte is its index cast to byte, so values wrap past 255: Bytes(5, 4) is 4,5,6,7,8,
        /// and Bytes(308, 1) runs 1..255 and then 0..52.
        /// </summary>
        private static byte[] Bytes(int length, int seed)
        {
            return Enumerable.Range(seed, length).Select(i => (byte)i).ToArray();
        }

        /// <summary>
        /// A fresh world for the order, without its key folders and its record file, with the local
        /// project id 58 and, unless configure turns them back on, no client type or software
        /// version check (offline panels have neither to compare with).
        /// </summary>
        private static void Fresh(string order, Action<JObject> configure = null)
        {
            // Called with the order as its second argument, and the configure callback runs last,
            // so a test can switch the two WriteDone checks back on.
            World.Fresh(config =>
            {
                config["Custom_ProjectID"] = "58";
                config["WriteDone"]["ClientType"] = false;
                config["WriteDone"]["SoftwareVersion"] = false;
                configure?.Invoke(config);
            }, order);
            // Removes the key folders of earlier tests, so the counts a test asserts come only
            // from the files it puts.
            if (Directory.Exists(Folder(order)))
            {
                Directory.Delete(Folder(order), true);
            }
            // Relative path, so the record file lives in the working directory; File.Delete does
            // not throw when the file is absent.
            File.Delete(order + ".txt");
        }

        /// <summary>
        /// Whether the file opens for reading alongside others that share it as share says.
        /// </summary>
        private static bool Opens(string file, FileShare share)
        {
            try
            {
                // With FileShare.None this fails while any other handle is open on the file, and
                // with FileShare.ReadWrite it fails when another holder shares nothing. Only
                // IOException counts as not opening.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, share))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the keys column value exactly as the program does, discarding the md5 output, so
        /// rows inserted by hand match the rows the program reads.
        /// </summary>
        private static string KeyRow(string did, string mac = "")
        {
            string keys, md5;
            CommonMethod.CreateDBkeyString(new KeyInfo { DID = did, Mac = mac }, out keys, out md5);
            return keys;
        }

        [Fact]
        public void OfflineLoginMakesTheKeyFoldersAndSubmitOpensALocalPanelOnANewOrderDatabase()
        {
            Fresh(Order);
            // Ten key type folders that the offline login is expected to create under Keys/Demo.
            string[] types = { "CIKEY", "DeviceID", "ESN", "HDCPKEY", "HDCPKEY22", "MAC", "Widevine", "WiDi", "Attestation", "MGK" };
            // Deletes Keys/Demo and download beforehand, so the asserts that follow prove the
            // login creates them.
            foreach (string folder in new[] { Folder("Demo"), Path.Combine(World.Base, "download") })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            using (TvPort port = new TvPort(112, "V1", "CT"))
            {
                login window = Gui.Run(() => { login l = new login(); l.Show(); return l; });
                Gui.Do(() =>
                {
                    Gui.Find<TextBox>(window, "AccountText").Text = "offline";
                    Gui.Find<TextBox>(window, "PwdText").Text = "offline";
                });
                World.Click(window, "skinButton1");
                Assert.All(types, type => Assert.True(Directory.Exists(Folder("Demo", type))));
                Assert.True(Directory.Exists(Path.Combine(World.Base, "download")));

                Form1 main = Gui.OpenForms<Form1>().Single();
                // After the offline login, both the channel list and the preload box on the main
                // window must be usable.
                Assert.True(Gui.Run(() => Gui.Find<ComboBox>(main, "ChannelList").Enabled && Gui.Find<CheckBox>(main, "Preload").Enabled));
                OperationPanel panel = Panel.Submit(main, port.Name, Order);
                Assert.True(Gui.Shown(LResource.LocalKeyMode));
                Assert.Equal("58", Panel.Text(panel, "ProjectIDText"));
                // group_concat over names sorted in the subquery gives a fixed string: a new order
                // database holds exactly the tables keys, mid and report, and keys starts empty.
                Assert.Equal("keys,mid,report", World.Sql(Order, "select group_concat(name) from (select name from sqlite_master where type='table' order by name)"));
                Assert.Equal(0L, World.Sql(Order, "select count(*) from keys"));
            }
        }

        [Fact]
        public void PreloadOpensThePanelOnlyFromACompleteOrderDatabase()
        {
            // Turns preload on and brings both WriteDone checks back, so the client type and
            // version must come from the order database's mid row.
            Fresh(Order, config =>
            {
                config["Preload"] = "True";
                config["WriteDone"]["ClientType"] = true;
                config["WriteDone"]["SoftwareVersion"] = true;
            });
            using (TvPort port = new TvPort(111, "V8-OFF-PRELOAD", "LV40OFF"))
            {
                Form1 main = World.MainWindow(3);
                // No order database exists yet, so the submit opens no panel and shows
                // NofoundLocalDB.
                Assert.Null(Panel.Submit(main, port.Name, Order));
                Assert.True(Gui.Shown(LResource.NofoundLocalDB));

                // Builds the order database by hand, with @p0 bound to Order and @p1 to the key
                // row for DID LVPRE0001. The mid row carries status '0', which the next submit
                // refuses as LocalDBIncomplete.
                World.Sql(Order, "create table keys(sn varchar,keys varchar,copy_date DATETIME,report_date DATETIME);"
                    + "create table mid(bid varchar,number varchar,pid varchar,ctype varchar,version varchar,host varchar,purl varchar,psize varchar,pmd5 varchar,status varchar,start_date DATETIME,finish_date DATETIME,desc varchar);"
                    + "create table rokuCustomer(ordernum varchar,region varchar,brand varchar,oemmodel varchar,supporturl varchar,supportphone varchar,productiondate varchar,remotetype varchar);"
                    + "create table whitebalance(ordernum varchar,hdmirgain varchar,hdmiggain varchar,hdmibgain varchar,nrgain varchar,nggain varchar,nbgain varchar,lrgain varchar,lggain varchar,lbgain varchar);"
                    + "insert into mid(bid,pid,ctype,version,status) values(@p0,'63','LV40OFF','V8-OFF-PRELOAD','0');"
                    + "insert into rokuCustomer values(@p0,'US','Lorvi','40LV','www.lorvi.example','1-800-555-0199','24-6-25','2');"
                    + "insert into whitebalance values(@p0,'128','130','132','-2','-4','-6','-8','-10','-12');"
                    + "insert into keys(sn,keys) values('SN-PRE-1',@p1)", Order, KeyRow("LVPRE0001"));
                Assert.Null(Panel.Submit(main, port.Name, Order));
                Assert.True(Gui.Shown(LResource.LocalDBIncomplete));

                // Status '1' marks the mid row complete, and only then does the submit open a
                // panel.
                World.Sql(Order, "update mid set status='1'");
                OperationPanel panel = Panel.Submit(main, port.Name, Order);
                // Three Submit calls in this test, including the two that opened no panel, each
                // expected to show LocalKeyMode once.
                Assert.Equal(3, Gui.Messages.Count(m => m == LResource.LocalKeyMode));
                Assert.Equal("LV40OFF", Panel.Text(panel, "ClientTypeText"));
                Assert.Equal("V8-OFF-PRELOAD", Panel.Text(panel, "SVText"));
                // Project id 63 comes from the mid row's pid and replaces the configured 58.
                Assert.Equal("63", Panel.Text(panel, "ProjectIDText"));
                Assert.Equal("Roku:", Panel.Text(panel, "ProductMsg_Text"));
                Assert.EndsWith(Order + ".db", Panel.Text(panel, "WBPathText"));

                Panel.Scan(panel, "SN-PRE-1");
                Assert.Equal("OK", Panel.Result(panel));
                TVBoard.Board board = port.Board;
                Assert.Equal(Encoding.ASCII.GetBytes("LVPRE0001"), board.Stored("DID"));
                Assert.Equal(new byte[] { 63 }, board.Stored("ProjectId"));
                Assert.Equal(Encoding.ASCII.GetBytes("Lorvi"), board.Stored("RokuBrand"));
                Assert.Equal(new byte[] { 128, 130, 132 }, board.Stored("WBNormal"));
                // The l-gains -8, -10, -12 land in WBCool as the two's-complement bytes 248, 246,
                // 244, and the n-gains -2, -4, -6 land in WBWarm as 254, 252, 250.
                Assert.Equal(new byte[] { 248, 246, 244 }, board.Stored("WBCool"));
                Assert.Equal(new byte[] { 254, 252, 250 }, board.Stored("WBWarm"));
            }
        }

        [Fact]
        public void ScanWritesOneKeyFilePerTickedTypeThenDeletesThemAndRecordsTheBoard()
        {
            Fresh(Order, config => config["LocalSize"]["CI"] = 3);
            // Each DID is 5 + 33 + 2 = 40 characters, differing only in the last two.
            string[] dids = { "LVDID" + new string('7', 33) + "01", "LVDID" + new string('7', 33) + "02" };
            string[] didFiles = dids.Select((did, i) => Put(Order, "DeviceID", i + ".did", Encoding.ASCII.GetBytes(did))).ToArray();
            byte[] mac = { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 };
            string macFile = Put(Order, "MAC", "1.bin", mac);
            Put(Order, "HDCPKEY", "1.bin", Bytes(308, 1));
            Put(Order, "ESN", "1.bin", Bytes(140, 2));
            Put(Order, "Widevine", "1.bin", Bytes(77, 3));
            Put(Order, "Attestation", "1.bin", Bytes(5, 4));
            using (TvPort port = new TvPort(110, "V1", "CT"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(3), port.Name, Order);
                Assert.Equal("2", Panel.Text(panel, "DIDCount"));
                Assert.Equal("1", Panel.Text(panel, "MacCount"));

                Panel.Scan(panel, "SN-OFF-1");
                // Waits until the DID is written, so the lock check below runs mid-pass.
                Assert.True(Gui.WaitFor(() => Panel.Text(panel, "m_writedid") == "OK"));
                // While the pass runs, the MAC file cannot be opened even with full sharing, so it
                // is held exclusively until the pass ends.
                Assert.False(Opens(macFile, FileShare.ReadWrite));
                Assert.Equal("OK", Panel.Result(panel));

                TVBoard.Board board = port.Board;
                // Which of the two DID files the pass takes is not fixed, so the used one is found
                // from what the board stored.
                int used = Array.IndexOf(dids, Encoding.ASCII.GetString(board.Stored("DID")));
                Assert.Equal(mac, board.Stored("MAC"));
                Assert.Equal(Bytes(308, 1), board.Stored("HDCP"));
                Assert.Equal(Bytes(140, 2), board.Stored("ESN"));
                Assert.Equal(Bytes(77, 3), board.Stored("Widevine"));
                Assert.Equal(Bytes(5, 4), board.Stored("Attestation"));
                // No HDCPKEY22 file was put, so nothing is written to that slot.
                Assert.Null(board.Stored("HDCP22"));
                Assert.Equal(new byte[] { 58 }, board.Stored("ProjectId"));

                // Only the consumed DID file and the single MAC file are deleted, and the
                // on-screen counts drop to match.
                Assert.False(File.Exists(didFiles[used]));
                Assert.True(File.Exists(didFiles[1 - used]));
                Assert.False(File.Exists(macFile));
                Assert.Equal("1", Panel.Text(panel, "DIDCount"));
                Assert.Equal("0", Panel.Text(panel, "MacCount"));
                // The record line joins fields as key=value pairs with &, and the MAC is written
                // as plain hex without separators.
                Assert.Contains("sn=SN-OFF-1&deviceid=" + dids[used] + "&mac=001122334455&", File.ReadAllText(Order + ".txt"));
                Assert.True(Gui.WaitFor(() => Panel.Text(Gui.OpenForms<Form1>().Single(), "ProductionNum_Text") == "1", 5));
                // The keys column holds a JSON object, and copy_date being set marks the row as
                // copied.
                JObject stored = JObject.Parse((string)World.Sql(Order, "select keys from keys where sn='SN-OFF-1' and copy_date is not null"));
                Assert.Equal(dids[used], (string)stored["did"]);
                Assert.Equal("001122334455", (string)stored["mac"]);

                // The serial is now in the database as copied, and double writes are off.
                Panel.Scan(panel, "SN-OFF-1");
                // The second scan is refused with the copied-serial message, and the remaining DID
                // file is left in place.
                Assert.True(Gui.Shown(LResource.FindcopiedSN + "SN-OFF-1"));
                Assert.True(File.Exists(didFiles[1 - used]));
            }
        }

        [Fact]
        public void FailedBoardLeavesItsKeyFilesUnlockedForTheNext()
        {
            Fresh(Order);
            // 40 characters long, yet the DID is still rejected for its format; the message quotes
            // it without its padding.
            string did = Put(Order, "DeviceID", "1.did", Encoding.ASCII.GetBytes("ABC-123".PadRight(40, '0')));
            string mac = Put(Order, "MAC", "1.bin", Bytes(6, 9));
            using (TvPort port = new TvPort(113, "V1", "CT"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(3), port.Name, Order);
                Panel.Scan(panel, "SN-BAD-1");
                Assert.Equal("NG", Panel.Result(panel));
                Assert.True(Gui.Shown(LResource.DIDFormatError + "\r\nABC-123"));
                Assert.Null(port.Board.Stored("DID"));
                // After a failed pass, no handle is left on either file, so even an exclusive open
                // succeeds.
                Assert.True(Opens(did, FileShare.None));
                Assert.True(Opens(mac, FileShare.None));

                // Forty '8's pass the DID check, so the second scan fails on the 5-byte MAC file
                // instead.
                File.WriteAllBytes(did, Encoding.ASCII.GetBytes(new string('8', 40)));
                File.WriteAllBytes(mac, Bytes(5, 9));
                Panel.Scan(panel, "SN-BAD-2");
                Assert.Equal("NG", Panel.Result(panel));
                Assert.True(Gui.Shown(LResource.GetMacError + "\r\nFile size error."));
                Assert.True(Opens(did, FileShare.None));
                Assert.True(Opens(mac, FileShare.None));
                Assert.Equal("1", Panel.Text(panel, "DIDCount"));
                // Neither failure writes a record line or a keys row.
                Assert.False(File.Exists(Order + ".txt"));
                Assert.Equal(0L, World.Sql(Order, "select count(*) from keys"));
            }
        }

        [Fact]
        public void SerialInTheOrderDatabaseIsWrittenFromThereNotFromTheFolders()
        {
            Fresh(Order);
            string did = Put(Order, "DeviceID", "1.did", Encoding.ASCII.GetBytes(new string('9', 40)));
            using (TvPort port = new TvPort(115, "V1", "CT"))
            {
                OperationPanel panel = Panel.Submit(World.MainWindow(3), port.Name, Order);
                // Inserted after the submit but before the scan, so the keys for this serial come
                // from the database and the DID file and its count stay untouched.
                World.Sql(Order, "insert into keys(sn,keys) values('SN-DB-1',@p0)", KeyRow("LVDB0001", "A0B1C2D3E4F5"));
                Panel.Scan(panel, "SN-DB-1");
                Assert.Equal("OK", Panel.Result(panel));
                Assert.Equal(Encoding.ASCII.GetBytes("LVDB0001"), port.Board.Stored("DID"));
                Assert.Equal(new byte[] { 0xA0, 0xB1, 0xC2, 0xD3, 0xE4, 0xF5 }, port.Board.Stored("MAC"));
                Assert.True(File.Exists(did));
                Assert.Equal("1", Panel.Text(panel, "DIDCount"));
                // The record uses the DID taken from the database row.
                Assert.Contains("sn=SN-DB-1&deviceid=LVDB0001&", File.ReadAllText(Order + ".txt"));
            }
        }

        [Fact]
        public void OnlineFolderCountsAndFetchesItsKeysFromTheKeyServer()
        {
            const string order = "LV24060101";
            // The order name matches OnlineTests, so its keys come from the key server, and both
            // checks are on to compare with the board's values.
            Fresh(order, config =>
            {
                config["WriteDone"]["ClientType"] = true;
                config["WriteDone"]["SoftwareVersion"] = true;
            });
            // An empty file named Online in a type folder makes that type's count and keys come
            // from the server, while MAC stays folder-based here.
            string online = Put(order, "DeviceID", "Online", new byte[0]);
            Put(order, "Attestation", "Online", new byte[0]);
            string mac = Put(order, "MAC", "1.bin", Bytes(6, 20));
            try
            {
                using (TvPort port = new TvPort(114, "V8-T653T01-LF1V001", "LV55U7"))
                {
                    OperationPanel panel = Panel.Submit(World.MainWindow(3), port.Name, order);
                    int stock = World.Server.StockCount("DeviceID");
                    int attestations = World.Server.StockCount("Attestation_key");
                    // DIDCount shows the server's stock, not a folder file count.
                    Assert.Equal(stock.ToString(), Panel.Text(panel, "DIDCount"));

                    Panel.Scan(panel, "SN-ONL-1");
                    Assert.Equal("OK", Panel.Result(panel));
                    // One scan takes exactly one DeviceID and one Attestation key from the server
                    // stock.
                    Assert.Equal(stock - 1, World.Server.StockCount("DeviceID"));
                    Assert.Equal((stock - 1).ToString(), Panel.Text(panel, "DIDCount"));
                    Assert.Equal("V8-T653T01-LF1V001", Panel.Text(panel, "SVText"));
                    JObject keys = JObject.Parse((string)World.Sql(order, "select keys from keys where sn='SN-ONL-1'"));
                    Assert.Equal(Encoding.ASCII.GetBytes((string)keys["did"]), port.Board.Stored("DID"));
                    Assert.Equal(attestations - 1, World.Server.StockCount("Attestation_key"));
                    Assert.Equal(SerialInit.HexToByte((string)keys["attestation"]), port.Board.Stored("Attestation"));
                    Assert.Equal(Bytes(6, 20), port.Board.Stored("MAC"));
                    // The Online marker file survives the pass, while the MAC file it used is
                    // deleted.
                    Assert.True(File.Exists(online));
                    Assert.False(File.Exists(mac));
                }
            }
            finally
            {
                // Removes this order's key folders again, so the online tests that submit the same
                // order see no folder keys.
                Fresh(order);
            }
        }
    }
}
