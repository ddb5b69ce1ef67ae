/*
 * Tests the login window and the main window. Logging in must open a main window filled from
 * Config.json. Changes made in the main window must be written to Config.json at once and come
 * back in a new main window. The tests also cover loading a white-balance file through the file
 * dialog, and the COM port and order checks on Submit. Gui answers every message box, so each
 * click returns.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorviNo.Tests
{
    [Collection("Program")]
    public class MainWindowTests : ProgramTest
    {
        /// <summary>
        /// Reads what the program has saved to disk, without closing any window.
        /// </summary>
        private static JObject SavedConfig()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(World.Base, "Config.json")));
        }

        /// <summary>
        /// Both rows log in and open the main window; only the masteruser row shows
        /// CreateKeyManually.
        /// </summary>
        [Theory]
        [InlineData("masteruser", "masteruser", true)]
        [InlineData("", "", false)]
        public void LoginWithoutSavedFactoryOpensTheMainWindow(string account, string password, bool manualDatabase)
        {
            // Config values chosen so the main window's fields can be checked against them.
            World.Fresh(config => { config["ChannelSelect"] = "Asia"; config["Baudrate"] = "9600"; config["LastOrder"] = "ORDER7"; });
            login window = Gui.Run(() => { login l = new login(); l.Show(); return l; });
            Gui.Do(() =>
            {
                Gui.Find<TextBox>(window, "AccountText").Text = account;
                Gui.Find<TextBox>(window, "PwdText").Text = password;
            });
            World.Click(window, "skinButton1");

            Assert.True(Gui.Shown(LResource.PleaseLogin));
            Form1 main = Gui.OpenForms<Form1>().Single();
            Gui.Do(() =>
            {
                Assert.False(window.Visible);
                Assert.True(main.Visible);
                // The title is a space followed by the assembly version.
                Assert.Equal(" " + typeof(Form1).Assembly.GetName().Version, main.Text);
                // The COM list must match the machine's serial port names.
                Assert.Equal(SerialPort.GetPortNames(), Gui.Find<ComboBox>(main, "TVCOM").Items.Cast<string>());
                Assert.Equal(new[] { "115200", "9600" }, Gui.Find<ComboBox>(main, "TVBaud").Items.Cast<string>());
                Assert.Equal("9600", Gui.Find<ComboBox>(main, "TVBaud").SelectedItem);
                Assert.Equal(new[] { "Europe", "Asia", "America", "Africa" }, Gui.Find<ComboBox>(main, "ChannelList").Items.Cast<string>());
                Assert.Equal("Asia", Gui.Find<ComboBox>(main, "ChannelList").SelectedItem);
                Assert.Equal(6, Gui.Find<ComboBox>(main, "OSDList").Items.Count);
                Assert.Equal("English", Gui.Find<ComboBox>(main, "SHOPList").SelectedItem);
                Assert.Equal("ORDER7", Gui.Find<TextBox>(main, "OrderText").Text);
                Assert.Equal(manualDatabase, Gui.Find<Button>(main, "CreateKeyManually").Visible);
                // After this login, the channel list and Preload are both disabled.
                Assert.False(Gui.Find<ComboBox>(main, "ChannelList").Enabled);
                Assert.False(Gui.Find<CheckBox>(main, "Preload").Enabled);
            });
        }

        [Fact]
        public void SettingsAreSavedToConfigJsonAndRestored()
        {
            World.Fresh();
            Form1 main = World.MainWindow(3);
            Gui.Do(() =>
            {
                Gui.Find<CheckBox>(main, "WriteOSD").Checked = true;
                Gui.Find<ComboBox>(main, "ChannelList").SelectedItem = "Africa";
                Gui.Find<CheckBox>(main, "BarcodeLimit").Checked = true;
                Gui.Find<NumericUpDown>(main, "BarCodeLengthText").Value = 12;
                Gui.Find<TextBox>(main, "BarCodeKeyCodeText").Text = "AB";
                Gui.Find<NumericUpDown>(main, "PID_Num").Value = 58;
                Gui.Find<CheckBox>(main, "Preload").Checked = true;
            });
            // Each change is saved as soon as it is made, with every value stored as a string
            // ("True", "12").
            JObject saved = SavedConfig();
            Assert.Equal("True", (string)saved["WriteOSDLanguage"]);
            Assert.Equal("Africa", (string)saved["ChannelSelect"]);
            Assert.Equal("True", (string)saved["BarcodeLimit"]);
            Assert.Equal("12", (string)saved["BarcodeLength"]);
            Assert.Equal("AB", (string)saved["BarcodeKeyword"]);
            Assert.Equal("58", (string)saved["Custom_ProjectID"]);
            Assert.Equal("True", (string)saved["Preload"]);

            World.CloseAll();
            // A new main window must read every value back from Config.json.
            main = World.MainWindow(3);
            Gui.Do(() =>
            {
                Assert.True(Gui.Find<CheckBox>(main, "WriteOSD").Checked);
                Assert.Equal("Africa", Gui.Find<ComboBox>(main, "ChannelList").SelectedItem);
                Assert.True(Gui.Find<CheckBox>(main, "BarcodeLimit").Checked);
                Assert.Equal(12, Gui.Find<NumericUpDown>(main, "BarCodeLengthText").Value);
                Assert.Equal("AB", Gui.Find<TextBox>(main, "BarCodeKeyCodeText").Text);
                Assert.Equal(58, Gui.Find<NumericUpDown>(main, "PID_Num").Value);
                Assert.True(Gui.Find<CheckBox>(main, "Preload").Checked);
            });
        }

        [Fact]
        public void WhiteBalanceFileLoadsItsNineValuesAndKeepsItsPath()
        {
            World.Fresh();
            string wba = Path.Combine(World.Base, "test.wba");
            // Nine values. Negative ones must come back as their two's-complement bytes: -4 is
            // 252, -3 is 253, -6 is 250 and -7 is 249.
            File.WriteAllText(wba, "[WBA value:]\r\nHDMI white R:=128\r\nHDMI white G:=127\r\nHDMI white B:=126\r\nCool white R:=-4\r\nCool white G:=-3\r\nCool white B:=0\r\nWarm white R:=5\r\nWarm white G:=-6\r\nWarm white B:=-7\r\n");
            Form1 main = World.MainWindow(3);
            // Picks the first COM port and keeps its name to compare with the saved COM.
            string com = Gui.Run(() => { ComboBox box = Gui.Find<ComboBox>(main, "TVCOM"); box.SelectedIndex = 0; return (string)box.SelectedItem; });
            // Gui types this path into the next file dialog and presses Open.
            Gui.ChooseFile(wba);
            World.Click(main, "skinButton1");

            Assert.True(Gui.Shown(LResource.LoadWBsuccess));
            // The loaded values live in a private field, which is read by reflection.
            FunctionSetting setting = (FunctionSetting)typeof(Form1).GetField("functionSetting1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            Assert.Equal(new byte[] { 128, 127, 126 }, setting.NormalRGB);
            Assert.Equal(new byte[] { 252, 253, 0 }, setting.CoolRGB);
            Assert.Equal(new byte[] { 5, 250, 249 }, setting.WarmRGB);
            // Loading saves the file's path and the chosen COM port.
            Assert.Equal(wba, (string)SavedConfig()["WhiteBalancePath"]);
            Assert.Equal(com, (string)SavedConfig()["COM"]);
            Gui.Do(() => Gui.Find<CheckBox>(main, "WriteWB").Checked = true);
            // Ticking WriteWB is saved at once as well.
            Assert.Equal("True", (string)SavedConfig()["WriteWhiteBalance"]);

            World.CloseAll();
            main = World.MainWindow(3);
            Gui.Do(() =>
            {
                Assert.Equal(wba, Gui.Find<TextBox>(main, "WBPath").Text);
                Assert.Equal(com, Gui.Find<ComboBox>(main, "TVCOM").SelectedItem);
                Assert.True(Gui.Find<CheckBox>(main, "WriteWB").Checked);
            });
        }

        [Fact]
        public void SubmitNeedsAComPortAndAnOrder()
        {
            // LastOrder fills the order box, so the first Submit can only fail for the missing COM
            // port.
            World.Fresh(config => config["LastOrder"] = "ORDER7");
            Form1 main = World.MainWindow(3);
            World.Click(main, "OrderSubmit");
            Assert.True(Gui.Shown(LResource.TVCOMNullError));

            Gui.Do(() =>
            {
                ComboBox com = Gui.Find<ComboBox>(main, "TVCOM");
                com.SelectedIndex = 0;
                // An order of one space counts as empty, and no panel opens.
                Gui.Find<TextBox>(main, "OrderText").Text = " ";
            });
            World.Click(main, "OrderSubmit");
            Assert.True(Gui.Shown(LResource.OrderNullError));
            Assert.Empty(Gui.OpenForms<OperationPanel>());
        }
    }
}
