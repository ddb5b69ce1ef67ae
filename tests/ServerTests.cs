/*
 * Checks login against the factory server: a good login saves the factory name and number and
 * opens the main window, a bad one stays on login, a higher advertised version leads into the
 * Upgrade window, and a submit prunes old Error.db reports. LogIn fills the two text boxes and
 * clicks the login button. Tests that change AdvertisedVersion or MasterPassword restore them in
 * finally blocks.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LorviNo.Tests
{
    [Collection("Program")]
    public class ServerTests : ProgramTest
    {
        /// <summary>
        /// Returns the login window whether login succeeded or not, so callers can check it stayed
        /// visible.
        /// </summary>
        private static login LogIn(string account, string password)
        {
            login window = Gui.Run(() => { login l = new login(); l.Show(); return l; });
            Gui.Do(() =>
            {
                Gui.Find<TextBox>(window, "AccountText").Text = account;
                Gui.Find<TextBox>(window, "PwdText").Text = password;
            });
            World.Click(window, "skinButton1");
            return window;
        }

        [Fact]
        public void LoginSavesTheFactoryAndShowsItNextTime()
        {
            World.Fresh();
            // Advertising the program's own version means no upgrade is offered, so login goes
            // straight to the main window.
            World.Server.AdvertisedVersion = typeof(Form1).Assembly.GetName().Version.ToString();
            LogIn("factory01", "lorvi2024");

            Assert.Equal("Lorvi Test Factory", APPconfigHelper.ReadConfig("FactoryName"));
            Assert.Equal("F001", APPconfigHelper.ReadConfig("FactoryNum"));
            Form1 main = Gui.OpenForms<Form1>().Single();
            Assert.StartsWith("Lorvi Test Factory ", Gui.Run(() => main.Text));
            Assert.Empty(Gui.Messages);

            // A new login window fills AccountText with the saved factory name.
            login next = Gui.Run(() => { login l = new login(); l.Show(); return l; });
            Assert.Equal("Lorvi Test Factory", Gui.Run(() => Gui.Find<TextBox>(next, "AccountText").Text));
        }

        [Fact]
        public void WrongPasswordShowsTheServersReasonAndStaysOnLogin()
        {
            World.Fresh();
            login window = LogIn("factory01", "wrong");

            // The failure message is LoginFail, a CRLF, then the server's reason text.
            Assert.True(Gui.Shown(LResource.LoginFail + "\r\nWrong account or password"));
            Assert.Empty(Gui.OpenForms<Form1>());
            Assert.True(Gui.Run(() => window.Visible));
            // A failed login leaves FactoryNum empty.
            Assert.Equal("", APPconfigHelper.ReadConfig("FactoryNum"));

            // The built-in master account is the one the settings name.
            APPconfigHelper.WriteConfig("MasterPassword", "factory-secret");
            try
            {
                // With MasterPassword changed, the master account login fails too, giving two
                // LoginFail messages in all; the lock holds Gui.Messages still while it is
                // counted.
                LogIn("masteruser", "masteruser");
                lock (Gui.Messages)
                {
                    Assert.Equal(2, Gui.Messages.Count(m => m.StartsWith(LResource.LoginFail)));
                }
                Assert.Empty(Gui.OpenForms<Form1>());
            }
            finally
            {
                // Restored even if an assert fails, so later master logins, such as the
                // upgrade-check test's, still work.
                APPconfigHelper.WriteConfig("MasterPassword", "masteruser");
            }
        }

        [Fact]
        public void NewerVersionOpensTheUpgradeWindowWhichDownloadsIt()
        {
            World.Fresh();
            string file = Path.Combine(World.Base, "download", "DRATAVIK-Factory-Tools-upgrade.txt");
            // Deleted first so its existence afterwards proves the upgrade downloaded it.
            File.Delete(file);
            World.Server.AdvertisedVersion = "99.0.0.0";
            try
            {
                LogIn("factory01", "lorvi2024");
                Assert.True(Gui.WaitFor(() => Gui.Shown("The new version is in")));
            }
            finally
            {
                // Restored before the asserts below, so a failure there cannot leave later logins
                // facing an upgrade.
                World.Server.AdvertisedVersion = typeof(Form1).Assembly.GetName().Version.ToString();
            }
            Assert.True(File.Exists(file));
            Assert.Empty(Gui.OpenForms<Form1>());
            Assert.True(Gui.WaitFor(() => !Gui.OpenForms<Upgrade>().Any()));
        }

        [Fact]
        public void FailedUpgradeDownloadIsShownAndReported()
        {
            World.Fresh();
            login window = Gui.Run(() => new login());
            SQLiteConnection errorDB = new SQLiteConnection("data source=" + Path.Combine(World.Base, "Error.db"));
            errorDB.Open();
            // An upgrade url the test expects to fail, checked through the message and an
            // ErrorReport row naming the file.
            Gui.Do(() => new Upgrade(errorDB, World.Server.CentralUrl + "/download/missing.zip", "F001").Show());

            Assert.True(Gui.WaitFor(() => Gui.Shown("Upgrade download failed")));
            Assert.Equal(1, (long)World.Sql("Error", "select count(*) from ErrorReport where content like '%missing.zip%'"));
        }

        [Fact]
        public void FailedUpgradeCheckShowsItsNoticeAndOpensTheMainWindow()
        {
            World.Fresh();
            // FactoryNum F999 is saved before the master login; the upgrade check then fails, its
            // notice is shown and exactly one main window opens anyway.
            APPconfigHelper.WriteConfig("FactoryNum", "F999");
            LogIn("masteruser", "masteruser");

            Assert.True(Gui.Shown(LResource.UpgradeCheckFail));
            Assert.Single(Gui.OpenForms<Form1>());
        }

        [Fact]
        public void SubmitPrunesReportsSentOverThirtyDaysAgo()
        {
            World.Fresh();
            Form1 main = World.MainWindow(0);
            // Rows 31 and 40 days old are pruned; rows 2 days old, current, or never sent (null
            // report_date) stay, leaving 2 of 3 ErrorReport rows and 1 of 2 CopyDelayReport rows.
            World.Sql("Error", "insert into ErrorReport(url,content,report_date) values('u','old',datetime('now','-31 day')),('u','recent',datetime('now','-2 day')),('u','unsent',null)");
            World.Sql("Error", "insert into CopyDelayReport(bid,url,content,report_date) values('b','u','old',datetime('now','-40 day')),('b','u','recent',datetime('now'))");
            World.Click(main, "OrderSubmit");

            Assert.Equal(0, (long)World.Sql("Error", "select count(*) from ErrorReport where content='old'"));
            Assert.Equal(2, (long)World.Sql("Error", "select count(*) from ErrorReport"));
            Assert.Equal(0, (long)World.Sql("Error", "select count(*) from CopyDelayReport where content='old'"));
            Assert.Equal(1, (long)World.Sql("Error", "select count(*) from CopyDelayReport"));
        }
    }
}
