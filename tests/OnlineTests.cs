using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace LorviNo.Tests
{
    [Collection("Program")]
    public class OnlineTests
    {
        private const string Order = "LV24060101";

        private static byte[] Hex(string hex)
        {
            return SerialInit.HexToByte(hex);
        }

        [Fact]
        public void ScanRunsTheWholePassWithKeysFromTheKeyServer()
        {
            World.Fresh(config =>
            {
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

                FactoryServer.Record report = World.Server.Reports.Single(r => r.Fields["sn"] == "SN-ONLINE-1");
                TVBoard.Board board = port.Board;
                Assert.Equal(Encoding.ASCII.GetBytes(report.Fields["deviceid"]), board.Stored("DID"));
                Assert.Equal(Hex(report.Fields["mac"].Replace("-", "")), board.Stored("MAC"));
                Assert.Equal(Hex(report.Fields["hdcpkey"]), board.Stored("HDCP"));
                Assert.Equal(Hex(report.Fields["hdcpkey2"]), board.Stored("HDCP22"));
                Assert.Equal(Hex(report.Fields["widevine"]), board.Stored("Widevine"));
                Assert.Equal(report.Fields["attestationmd5"], BitConverter.ToString(MD5.Create().ComputeHash(board.Stored("Attestation"))).Replace("-", "").ToLower(), StringComparer.OrdinalIgnoreCase);
                Assert.Equal(new byte[] { 0x00 }, board.Stored("Channel"));
                Assert.Equal(new byte[] { 0x01 }, board.Stored("OSDLanguage"));
                Assert.Equal(new byte[] { 0x00 }, board.Stored("ShopLanguage"));
                Assert.Equal(new byte[] { 58 }, board.Stored("ProjectId"));
                Assert.NotNull(board.Stored("WBInit"));
                Assert.True(Gui.Shown(LResource.FindWBfromServer));
                Assert.Equal(new byte[] { 128, 134, 138 }, board.Stored("WBNormal"));
                Assert.Equal(new byte[] { 120, 130, 146 }, board.Stored("WBCool"));
                Assert.Equal(Encoding.ASCII.GetBytes("Lorvi"), board.Stored("RokuBrand"));
                Assert.Equal(new byte[] { 24, 6, 25 }, board.Stored("RokuProductionDate"));
                Assert.Equal(new byte[] { 2 }, board.Stored("RokuRemoteType"));
                Assert.Contains(board.Requests(), r => r.SequenceEqual(new byte[] { 0x10, 0x00 }));

                foreach (string label in new[] { "m_writedid", "m_checkdid", "m_readdid", "m_writemac", "m_readhdcp22", "m_readattestation", "m_readesn" })
                {
                    Assert.Equal("OK", Panel.Text(panel, label));
                }
                Assert.NotEqual("0", Panel.Text(panel, "UsingTime_Text"));
                Assert.True(Gui.Run(() => Gui.Find<Button>(panel, "skinButton2").Enabled));
                Assert.True(Gui.WaitFor(() => Panel.Text(main, "ProductionNum_Text") == "1", 5));
            }
        }
    }
}
