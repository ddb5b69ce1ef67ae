/*
 * Login window that sets up local folders and an SQLite report database when constructed, then on
 * the button click picks an access level, checks for an upgrade and opens either the upgrade
 * window or the main form. The ErrorDB connection opened in the constructor is passed to the
 * login, upgrade-check and Upgrade calls, and is closed before Form1 is shown. On load the window
 * fills the account box from saved config and exits if another instance is running.
 */
using CCWin;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Data.SQLite;

namespace LorviNo
{
    public partial class login : Skin_Color
    {
        /// <summary>
        /// Static, so both service addresses are shared by every login instance and start from
        /// their Officialurl values.
        /// </summary>
        public static string Loginurl_Now = Loginurl.Officialurl;
        public static string UpgradeCheck = UpgradeUrl.Officialurl;
        /// <summary>
        /// Access level handed to Form1: 1 for the master account, 3 for the offline account, 0
        /// after a successful online login, and 2 when either field is blank.
        /// </summary>
        public int enable;
        private string path = AppDomain.CurrentDomain.BaseDirectory;
        LoginOutput loginOutput1 = new LoginOutput();
        SQLiteConnection ErrorDB;
        private string ErrorDBPath = AppDomain.CurrentDomain.BaseDirectory+ "\\Error.db";

        public login()
        {
            InitializeComponent();
            AccountText.Focus();
            CommonMethod.CreateDirectory(path + "\\download");
            CommonMethod.CreateDirectory(path + "\\Keys");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\CIKEY");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\DeviceID");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\ESN");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\HDCPKEY");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\HDCPKEY22");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\MAC");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\Widevine");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\WiDi");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\Attestation");
            CommonMethod.CreateDirectory(path + "\\Keys\\Demo\\MGK");
            // Tables are created only for a newly made file; an existing Error.db is reused
            // without checking its tables.
            if(!File.Exists(ErrorDBPath) && SQLiteHelper.NewDbFile(ErrorDBPath))
            {
                SQLiteHelper.NewTable(ErrorDBPath, "ErrorReport", "(ID INTEGER PRIMARY KEY AUTOINCREMENT,url varchar,content varvhar,gener_date DATETIME DEFAULT (datetime(CURRENT_TIMESTAMP,'localtime')),report_date DATETIME)");
                SQLiteHelper.NewTable(ErrorDBPath, "CopyDelayReport", "(ID INTEGER PRIMARY KEY AUTOINCREMENT,bid varchar,url varchar,content varvhar,copy_date DATETIME DEFAULT (datetime(CURRENT_TIMESTAMP,'localtime')),report_date DATETIME)");
                SQLiteHelper.NewTable(ErrorDBPath, "ProductionCount", "(bid varchar,count varchar)");
            }
            // The connection stays open while this form waits for input, so a failed login can be
            // retried on the same connection.
            if (ErrorDB == null)
            {
                ErrorDB = new SQLiteConnection("data source=" + ErrorDBPath);
                ErrorDB.Open();
            }
        }
        private void skinButton1_Click(object sender, EventArgs e)
        {
            // The master account is checked before the offline one, so credentials matching both
            // get level 1; these two paths never contact the server.
            if (PwdText.Text == APPconfigHelper.ReadConfig("MasterPassword") as string && AccountText.Text == APPconfigHelper.ReadConfig("MasterAccount") as string)
            {
                enable = 1;
            }else if(PwdText.Text == APPconfigHelper.ReadConfig("OfflinePassword") as string && AccountText.Text == APPconfigHelper.ReadConfig("OfflineAccount") as string)
            {
                enable = 3;
            }
            else if (PwdText.Text.Trim().Length > 0 && AccountText.Text.Trim().Length > 0)
            {
                // On failure the handler returns early, leaving the form shown and ErrorDB open.
                if (CommonMethod.UserLogin(Loginurl_Now, AccountText.Text, PwdText.Text, CommonMethod.GetMacAddress(), ErrorDB, out loginOutput1))
                {
                    enable = 0;
                    // Saved factory values are what the later upgrade check reads; the master,
                    // offline and blank paths reuse whatever was saved before.
                    APPconfigHelper.WriteConfig("FactoryName", loginOutput1.factoryname);
                    APPconfigHelper.WriteConfig("FactoryNum", loginOutput1.factorynum);
                }
                else
                {
                    MessageBox.Show(LResource.LoginFail + "\r\n" + loginOutput1.msg);
                    return;
                }
            }
            else
            {
                enable = 2;
            }
            CommonMethod.FactoryName = APPconfigHelper.ReadConfig("FactoryName").ToString();
            UpgradeMsgList upgradeMsgList = new UpgradeMsgList();
            string FactoryNum = APPconfigHelper.ReadConfig("FactoryNum").ToString().Trim();
            // An empty factory number skips the upgrade check, shows the login prompt and still
            // opens Form1.
            if(FactoryNum.Length > 0)
            {
                try
                {
                    if (CommonMethod.UpgradeCheck(UpgradeCheck, FactoryNum, ErrorDB, out upgradeMsgList))
                    {
                        // CompareVersion receives the server's version first and the running
                        // assembly's version second; a true result opens the upgrade window.
                        if (CommonMethod.CompareVersion(upgradeMsgList.upgrade.version, Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                        {

                            Upgrade upgrade = new Upgrade(ErrorDB, upgradeMsgList.upgrade.fileurl, FactoryNum);
                            // This form is not hidden here and ErrorDB stays open, since Upgrade
                            // takes the same connection.
                            upgrade.Show();
                        }
                        else
                        {
                            ErrorDB.Close();
                            ErrorDB.Dispose();
                            Form1 Form1 = new Form1(enable);
                            Form1.Show();
                            this.Hide();
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.UpgradeCheckFail);
                        ErrorDB.Close();
                        ErrorDB.Dispose();
                        Form1 Form1 = new Form1(enable);
                        Form1.Show();
                        this.Hide();
                    }
                }
                catch (Exception ex)
                {
                    // Shows the current TLS protocol setting, the exception text and the generic
                    // failure, then continues to Form1 as the failure branch does.
                    MessageBox.Show(ServicePointManager.SecurityProtocol.ToString());
                    MessageBox.Show(ex.Message);
                    MessageBox.Show(LResource.UpgradeCheckFail);
                    ErrorDB.Close();
                    ErrorDB.Dispose();
                    Form1 Form1 = new Form1(enable);
                    Form1.Show();
                    this.Hide();
                }
            }
            else
            {
                ErrorDB.Close();
                ErrorDB.Dispose();
                MessageBox.Show(LResource.PleaseLogin);
                Form1 Form1 = new Form1(enable);
                Form1.Show();
                this.Hide();
            }
        }

        public string format(uint data, uint length)
        {
            // Builds a format like "{0:D5}" from length, so format(42, 5) gives "00042"; longer
            // numbers keep all their digits.
            return string.Format("{0:D" + length.ToString() + "}", data);
        }

        private void login_Load(object sender, EventArgs e)
        {
            AccountText.Text = APPconfigHelper.ReadConfig("FactoryName").ToString();
            // The result includes this process itself when the names match, so more than one entry
            // means another copy is already running.
            Process[] myProcesses = Process.GetProcessesByName("DRATAVIK Factory Tools");
            if (myProcesses.GetLength(0) > 1)
            {
                MessageBox.Show(LResource.AlreadyRun);
                System.Windows.Forms.Application.Exit();
            }
        }
    }
}
