/*
 * Main window of a factory tool that prepares key data for a production order and opens
 * OperationPanel windows that carry it out, using the serial port, baud rate and writing options
 * chosen here. Settings live in Config.json: LoadJsonConfig fills the controls and the shared
 * FunctionSetting, ReadCheck, WriteCheck and WriteDone objects at load, and each control's change
 * handler writes its value back through SaveJsonConfig. OrderSubmit_Click validates the form,
 * then, depending on the local-server setting, the local-write mode and the Preload box, reads a
 * cached SQLite key database, builds one from downloaded JSON, or fetches order info online, and
 * opens one or more panels. Open panels are recorded in formlocationmsg and tiled to the right of
 * this form, and their close, scan and key-request events come back to handlers here. A background
 * thread, started by a submit, keeps retrying report rows queued in Error.db.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CCWin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SXLibrary;

namespace LorviNo
{
    public partial class Form1 : Skin_Color
    {
        /// <summary>
        /// Order info for the current submit. OrderSubmit_Click replaces it with the online result
        /// or with a locally built MidList, passes it to each panel, and AutoKeyRequire reads its
        /// host when a panel asks for a key.
        /// </summary>
        private MidList midList1 = new MidList();
        private UpgradeMsgList UpgradeMsgList1 = new UpgradeMsgList();
        /// <summary>
        /// MID row read from a cached key database. On the online path without Preload it is passed
        /// to the panel as it stands, which is the initial empty object or whatever an earlier
        /// submit left here.
        /// </summary>
        private MidAddress midAddress1 = new MidAddress();
        /// <summary>
        /// Filled from the ReadCheck, WriteCheck and WriteDone sections of Config.json; these
        /// objects and functionSetting1 are passed to every OperationPanel that OrderSubmit_Click
        /// opens.
        /// </summary>
        private ReadCheck ReadCheck1 = new ReadCheck();
        private WriteCheck WriteCheck1 = new WriteCheck();
        private WriteDone WriteDone1 = new WriteDone();
        private FunctionSetting functionSetting1 = new FunctionSetting();
        string LocalPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Order-info endpoint, starting at the official URL. When it equals Serverurl.Testurl,
        /// OrderSubmit_Click asks for confirmation before going on.
        /// </summary>
        public static string GetMidInfoUrl_Test = Serverurl.Officialurl;
        /// <summary>
        /// White-balance endpoint, queried only when an order's whiteType is "0", "1" or "2".
        /// </summary>
        public static string GetWhiteBlanceUrl = GetWhiteBalanceInfoUrl.Officialurl;
        /// <summary>
        /// Maps each channel display name to its hex code string; filled from the Channel array in
        /// Config.json in the same loop that adds the names to ChannelList, so every list item has
        /// an entry here.
        /// </summary>
        Dictionary<string, string> ChannelMapList = new Dictionary<string, string>();
        /// <summary>
        /// One language map serves both the OSD and SHOP lists, which receive the same names.
        /// </summary>
        Dictionary<string, string> LanguageMapList = new Dictionary<string, string>();
        /// <summary>
        /// Connection to the per-order key database Keys\&lt;order&gt;.db. It is opened the first
        /// time a path needs it and then kept, so later submits reuse this connection even if the
        /// order number has changed; the upload thread also hands it to UploadPreloadCopyResult.
        /// </summary>
        private SQLiteConnection LocalDB;
        /// <summary>
        /// Connection to Error.db, opened once in Form1_Load and kept for the process lifetime; it
        /// holds the report queues and production counts and is passed to most helper calls.
        /// </summary>
        private SQLiteConnection ErrorDB;
        /// <summary>
        /// Project ID as text, mirrored from PID_Num by PID_Num_ValueChanged and saved as
        /// Custom_ProjectID. When it is empty, the online-versus-local PID comparison in
        /// OrderSubmit_Click is skipped.
        /// </summary>
        string Custom_ProjectID = "";
        /// <summary>
        /// One single-entry Dictionary per open panel, mapping its window handle to its top-right
        /// point, in opening order. Its Count drives tiling, DeleteIntptr removes entries, and
        /// AutoKeyRequire only serves the panel at index 0.
        /// </summary>
        ArrayList formlocationmsg = new ArrayList();
        string ErrorDBPath = AppDomain.CurrentDomain.BaseDirectory + "\\Error.db";
        /// <summary>
        /// Latch for the wrap to a second row: it turns false the first time a new panel would pass
        /// the screen's right edge and is not set back in this form.
        /// </summary>
        bool LocationMark = true;
        /// <summary>
        /// Created in Form1_Load but started only by OrderSubmit_Click. A Thread can be started
        /// once, hence the IsAlive check there; the loop never returns, so after starting it stays
        /// alive.
        /// </summary>
        Thread uploadbackground;
        /// <summary>
        /// True only when the form was built with enable 3, which sends OrderSubmit_Click into
        /// local key mode and keeps the upload thread from being started.
        /// </summary>
        bool LocalWrite = false;
        /// <summary>
        /// Panel count at the moment of the wrap; second-row panels are offset by Count minus this
        /// value, and it is passed to MoveEvent so listeners can do the same.
        /// </summary>
        int LocationNum = 0;
        /// <summary>
        /// Raised by SNKeyDownEven with the panel list and the sending panel's handle. It is
        /// invoked without a null check, so a subscriber must be attached before any panel raises
        /// its scan event.
        /// </summary>
        public event KeyDownHandler KeyDownEvent;
        /// <summary>
        /// Raised when this form moves or a panel closes, with this form's top-right point, the
        /// panel list and LocationNum.
        /// </summary>
        public event MoveHandler MoveEvent;

        /// <summary>
        /// The enable code sets the mode: 0 and 3 leave the setting controls usable, 1 shows the
        /// manual key-database button, and 3 also turns on local key mode; any other value starts
        /// with the settings disabled.
        /// </summary>
        public Form1(int enable)
        {
            InitializeComponent();
            // LockSettingFunction takes the enabled state, so true unlocks the controls.
            this.LockSettingFunction(enable == 0 || enable == 3);
            CreateKeyManually.Visible = enable == 1;
            LocalWrite = enable == 3;
        }
        
        private void Form1_Load(object sender, EventArgs e)
        {
            // Only created here; OrderSubmit_Click starts it. IsBackground keeps its endless loop
            // from holding the process open.
            uploadbackground = new Thread(UploadBackGround);
            uploadbackground.IsBackground = true;

            // Ports must be listed before LoadJsonConfig runs, because the saved COM name is
            // reselected only if it appears in these items.
            TVCOM.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());

            LoadJsonConfig();
            
            // The form sits at the screen's top-left corner, and panels are tiled starting at its
            // right edge.
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0, 0);

            this.Text = CommonMethod.FactoryName + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Error.db and its tables are created only when the file is missing; an existing file
            // is used as it is.
            if (!File.Exists(ErrorDBPath))
            {
                if (SQLiteHelper.NewDbFile(ErrorDBPath))
                {
                    // ErrorReport and CopyDelayReport are the queues UploadBackGround drains;
                    // ProductionCount holds a count per bid that the timer shows.
                    SQLiteHelper.NewTable(ErrorDBPath, "ErrorReport", "(ID INTEGER PRIMARY KEY AUTOINCREMENT,url varchar,content varvhar,gener_date DATETIME DEFAULT (datetime(CURRENT_TIMESTAMP,'localtime')),report_date DATETIME)");
                    SQLiteHelper.NewTable(ErrorDBPath, "CopyDelayReport", "(ID INTEGER PRIMARY KEY AUTOINCREMENT,bid varchar,url varchar,content varvhar,copy_date DATETIME DEFAULT (datetime(CURRENT_TIMESTAMP,'localtime')),report_date DATETIME)");
                    SQLiteHelper.NewTable(ErrorDBPath, "ProductionCount", "(bid varchar,count varchar)");
                }
            }

            // Opened once and kept open; every later use of Error.db in this form goes through
            // this connection.
            if (ErrorDB == null)
            {
                ErrorDB = new SQLiteConnection("data source=" + ErrorDBPath);
                ErrorDB.Open();
            }
                    
        }

        /// <summary>
        /// Runs the whole submit. Checks come first and each returns on failure; then control
        /// values are copied into functionSetting1 and one of three paths runs: local server,
        /// online (LocalWrite false, with or without Preload), or local key mode. Every path that
        /// succeeds builds an OperationPanel, tiles it with the same rule and records it in
        /// formlocationmsg.
        /// </summary>
        private void OrderSubmit_Click(object sender, EventArgs e)
        {

            // Local-server mode works only with a preloaded database, so without Preload the
            // submit stops before anything is changed.
            if (functionSetting1.UsingLocalServer && !Preload.Checked)
            {
                MessageBox.Show(LResource.ServerWrongConfig);
                return;
            }

            SQLiteHelper.DeleteOldData(ErrorDB);

            // Only an explicit Yes continues when the order-info URL is the test server.
            if (GetMidInfoUrl_Test == Serverurl.Testurl)
            {
                MessageBoxButtons messButton = MessageBoxButtons.YesNo;
                if (MessageBox.Show(LResource.TestServerUsingError, LResource.Error, messButton) != DialogResult.Yes)
                {
                    return;
                }
            }

            if (TVCOM.SelectedItem == null)
            {
                MessageBox.Show(LResource.TVCOMNullError, LResource.Error);
                return;
            }

            // The order number is trimmed throughout, so whitespace-only input counts as empty.
            if (OrderText.Text.Trim().Length == 0)
            {
                MessageBox.Show(LResource.OrderNullError, LResource.Error);
                return;
            }


            // SQLiteHelper.CheckProductionNum must pass for the trimmed order in Error.db before
            // anything is fetched or opened.
            if (!SQLiteHelper.CheckProductionNum(ErrorDB, OrderText.Text.Trim()))
            {
                MessageBox.Show(LResource.CheckProductionNumError, LResource.Error);
                return;
            }

            // The timer starts with the first submit that gets this far and keeps running; each
            // 500 ms tick shows the production count for whatever order text is current.
            if (!timer1.Enabled)
                timer1.Start();

            // The caption is reset to submitbutton at the end of the method; the returns inside
            // the branches below leave it as Waiting.
            OrderSubmit.Text = LResource.Waiting;
            // LastOrder is saved before the order is known to be valid, so the next start restores
            // it even if the fetch below fails.
            SaveJsonConfig("LastOrder", OrderText.Text);
            // Each of TVBaud, ChannelList, OSDList and SHOPList must have a selection here, since
            // ToString is called on SelectedItem; LoadJsonConfig restores them from Config.json at
            // startup.
            functionSetting1.TVCOM = TVCOM.SelectedItem.ToString();
            functionSetting1.TVBaud = TVBaud.SelectedItem.ToString();
            functionSetting1.ChannelList = ChannelList.SelectedItem.ToString();
            functionSetting1.WriteChannel = WriteChannel.Checked;
            functionSetting1.WriteOSD = WriteOSD.Checked;
            functionSetting1.OSDList = OSDList.SelectedItem.ToString();
            functionSetting1.WriteSHOP = WriteSHOP.Checked;
            functionSetting1.SHOPList = SHOPList.SelectedItem.ToString();
            functionSetting1.WriteWB = WriteWB.Checked;
            functionSetting1.WBInit = WBInit.Checked;
            functionSetting1.WBPath = WBPath.Text;
            if (functionSetting1.UsingLocalServer)
            {
                MessageBox.Show(LResource.ServerConnect);

                try
                {
                    // No order data is fetched in this mode: the MidList carries the local project
                    // ID, host "LocalPC" and an empty key-type map, and the panel receives no
                    // MidAddress.
                    midList1 = new MidList { keytype = new Dictionary<string, string>(), projectid = Custom_ProjectID, host = "LocalPC" };
                    OperationPanel operation = new OperationPanel(this, LocalDB, ErrorDB, null, functionSetting1, WriteCheck1, ReadCheck1, WriteDone1, Preload.Checked, midList1, OrderText.Text.Trim());
                    operation.StartPosition = FormStartPosition.Manual;
                    // Tiling: panels run right from this form's right edge, and the first panel
                    // that would pass the screen width latches the wrap. Example: Right 400, width
                    // 300, screen 1920. With 6 panels open, 400+1800 > 1920, so LocationNum
                    // becomes 6 and panel 7 goes to x 400 one panel-height lower; panel 8 goes to
                    // x 700 on that row.
                    if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width && LocationMark == true)
                    {
                        LocationMark = false;
                        LocationNum = formlocationmsg.Count;
                    }
                    // The first panel always sits flush against this form's top-right corner.
                    if (formlocationmsg.Count == 0)
                        operation.Location = new Point(Right, Top);
                    else
                    {
                        // Once past the edge, every later panel uses the second-row offset,
                        // because the same width test stays true as Count grows.
                        if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width)
                        {
                            operation.Location = new Point(Right + operation.Size.Width * (formlocationmsg.Count - LocationNum), Top + operation.Size.Height);
                        }
                        else
                        {
                            operation.Location = new Point(Right + operation.Size.Width * formlocationmsg.Count, Top);
                        }
                    }
                    // DeleteIntptr removes the panel's entry when it closes, SNKeyDownEven
                    // forwards scans to KeyDownEvent, and AutoKeyRequire requests keys from the
                    // order's host.
                    operation.DeleteIntptr += DeleteIntptr;
                    operation.SNKeyDownEven += SNKeyDownEven;
                    operation.AutoKeyRequire += AutoKeyRequire;
                    // Reading Handle creates the window handle before Show; that handle is the key
                    // DeleteIntptr and AutoKeyRequire later match.
                    IntPtr intPtr = operation.Handle;
                    Dictionary<IntPtr, Point> pair = new Dictionary<IntPtr, Point>();
                    // The stored point is the panel's top-right corner, as placed above.
                    pair.Add(intPtr, new Point(operation.Right, operation.Top));
                    formlocationmsg.Add(pair);
                    operation.Show();
                }
                catch { }
            }
            else if (LocalWrite == false)
            {

                if (Preload.Checked)
                {
                    // The trimmed order number is used directly as the database file name under
                    // Keys.
                    string TempDatabase = System.AppDomain.CurrentDomain.BaseDirectory + "\\Keys\\" + OrderText.Text.Trim() + ".db";
                    if (File.Exists(TempDatabase))
                    {
                        // An existing connection is reused as it is, even if it points at another
                        // order's database.
                        if (LocalDB == null)
                        {
                            LocalDB = new SQLiteConnection("data source=" + TempDatabase);
                            LocalDB.Open();
                        }

                        // A cached database is used only when its whole download status is
                        // complete. Otherwise nothing happens and no message is shown; a database
                        // that cannot be read says so.
                        try
                        {
                            if (SQLiteHelper.WholeCheckDownloadStatus(LocalDB, OrderText.Text.Trim()))
                            {
                                // The MID row supplies the project ID, client type and version
                                // that the panel uses for this order.
                                if (SQLiteHelper.GetDBMidInfo(LocalDB, OrderText.Text.Trim(), out midAddress1))
                                {
                                    // PID rule: with the local-ID box checked, the saved project
                                    // ID replaces the database one. Otherwise, if both are set and
                                    // differ, PID_Num takes the database value. Example: saved
                                    // "12", database "15" gives PID_Num 15, and its ValueChanged
                                    // handler makes Custom_ProjectID "15" and saves it.
                                    if (UsinglocalIDCheck.Checked)
                                    {
                                        midAddress1.pid = Custom_ProjectID;
                                        MessageBox.Show(LResource.WilluseLocalPID, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                    else if (midAddress1.pid != Custom_ProjectID && Custom_ProjectID.Trim().Length > 0)
                                    {
                                        // Convert.ToDecimal throws on a non-numeric pid; here that
                                        // is caught below and shown as the read-error message.
                                        if (midAddress1.pid != null && midAddress1.pid.Trim().Length > 0)
                                            PID_Num.Value = Convert.ToDecimal(midAddress1.pid);
                                        MessageBox.Show(LResource.WilluseOnlinePID, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }

                                    RokuCustomer rokuCustomer;
                                    // Customer details are attached only when the database has a
                                    // row for this order; otherwise midList1 keeps whatever it
                                    // already held.
                                    if (SQLiteHelper.GetrokuCustomer(LocalDB, OrderText.Text, out rokuCustomer))
                                    {
                                        midList1.rokuCustomer = rokuCustomer;
                                    }
                                    WhiteBalanceInfo whiteBalanceInfo;
                                    // White balance stored in the database replaces any .wba file:
                                    // WBPath becomes the database path and WriteWB is set on the
                                    // settings object, not on the check box.
                                    if (SQLiteHelper.Getwhitebalance(LocalDB, OrderText.Text, out whiteBalanceInfo))
                                    {
                                        functionSetting1.WBPath = TempDatabase;
                                        functionSetting1.WriteWB = true;
                                        functionSetting1.NormalRGB = new byte[3];
                                        functionSetting1.CoolRGB = new byte[3];
                                        functionSetting1.WarmRGB = new byte[3];
                                        // Fractional values are truncated by the byte cast, e.g.
                                        // "128.7" becomes 128.
                                        functionSetting1.NormalRGB[0] = (byte)Convert.ToDouble(whiteBalanceInfo.hdmirgain);
                                        functionSetting1.NormalRGB[1] = (byte)Convert.ToDouble(whiteBalanceInfo.hdmiggain);
                                        functionSetting1.NormalRGB[2] = (byte)Convert.ToDouble(whiteBalanceInfo.hdmibgain);
                                        // Adding 256 maps offsets from -256 to -1 onto 0 to 255;
                                        // e.g. "-10" becomes 246, the low byte of -10 in two's
                                        // complement.
                                        functionSetting1.CoolRGB[0] = (byte)((Convert.ToDouble(whiteBalanceInfo.lrgain) + 256));
                                        functionSetting1.CoolRGB[1] = (byte)((Convert.ToDouble(whiteBalanceInfo.lggain) + 256));
                                        functionSetting1.CoolRGB[2] = (byte)((Convert.ToDouble(whiteBalanceInfo.lbgain) + 256));
                                        functionSetting1.WarmRGB[0] = (byte)((Convert.ToDouble(whiteBalanceInfo.nrgain) + 256));
                                        functionSetting1.WarmRGB[1] = (byte)((Convert.ToDouble(whiteBalanceInfo.nggain) + 256));
                                        functionSetting1.WarmRGB[2] = (byte)((Convert.ToDouble(whiteBalanceInfo.nbgain) + 256));
                                    }

                                    // The panel gets the MID row read from the database together
                                    // with the shared settings.
                                    OperationPanel operation = new OperationPanel(this, LocalDB, ErrorDB, midAddress1, functionSetting1, WriteCheck1, ReadCheck1, WriteDone1, Preload.Checked, midList1, OrderText.Text.Trim());
                                    operation.StartPosition = FormStartPosition.Manual;
                                    if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width && LocationMark == true)
                                    {
                                        LocationMark = false;
                                        LocationNum = formlocationmsg.Count;
                                    }
                                    if (formlocationmsg.Count == 0)
                                        operation.Location = new Point(Right, Top);
                                    else
                                    {
                                        if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width)
                                        {
                                            operation.Location = new Point(Right + operation.Size.Width * (formlocationmsg.Count - LocationNum), Top + operation.Size.Height);
                                        }
                                        else
                                        {
                                            operation.Location = new Point(Right + operation.Size.Width * formlocationmsg.Count, Top);
                                        }
                                    }
                                    operation.DeleteIntptr += DeleteIntptr;
                                    operation.SNKeyDownEven += SNKeyDownEven;
                                    operation.AutoKeyRequire += AutoKeyRequire;

                                    IntPtr intPtr = operation.Handle;
                                    Dictionary<IntPtr, Point> pair = new Dictionary<IntPtr, Point>();
                                    pair.Add(intPtr, new Point(operation.Right, operation.Top));
                                    formlocationmsg.Add(pair);
                                    operation.Show();
                                }
                                else
                                {
                                    MessageBox.Show("Read LocalDB error,please delete old db file and download a new one");
                                }

                            }
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Read LocalDB error,please delete old db file and download a new one");
                        }
                    }
                    else
                    {
                        // No cached database: fetch order info for this machine's MAC address,
                        // then the list of key packages to prepare.
                        if (CommonMethod.GetMidInfo(GetMidInfoUrl_Test, OrderText.Text.Trim(), CommonMethod.GetMacAddress(), "", "", ErrorDB, out midList1))
                        {
                            List<MidAddress> midAddressList;
                            // Each MidAddress is one key package; the loop below gives each one a
                            // panel or a download.
                            if (CommonMethod.GetMidAddress2(midList1, OrderText.Text.Trim(), ErrorDB, out midAddressList))
                            {
                                WhiteBalanceList whiteBalanceList;
                                // whiteType picks the white-balance rule: "1" requires data from
                                // the server, "0" and "2" fetch it but accept none, and any other
                                // value skips it.
                                switch (midList1.whiteType)
                                {
                                    case "0":
                                        CommonMethod.GetWhiteBalanceInfo(GetWhiteBlanceUrl, OrderText.Text.Trim(), CommonMethod.GetMacAddress(), ErrorDB, out whiteBalanceList);
                                        break;
                                    case "1":
                                        CommonMethod.GetWhiteBalanceInfo(GetWhiteBlanceUrl, OrderText.Text.Trim(), CommonMethod.GetMacAddress(), ErrorDB, out whiteBalanceList);
                                        // Without white-balance data an order of type "1" is
                                        // refused, and nothing is built or downloaded.
                                        if (whiteBalanceList.whiteBalanceInfo == null)
                                        {
                                            MessageBox.Show("White balance info error, please contact factory engineer!");
                                            return;
                                        }
                                        break;
                                    case "2":
                                        CommonMethod.GetWhiteBalanceInfo(GetWhiteBlanceUrl, OrderText.Text.Trim(), CommonMethod.GetMacAddress(), ErrorDB, out whiteBalanceList);
                                        break;
                                    default:
                                        whiteBalanceList = null;
                                        break;
                                }

                                foreach (MidAddress address in midAddressList)
                                {
                                    // A package is used only if its JSON file is already in the
                                    // download folder and its MD5 equals pmd5; otherwise the
                                    // Download dialog fetches it.
                                    string savepath = LocalPath + "\\download\\" + address.order + ".json";
                                    if (File.Exists(savepath))
                                    {
                                        //Check Md5
                                        if (GetMD5.GetMD5HashFromFile(savepath) == address.pmd5)
                                        {
                                            // The database gets its tables and the MID, customer
                                            // and white-balance rows only when NewDbFile reports
                                            // success.
                                            if (SQLiteHelper.NewDbFile(TempDatabase))
                                            {
                                                // Tables: keys holds serial-number and key pairs,
                                                // mid one row per package, report queued reports,
                                                // and rokuCustomer and whitebalance copies of the
                                                // order data read back on later Preload submits.
                                                SQLiteHelper.NewTable(TempDatabase, "keys", "(sn varchar,keys varvhar,copy_date DATETIME,report_date DATETIME)");
                                                SQLiteHelper.NewTable(TempDatabase, "mid", "(bid varchar,number varchar, pid varchar,ctype varvhar,version varvhar,host varchar,purl varvhar,psize varvhar,pmd5 varvhar,status varvhar,start_date DATETIME DEFAULT (datetime(CURRENT_TIMESTAMP,'localtime')),finish_date DATETIME,desc varvhar)");
                                                SQLiteHelper.NewTable(TempDatabase, "report", "(url varchar,content varchar,gener_date DATETIME,report_date DATETIME)");
                                                SQLiteHelper.NewTable(TempDatabase, "rokuCustomer", "(ordernum varchar,region varchar,brand varchar,oemmodel varchar,supporturl varchar,supportphone varchar,productiondate varchar,remotetype varchar)");
                                                SQLiteHelper.NewTable(TempDatabase, "whitebalance", "(ordernum varchar,hdmirgain varchar,hdmiggain varchar,hdmibgain varchar,nrgain varchar,nggain varchar,nbgain varchar,lrgain varchar,lggain varchar,lbgain varchar,updatetime DATETIME DEFAULT (datetime(CURRENT_TIMESTAMP,'localtime')))");
                                                // The MID row is written with status "1" for this
                                                // package.
                                                SQLiteHelper.AddOneLine(TempDatabase, address.order, address.number, address.pid, address.ctype, address.version, midList1.host, address.purl, address.psize, address.pmd5, "1");
                                                if (midList1.rokuCustomer != null)
                                                    SQLiteHelper.AddRokuOneLine(TempDatabase, midList1.rokuCustomer.ordernum, midList1.rokuCustomer.region, midList1.rokuCustomer.brand, midList1.rokuCustomer.oemmodel, midList1.rokuCustomer.supporturl, midList1.rokuCustomer.supportphone, midList1.rokuCustomer.productiondate, midList1.rokuCustomer.remotetype);
                                                if (whiteBalanceList != null && whiteBalanceList.whiteBalanceInfo != null)
                                                    SQLiteHelper.AddwbOneLine(TempDatabase, whiteBalanceList.whiteBalanceInfo.ordernum, whiteBalanceList.whiteBalanceInfo.hdmirgain, whiteBalanceList.whiteBalanceInfo.hdmiggain, whiteBalanceList.whiteBalanceInfo.hdmibgain,
                                                        whiteBalanceList.whiteBalanceInfo.nrgain, whiteBalanceList.whiteBalanceInfo.nggain, whiteBalanceList.whiteBalanceInfo.nbgain, whiteBalanceList.whiteBalanceInfo.lrgain, whiteBalanceList.whiteBalanceInfo.lggain, whiteBalanceList.whiteBalanceInfo.lbgain);
                                                // SQLiteHelper.UpdateTime is called for the package
                                                // right after its MID row is written.
                                                SQLiteHelper.UpdateTime(TempDatabase, address.order);
                                            }

                                            if (File.Exists(TempDatabase))
                                            {
                                                List<object[]> objlist = new List<object[]>();
                                                using (StreamReader file = File.OpenText(savepath))
                                                using (JsonTextReader reader = new JsonTextReader(file))
                                                {
                                                    // The JSON file must be an array of objects, each
                                                    // with "sn" and "key"; both are kept as JTokens and
                                                    // inserted in one InsertKeys call.
                                                    foreach (JToken jToken in (JArray)JToken.ReadFrom(reader))
                                                    {
                                                        JToken jsn = ((JObject)jToken)["sn"];
                                                        JToken jk = ((JObject)jToken)["key"];
                                                        objlist.Add(new object[] { jsn, jk });
                                                    }
                                                }
                                                SQLiteHelper.InsertKeys(TempDatabase, objlist);
                                            }


                                            try
                                            {
                                                if (LocalDB == null)
                                                {
                                                    LocalDB = new SQLiteConnection("data source=" + TempDatabase);
                                                    LocalDB.Open();
                                                }

                                                // One panel per package that passed the MD5 check,
                                                // each given its own MidAddress.
                                                OperationPanel operation = new OperationPanel(this, LocalDB, ErrorDB, address, functionSetting1, WriteCheck1, ReadCheck1, WriteDone1, Preload.Checked, midList1, OrderText.Text.Trim());
                                                operation.StartPosition = FormStartPosition.Manual;
                                                if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width && LocationMark == true)
                                                {
                                                    LocationMark = false;
                                                    LocationNum = formlocationmsg.Count;
                                                }
                                                if (formlocationmsg.Count == 0)
                                                    operation.Location = new Point(Right, Top);
                                                else
                                                {
                                                    if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width)
                                                    {
                                                        operation.Location = new Point(Right + operation.Size.Width * (formlocationmsg.Count - LocationNum), Top + operation.Size.Height);
                                                    }
                                                    else
                                                    {
                                                        operation.Location = new Point(Right + operation.Size.Width * formlocationmsg.Count, Top);
                                                    }
                                                }
                                                operation.DeleteIntptr += DeleteIntptr;
                                                operation.SNKeyDownEven += SNKeyDownEven;
                                                operation.AutoKeyRequire += AutoKeyRequire;

                                                IntPtr intPtr = operation.Handle;
                                                Dictionary<IntPtr, Point> pair = new Dictionary<IntPtr, Point>();
                                                pair.Add(intPtr, new Point(operation.Right, operation.Top));
                                                formlocationmsg.Add(pair);
                                                operation.Show();
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.WriteErrorLog(ex.Message);
                                            }
                                        }
                                        else
                                        {
                                            // The download dialog is modal, so the loop waits for
                                            // it; no panel is opened for this package in this
                                            // pass.
                                            Download download = new Download(ErrorDB, address, -1, midList1.rokuCustomer, whiteBalanceList);
                                            download.ShowDialog();
                                        }
                                    }
                                    else
                                    {
                                        Download download = new Download(ErrorDB, address, -1, midList1.rokuCustomer, whiteBalanceList);
                                        download.ShowDialog();
                                    }
                                }

                                // After all packages, the host is told about the download only
                                // when the whole download status of the database is complete.
                                if (File.Exists(TempDatabase))
                                {
                                    if (LocalDB == null)
                                    {
                                        LocalDB = new SQLiteConnection("data source=" + TempDatabase);
                                        LocalDB.Open();
                                    }

                                    if (SQLiteHelper.WholeCheckDownloadStatus(LocalDB, OrderText.Text.Trim()))
                                    {
                                        if (CommonMethod.ReportDownloadStatus(midList1.host, OrderText.Text.Trim(), ErrorDB))
                                            MessageBox.Show(LResource.DownloadSuccess);
                                        else
                                            MessageBox.Show(LResource.DownloadReportFail);
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.GetMidAdresserror);
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetMidInfoerror);
                        }
                    }
                }
                else
                {
                    // Without Preload, only order info is fetched; no key database is built, and
                    // the panel may receive a null LocalDB.
                    if (CommonMethod.GetMidInfo(GetMidInfoUrl_Test, OrderText.Text.Trim(), CommonMethod.GetMacAddress(), "", "", ErrorDB, out midList1))
                    {
                        try
                        {
                            // Same PID rule as the cached path, applied to the project ID from the
                            // server.
                            if (UsinglocalIDCheck.Checked)
                            {
                                midList1.projectid = Custom_ProjectID;
                                MessageBox.Show(LResource.WilluseLocalPID, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else if (midList1.projectid != Custom_ProjectID && Custom_ProjectID.Trim().Length > 0)
                            {
                                if (midList1.projectid != null && midList1.projectid.Trim().Length > 0)
                                    PID_Num.Value = Convert.ToDecimal(midList1.projectid);
                                MessageBox.Show(LResource.WilluseOnlinePID, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }

                            // midAddress1 here is the field as it stands, not a value fetched for
                            // this order.
                            OperationPanel operation = new OperationPanel(this, LocalDB, ErrorDB, midAddress1, functionSetting1, WriteCheck1, ReadCheck1, WriteDone1, Preload.Checked, midList1, OrderText.Text.Trim());
                            operation.StartPosition = FormStartPosition.Manual;
                            if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width && LocationMark == true)
                            {
                                LocationMark = false;
                                LocationNum = formlocationmsg.Count;
                            }
                            if (formlocationmsg.Count == 0)
                                operation.Location = new Point(Right, Top);
                            else
                            {
                                if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width)
                                {
                                    operation.Location = new Point(Right + operation.Size.Width * (formlocationmsg.Count - LocationNum), Top + operation.Size.Height);
                                }
                                else
                                {
                                    operation.Location = new Point(Right + operation.Size.Width * formlocationmsg.Count, Top);
                                }
                            }
                            operation.DeleteIntptr += DeleteIntptr;
                            operation.SNKeyDownEven += SNKeyDownEven;
                            operation.AutoKeyRequire += AutoKeyRequire;

                            IntPtr intPtr = operation.Handle;
                            Dictionary<IntPtr, Point> pair = new Dictionary<IntPtr, Point>();
                            pair.Add(intPtr, new Point(operation.Right, operation.Top));
                            formlocationmsg.Add(pair);
                            operation.Show();
                        }
                        catch (Exception ex)
                        {
                            Log.WriteErrorLog(ex.Message);
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.GetMidInfoerror);
                    }
                }
            }
            else
            {
                // Local key mode: keys come from a database on this PC, not from the server.
                MessageBox.Show(LResource.LocalKeyMode);
                try
                {
                    // With Preload, the cached database must exist, be fully downloaded and yield
                    // a MID row; each failure shows its own message and returns.
                    if (Preload.Checked)
                    {
                        string TempDatabase = System.AppDomain.CurrentDomain.BaseDirectory + "\\Keys\\" + OrderText.Text.Trim() + ".db";
                        if (File.Exists(TempDatabase))
                        {
                            if (LocalDB == null)
                            {
                                LocalDB = new SQLiteConnection("data source=" + TempDatabase);
                                LocalDB.Open();
                            }

                            if (SQLiteHelper.WholeCheckDownloadStatus(LocalDB, OrderText.Text.Trim()))
                            {

                                if (SQLiteHelper.GetDBMidInfo(LocalDB, OrderText.Text.Trim(), out midAddress1))
                                {
                                    if (UsinglocalIDCheck.Checked)
                                    {
                                        midAddress1.pid = Custom_ProjectID;
                                        MessageBox.Show(LResource.WilluseLocalPID, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                    else if (midAddress1.pid != Custom_ProjectID && Custom_ProjectID.Trim().Length > 0)
                                    {
                                        if (midAddress1.pid != null && midAddress1.pid.Trim().Length > 0)
                                            PID_Num.Value = Convert.ToDecimal(midAddress1.pid);
                                        MessageBox.Show(LResource.WilluseOnlinePID, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    // The order info is rebuilt from the database row, with host
                                    // "LocalPC", so AutoKeyRequire and the panels see local
                                    // values.
                                    midList1 = new MidList { keytype = new Dictionary<string, string>(), clienttype = midAddress1.ctype, version = midAddress1.version, projectid = midAddress1.pid, host = "LocalPC" };
                                    RokuCustomer rokuCustomer;
                                    if (SQLiteHelper.GetrokuCustomer(LocalDB, OrderText.Text, out rokuCustomer))
                                    {
                                        midList1.rokuCustomer = rokuCustomer;
                                    }
                                    WhiteBalanceInfo whiteBalanceInfo;
                                    if (SQLiteHelper.Getwhitebalance(LocalDB, OrderText.Text, out whiteBalanceInfo))
                                    {
                                        functionSetting1.WBPath = TempDatabase;
                                        functionSetting1.WriteWB = true;
                                        functionSetting1.NormalRGB = new byte[3];
                                        functionSetting1.CoolRGB = new byte[3];
                                        functionSetting1.WarmRGB = new byte[3];
                                        functionSetting1.NormalRGB[0] = (byte)Convert.ToDouble(whiteBalanceInfo.hdmirgain);
                                        functionSetting1.NormalRGB[1] = (byte)Convert.ToDouble(whiteBalanceInfo.hdmiggain);
                                        functionSetting1.NormalRGB[2] = (byte)Convert.ToDouble(whiteBalanceInfo.hdmibgain);
                                        functionSetting1.CoolRGB[0] = (byte)((Convert.ToDouble(whiteBalanceInfo.lrgain) + 256));
                                        functionSetting1.CoolRGB[1] = (byte)((Convert.ToDouble(whiteBalanceInfo.lggain) + 256));
                                        functionSetting1.CoolRGB[2] = (byte)((Convert.ToDouble(whiteBalanceInfo.lbgain) + 256));
                                        functionSetting1.WarmRGB[0] = (byte)((Convert.ToDouble(whiteBalanceInfo.nrgain) + 256));
                                        functionSetting1.WarmRGB[1] = (byte)((Convert.ToDouble(whiteBalanceInfo.nggain) + 256));
                                        functionSetting1.WarmRGB[2] = (byte)((Convert.ToDouble(whiteBalanceInfo.nbgain) + 256));
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(LResource.FailtoReadLocalDB);
                                    return;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.LocalDBIncomplete);
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.NofoundLocalDB);
                            return;
                        }
                    }
                    else
                    {
                        // Without Preload, an empty database with only the keys, mid and report
                        // tables is created when missing, then opened.
                        string TempDatabase = System.AppDomain.CurrentDomain.BaseDirectory + "\\Keys\\" + OrderText.Text.Trim() + ".db";
                        if (!File.Exists(TempDatabase))
                        {
                            if (SQLiteHelper.NewDbFile(TempDatabase))
                            {
                                SQLiteHelper.NewTable(TempDatabase, "keys", "(sn varchar,keys varvhar,copy_date DATETIME,report_date DATETIME)");
                                SQLiteHelper.NewTable(TempDatabase, "mid", "(bid varchar,number varchar, pid varchar,ctype varvhar,version varvhar,host varchar,purl varvhar,psize varvhar,pmd5 varvhar,status varvhar,start_date DATETIME DEFAULT (datetime(CURRENT_TIMESTAMP,'localtime')),finish_date DATETIME,desc varvhar)");
                                SQLiteHelper.NewTable(TempDatabase, "report", "(url varchar,content varchar,gener_date DATETIME,report_date DATETIME)");
                            }
                        }
                        if (LocalDB == null)
                        {
                            LocalDB = new SQLiteConnection("data source=" + TempDatabase);
                            LocalDB.Open();
                        }

                        // No MID row in this case: the panel gets the saved project ID and a null
                        // MidAddress.
                        midList1 = new MidList { keytype = new Dictionary<string, string>(), projectid = Custom_ProjectID, host = "LocalPC" };
                    }

                    // The tiling below is the same rule used on the other paths.
                    OperationPanel operation = new OperationPanel(this, LocalDB, ErrorDB, null, functionSetting1, WriteCheck1, ReadCheck1, WriteDone1, Preload.Checked, midList1, OrderText.Text.Trim());
                    operation.StartPosition = FormStartPosition.Manual;
                    if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width && LocationMark == true)
                    {
                        LocationMark = false;
                        LocationNum = formlocationmsg.Count;
                    }
                    if (formlocationmsg.Count == 0)
                        operation.Location = new Point(Right, Top);
                    else
                    {
                        if (this.Right + operation.Size.Width * formlocationmsg.Count > Screen.PrimaryScreen.Bounds.Width)
                        {
                            operation.Location = new Point(Right + operation.Size.Width * (formlocationmsg.Count - LocationNum), Top + operation.Size.Height);
                        }
                        else
                        {
                            operation.Location = new Point(Right + operation.Size.Width * formlocationmsg.Count, Top);
                        }
                    }
                    operation.DeleteIntptr += DeleteIntptr;
                    operation.SNKeyDownEven += SNKeyDownEven;
                    operation.AutoKeyRequire += AutoKeyRequire;

                    IntPtr intPtr = operation.Handle;
                    Dictionary<IntPtr, Point> pair = new Dictionary<IntPtr, Point>();
                    pair.Add(intPtr, new Point(operation.Right, operation.Top));
                    formlocationmsg.Add(pair);

                    operation.Show();
                }
                catch { }
            }


            // Reached after every path that did not return, including ones where no panel opened
            // or a catch swallowed an error.
            OrderSubmit.Text = LResource.submitbutton;
            // From now on the setting controls stay disabled for the session; nothing in this form
            // enables them again.
            LockSettingFunction(false);
            if (!LocalWrite)
            {
                if (!uploadbackground.IsAlive)
                {
                    // The upload thread starts only once and only when a key database is open or
                    // Preload is off. Example: a Preload submit whose download was not finished
                    // leaves LocalDB null, so a later submit starts the thread.
                    if (!Preload.Checked || LocalDB != null)
                    {
                        uploadbackground.Start();
                    }
                }
            }
        }

        

        /// <summary>
        /// Reads Config.json and sets up the form. Keys read with a string cast give null when
        /// missing; missing int or bool keys and missing nested sections throw, so the config must
        /// hold all of them.
        /// </summary>
        public void LoadJsonConfig()
        {
            using (StreamReader file = File.OpenText(LocalPath + "\\Config.json"))
            using (JsonTextReader reader = new JsonTextReader(file))
            {
                JObject o2 = (JObject)JToken.ReadFrom(reader);
                // These are kept as strings and handled after the reader closes; SaveJsonConfig
                // writes every value through ToString, which is why check boxes are compared with
                // "True" below.
                string COMIndex = (string)o2["COM"];
                string BaudrateIndex = (string)o2["Baudrate"];
                string WriteChannelIndex = (string)o2["WriteChannel"];
                string ChannelSelectIndex = (string)o2["ChannelSelect"];
                string WriteOSDLanguageIndex = (string)o2["WriteOSDLanguage"];
                string OSDLanguageSelecIndex = (string)o2["OSDLanguageSelect"];
                string WriteSHOPLanguageIndex = (string)o2["WriteSHOPLanguage"];
                string SHOPLanguageSelecIndex = (string)o2["SHOPLanguageSelect"];
                string WriteWhiteBalanceIndex = (string)o2["WriteWhiteBalance"];
                string WhiteBalanceInitIndex = (string)o2["WhiteBalanceInit"];
                string WhiteBalancePathIndex = (string)o2["WhiteBalancePath"];
                string LastOrderIndex = (string)o2["LastOrder"];
                string PreloadIndex = (string)o2["Preload"];
                string UsingLocalPIDIndex = (string)o2["UsingLocalPID"];
                this.Custom_ProjectID = (string)o2["Custom_ProjectID"];
                functionSetting1.Wait_after_completion = (int)o2["Wait_after_completion"];
                functionSetting1.EnterFactoryRetry = (int)o2["EnterFactoryRetry"];
                functionSetting1.AllowNoScanning = (bool)o2["AllowNoScanning"];
                functionSetting1.ReportTimeOut = (int)o2["ReportTimeOut"];
                // LocalSize gives one length per key type for local key mode.
                functionSetting1.LocalDidSize = (int)o2["LocalSize"]["DID"];
                functionSetting1.LocalMacSize = (int)o2["LocalSize"]["MAC"];
                functionSetting1.LocalHdcpSize = (int)o2["LocalSize"]["HDCP"];
                functionSetting1.LocalWidiSize = (int)o2["LocalSize"]["WIDI"];
                functionSetting1.LocalHdcp22Size = (int)o2["LocalSize"]["HDCP22"];
                functionSetting1.LocalEsnSize = (int)o2["LocalSize"]["ESN"];
                functionSetting1.LocalWidevineSize = (int)o2["LocalSize"]["WIDEVINE"];
                functionSetting1.LocalCiSize = (int)o2["LocalSize"]["CI"];
                functionSetting1.LocalMGKSize = (int)o2["LocalSize"]["MGK"];
                functionSetting1.LocalAttestationSize = (int)o2["LocalSize"]["ATTESTATION"];
                functionSetting1.NoDoublewrite = (bool)o2["NodoubleWrite"];
                functionSetting1.BarcodeLimit = (bool)o2["BarcodeLimit"];
                functionSetting1.BarcodeLength = (int)o2["BarcodeLength"];
                functionSetting1.BarcodeKeyword = (string)o2["BarcodeKeyword"];
                functionSetting1.UsingLocalServer = (bool)o2["ServerConfig"]["UsingLocalServer"];
                functionSetting1.ServerIP = (string)o2["ServerConfig"]["ServerIP"];
                functionSetting1.SerailDelay = (int)o2["SerailDelay"];
                // SerialTimeout is set on the static SerialCMD class, so it applies to every
                // serial command, not only to this form's settings.
                SerialCMD.SerialTimeout = (int)o2["SerialTimeout"];

                // Channel is an array of objects; every property of every object becomes a list
                // item and a map entry, and a name repeated anywhere makes Dictionary.Add throw.
                foreach (var items in o2["Channel"])
                {
                    Dictionary<string, string> Oj = JsonConvert.DeserializeObject<Dictionary<string, string>>(items.ToString());
                    foreach (var key in Oj.Keys)
                    {
                        ChannelMapList.Add(key, Oj[key]);
                        this.ChannelList.Items.Add(key);
                    }
                }
                // Each language name goes to both the OSD and SHOP lists and to the shared map.
                foreach (var items in o2["Language"])
                {
                    Dictionary<string, string> Oj = JsonConvert.DeserializeObject<Dictionary<string, string>>(items.ToString());
                    foreach (var key in Oj.Keys)
                    {
                        OSDList.Items.Add(key);
                        SHOPList.Items.Add(key);
                        LanguageMapList.Add(key, Oj[key]);
                    }
                }

                // Each CustomCMD element replaces the previous one, so only the last object in the
                // array is kept.
                foreach (var items in o2["CustomCMD"])
                {
                    functionSetting1.CustomCMD = JsonConvert.DeserializeObject<Dictionary<string, string>>(items.ToString());
                }

                ReadCheck1.PIDReadcheck = (bool)o2["ReadCheck"]["PID"];
                ReadCheck1.OSDReadcheck = (bool)o2["ReadCheck"]["OSD"];
                ReadCheck1.SHOPReadcheck = (bool)o2["ReadCheck"]["SHOP"];
                ReadCheck1.DIDReadcheck = (bool)o2["ReadCheck"]["DID"];
                ReadCheck1.MacReadcheck = (bool)o2["ReadCheck"]["MAC"];
                ReadCheck1.HDCPReadcheck = (bool)o2["ReadCheck"]["HDCP"];
                ReadCheck1.HDCP22Readcheck = (bool)o2["ReadCheck"]["HDCP22"];
                ReadCheck1.WiDiReadcheck = (bool)o2["ReadCheck"]["WIDI"];
                ReadCheck1.WidevineReadcheck = (bool)o2["ReadCheck"]["WIDEVINE"];
                ReadCheck1.ESNReadcheck = (bool)o2["ReadCheck"]["ESN"];
                ReadCheck1.CI_plusReadcheck = (bool)o2["ReadCheck"]["CI"];
                ReadCheck1.AttestationReadcheck = (bool)o2["ReadCheck"]["Attestation"];
                ReadCheck1.MGKReadcheck = (bool)o2["ReadCheck"]["MGK"];

                WriteCheck1.DIDCheckcheck = (bool)o2["WriteCheck"]["DID"];
                WriteCheck1.MacCheckcheck = (bool)o2["WriteCheck"]["MAC"];
                WriteCheck1.HDCPCheckcheck = (bool)o2["WriteCheck"]["HDCP"];
                WriteCheck1.HDCP22Checkcheck = (bool)o2["WriteCheck"]["HDCP22"];
                WriteCheck1.WiDiCheckcheck = (bool)o2["WriteCheck"]["WIDI"];
                WriteCheck1.WidevineCheckcheck = (bool)o2["WriteCheck"]["WIDEVINE"];
                WriteCheck1.ESNCheckcheck = (bool)o2["WriteCheck"]["ESN"];
                WriteCheck1.CI_plusCheckcheck = (bool)o2["WriteCheck"]["CI"];
                WriteCheck1.AttestationCheckcheck = (bool)o2["WriteCheck"]["Attestation"];
                WriteCheck1.MGKCheckcheck = (bool)o2["WriteCheck"]["MGK"];

                WriteDone1.PIDWrite_YesNo = (bool)o2["WriteDone"]["PID"];
                WriteDone1.PIDWriteDelay = (int)o2["WriteDone"]["PIDWirteDelay"];
                WriteDone1.ClientTypeCheck_YesNo = (bool)o2["WriteDone"]["ClientType"];
                WriteDone1.SoftwareVersionCheck_YesNo = (bool)o2["WriteDone"]["SoftwareVersion"];
                WriteDone1.DIDWrite_YesNo = (bool)o2["WriteDone"]["DID"];
                WriteDone1.MacWrite_YesNo = (bool)o2["WriteDone"]["MAC"];
                WriteDone1.HDCPWrite_YesNo = (bool)o2["WriteDone"]["HDCP"];
                WriteDone1.HDCP22Write_YesNo = (bool)o2["WriteDone"]["HDCP22"];
                WriteDone1.WiDiWrite_YesNo = (bool)o2["WriteDone"]["WIDI"];
                WriteDone1.WidevineWrite_YesNo = (bool)o2["WriteDone"]["WIDEVINE"];
                WriteDone1.ESNWrite_YesNo = (bool)o2["WriteDone"]["ESN"];
                WriteDone1.CI_plusWrite_YesNo = (bool)o2["WriteDone"]["CI"];
                WriteDone1.AttestationWrite_YesNo = (bool)o2["WriteDone"]["Attestation"];
                WriteDone1.MGKWrite_YesNo = (bool)o2["WriteDone"]["MGK"];
                WriteDone1.AutoWhiteBalance = (bool)o2["WriteDone"]["AutoWhiteBalance"];


                // The file is closed before the control assignments below, because they raise
                // change handlers that call SaveJsonConfig, which rewrites Config.json.
                file.Close();
                // Setting PID_Num raises PID_Num_ValueChanged, which writes the same value back.
                // The value must be between 0 and the control's Maximum of 1000, or the assignment
                // throws.
                if (Custom_ProjectID != null && Custom_ProjectID.Trim().Length > 0)
                    PID_Num.Value = Convert.ToDecimal(Custom_ProjectID);
                // Saved selections are restored only if the item still exists; a COM port no
                // longer present leaves TVCOM empty.
                if (this.TVCOM.Items.Contains(COMIndex))
                    this.TVCOM.SelectedItem = COMIndex;
                if (this.TVBaud.Items.Contains(BaudrateIndex))
                    this.TVBaud.SelectedItem = BaudrateIndex;
                // Selecting the item also raises ChannelList_SelectedIndexChanged, which computes
                // the code and saves the choice; the code is set here directly as well.
                if (this.ChannelList.Items.Contains(ChannelSelectIndex))
                {
                    this.ChannelList.SelectedItem = ChannelSelectIndex;
                    functionSetting1.ChannelCode = SerialInit.HexToByte(ChannelMapList[ChannelSelectIndex]);
                }
                if (this.OSDList.Items.Contains(OSDLanguageSelecIndex))
                {
                    this.OSDList.SelectedItem = OSDLanguageSelecIndex;
                    functionSetting1.OSDLCode = SerialInit.HexToByte(LanguageMapList[OSDLanguageSelecIndex]);
                }
                if (this.SHOPList.Items.Contains(SHOPLanguageSelecIndex))
                {
                    this.SHOPList.SelectedItem = SHOPLanguageSelecIndex;
                    functionSetting1.ShopLCode = SerialInit.HexToByte(LanguageMapList[SHOPLanguageSelecIndex]);
                }
                // Each assignment below that changes a control raises its handler, which updates
                // functionSetting1 and rewrites Config.json with the same value.
                this.BarcodeLimit.Checked = functionSetting1.BarcodeLimit;
                this.BarCodeKeyCodeText.Text = functionSetting1.BarcodeKeyword;
                // BarcodeLength must lie between 0 and the control's Maximum of 1000, or the
                // assignment throws.
                this.BarCodeLengthText.Value = functionSetting1.BarcodeLength;
                this.Preload.Checked = (PreloadIndex == "True");
                this.WriteChannel.Checked = (WriteChannelIndex == "True");
                this.WriteOSD.Checked = (WriteOSDLanguageIndex == "True");
                this.WriteSHOP.Checked = (WriteSHOPLanguageIndex == "True");
                this.WBInit.Checked = (WhiteBalanceInitIndex == "True");
                this.UsinglocalIDCheck.Checked = (UsingLocalPIDIndex == "True");
                this.OrderText.Text = LastOrderIndex;
                // The .wba file is loaded only if it still exists; otherwise WriteWB is unchecked,
                // which saves false.
                if (File.Exists(WhiteBalancePathIndex))
                {
                    // On a failed read the path is not shown and WriteWB is left unchecked.
                    if (!LoadWBConfig(WhiteBalancePathIndex))
                    {
                        MessageBox.Show(LResource.ReadWBError);
                        this.WriteWB.Checked = false;
                        return;
                    }
                    this.WBPath.Text = WhiteBalancePathIndex;
                    // Checking WriteWB raises its handler, which loads the file again and saves
                    // the flag.
                    this.WriteWB.Checked = (WriteWhiteBalanceIndex == "True");
                }
                else
                    this.WriteWB.Checked = false;

            }
        }

        /// <summary>
        /// Reads nine values from the "WBA value:" section of a .wba INI file: HDMI, cool and warm,
        /// each R, G and B. The arrays are replaced before reading, so on a parse error the message
        /// is shown, false is returned and the arrays stay partly filled.
        /// </summary>
        public bool LoadWBConfig(string filepath)
        {
            try
            {
                functionSetting1.NormalRGB = new byte[3];
                functionSetting1.CoolRGB = new byte[3];
                functionSetting1.WarmRGB = new byte[3];
                // The byte cast truncates, e.g. "130.9" becomes 130.
                functionSetting1.NormalRGB[0] = (byte)Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "HDMI white R:", null, filepath));
                functionSetting1.NormalRGB[1] = (byte)Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "HDMI white G:", null, filepath));
                functionSetting1.NormalRGB[2] = (byte)Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "HDMI white B:", null, filepath));
                // Cool and warm values get 256 added before the cast, so an offset such as -4 is
                // stored as 252.
                functionSetting1.CoolRGB[0] = (byte)((Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "Cool white R:", null, filepath)) + 256));
                functionSetting1.CoolRGB[1] = (byte)((Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "Cool white G:", null, filepath)) + 256));
                functionSetting1.CoolRGB[2] = (byte)((Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "Cool white B:", null, filepath)) + 256));
                functionSetting1.WarmRGB[0] = (byte)((Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "Warm white R:", null, filepath)) + 256));
                functionSetting1.WarmRGB[1] = (byte)((Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "Warm white G:", null, filepath)) + 256));
                functionSetting1.WarmRGB[2] = (byte)((Convert.ToDouble(Iniconfig.OperateIniFile.ReadIniData("WBA value:", "Warm white B:", null, filepath)) + 256));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The selected name is always a key in ChannelMapList, since the items came from it. The
        /// hex string is converted to bytes for the panels, the name is saved, and the choice is
        /// logged.
        /// </summary>
        private void ChannelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string Importfilechannel = ChannelList.SelectedItem.ToString();
            string ChannelCode = ChannelMapList[Importfilechannel];
            functionSetting1.ChannelCode = SerialInit.HexToByte(ChannelCode);
            SaveJsonConfig("ChannelSelect", Importfilechannel);
            Log.WriteInfoLog("\r\nSet channel setting to " + Importfilechannel + "\r\n" + "channel code is " + ChannelCode);
        }

        /// <summary>
        /// Same steps as the channel handler, using the shared language map and OSDLCode.
        /// </summary>
        private void OSDList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string Importfileosd = OSDList.SelectedItem.ToString();
            string LanguageCode = LanguageMapList[Importfileosd];
            functionSetting1.OSDLCode = SerialInit.HexToByte(LanguageCode);
            SaveJsonConfig("OSDLanguageSelect", Importfileosd);
            Log.WriteInfoLog("\r\nSet channel setting to " + Importfileosd + "\r\n" + "channel code is " + LanguageCode);
        }

        /// <summary>
        /// Same as the OSD handler, but it sets ShopLCode and saves SHOPLanguageSelect.
        /// </summary>
        private void SHOPList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string Importfileshop = SHOPList.SelectedItem.ToString();
            string LanguageCode = LanguageMapList[Importfileshop];
            functionSetting1.ShopLCode = SerialInit.HexToByte(LanguageCode);
            SaveJsonConfig("SHOPLanguageSelect", Importfileshop);
            Log.WriteInfoLog("\r\nSet channel setting to " + Importfileshop + "\r\n" + "channel code is " + LanguageCode);
        }

        /// <summary>
        /// Lets the user pick a .wba file. The path is shown even if loading fails; only a good
        /// load stores the file name, saves the path and confirms.
        /// </summary>
        private void skinButton1_Click(object sender, EventArgs e)
        {
            string Path = null;
            openFileDialog1.Filter = "WBConfig file|*.wba";
            openFileDialog1.FileName = "";
            openFileDialog1.Title = "Please select the WB config file";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Path = System.IO.Path.GetFullPath(openFileDialog1.FileName);
                this.WBPath.Text = Path;
                if (LoadWBConfig(Path))
                {
                    functionSetting1.WBFileName = System.IO.Path.GetFileName(openFileDialog1.FileName);
                    SaveJsonConfig("WhiteBalancePath", Path);
                    MessageBox.Show(LResource.LoadWBsuccess);
                }
            }
        }

        /// <summary>
        /// Turning WriteWB on needs a path already shown; the result of LoadWBConfig does not
        /// change what is saved.
        /// </summary>
        private void WriteWB_CheckedChanged(object sender, EventArgs e)
        {
            if (WriteWB.Checked)
            {
                if (WBPath.Text.Trim().Length > 0)
                {
                    LoadWBConfig(WBPath.Text.Trim());
                    SaveJsonConfig("WriteWhiteBalance", true);
                }
                else
                {
                    MessageBox.Show(LResource.SelectWBfirst);
                    // Unchecking here raises this handler again with Checked false, which saves
                    // false.
                    WriteWB.Checked = false;
                }
            }
            else
                SaveJsonConfig("WriteWhiteBalance", false);
        }

        /// <summary>
        /// Read-modify-write of Config.json. The value is always stored as a string, e.g. true
        /// becomes "True" and 12 becomes "12"; a missing node is added, and the whole file is
        /// rewritten in JObject's indented form.
        /// </summary>
        public void SaveJsonConfig(string node, object value)
        {
            using (StreamReader sr = File.OpenText(LocalPath + "\\Config.json"))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                JObject o2 = (JObject)JToken.ReadFrom(reader);
                o2[node] = value.ToString();
                // The reader must be closed first: its handle only shares reading, so opening the
                // same file for writing would fail.
                sr.Close();
                using (StreamWriter sw = new StreamWriter(LocalPath + "\\Config.json"))
                {
                    sw.Write(o2.ToString());
                }
            }
        }

        /// <summary>
        /// This and the three handlers below save each check box as "True" or "False"; they also
        /// run when LoadJsonConfig restores the boxes.
        /// </summary>
        private void WBInit_CheckedChanged(object sender, EventArgs e)
        {
            if (WBInit.Checked)
                SaveJsonConfig("WhiteBalanceInit", true);
            else
                SaveJsonConfig("WhiteBalanceInit", false);
        }

        private void WriteChannel_CheckedChanged(object sender, EventArgs e)
        {
            if (WriteChannel.Checked)
                SaveJsonConfig("WriteChannel", true);
            else
                SaveJsonConfig("WriteChannel", false);
        }

        private void WriteOSD_CheckedChanged(object sender, EventArgs e)
        {
            if (WriteOSD.Checked)
                SaveJsonConfig("WriteOSDLanguage", true);
            else
                SaveJsonConfig("WriteOSDLanguage", false);
        }

        private void WriteSHOP_CheckedChanged(object sender, EventArgs e)
        {
            if (WriteSHOP.Checked)
                SaveJsonConfig("WriteSHOPLanguage", true);
            else
                SaveJsonConfig("WriteSHOPLanguage", false);
        }
        /// <summary>
        /// This also runs when LoadJsonConfig restores the saved port and baud rate.
        /// </summary>
        private void TVCOM_SelectedIndexChanged(object sender, EventArgs e)
        {
            SaveJsonConfig("COM", TVCOM.SelectedItem.ToString());
        }
        private void TVBaud_SelectedIndexChanged(object sender, EventArgs e)
        {
            SaveJsonConfig("Baudrate", TVBaud.SelectedItem.ToString());
        }

        /// <summary>
        /// Closing the main window ends the whole process, including open panels and the upload
        /// thread.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// The argument is the enabled state, so true unlocks the controls. COM port, baud rate,
        /// the local-ID box and the submit button are not affected.
        /// </summary>
        public void LockSettingFunction(bool locksetting)
        {
            ChannelList.Enabled = locksetting;
            WriteOSD.Enabled = locksetting;
            WriteSHOP.Enabled = locksetting;
            WriteChannel.Enabled = locksetting;
            OSDList.Enabled = locksetting;
            SHOPList.Enabled = locksetting;
            skinButton1.Enabled = locksetting;
            WriteOSD.Enabled = locksetting;
            WBInit.Enabled = locksetting;
            WriteWB.Enabled = locksetting;
            OrderText.Enabled = locksetting;
            Preload.Enabled = locksetting;
            PID_Num.Enabled = locksetting;
            BarcodeLimit.Enabled = locksetting;
            BarCodeLengthText.Enabled = locksetting;
            BarCodeKeyCodeText.Enabled = locksetting;
        }

        /// <summary>
        /// Every click on the COM list rescans ports; clearing the items also clears the current
        /// selection.
        /// </summary>
        private void TVCOM_MouseClick(object sender, MouseEventArgs e)
        {
            this.TVCOM.Items.Clear();
            this.TVCOM.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
        }

        /// <summary>
        /// Opens the manual key-database dialog modally with the order-info URL and Error.db; its
        /// button is shown only in mode 1.
        /// </summary>
        private void CreateKeyManually_Click(object sender, EventArgs e)
        {
            CreateDBManually createDB = new CreateDBManually(GetMidInfoUrl_Test, ErrorDB);
            createDB.ShowDialog();
        }

        private void Preload_CheckedChanged(object sender, EventArgs e)
        {
            SaveJsonConfig("Preload", Preload.Checked.ToString());
        }

        /// <summary>
        /// Sends this form's top-right corner, the panel list and LocationNum to subscribers, so
        /// they can reposition panels with the same tiling rule.
        /// </summary>
        private void Form1_Move(object sender, EventArgs e)
        {
            if (MoveEvent != null)
            {
                Point point = Location;
                point.X = this.Right;
                point.Y = this.Top;
                MoveEvent(point, formlocationmsg, LocationNum);
            }
        }

        /// <summary>
        /// Removes the closed panel's entry and notifies MoveEvent listeners so the remaining
        /// panels can be laid out again.
        /// </summary>
        private void DeleteIntptr(IntPtr intPtr)
        {
            foreach (Dictionary<IntPtr, Point> items in formlocationmsg)
            {
                if (items.ContainsKey(intPtr))
                {
                    formlocationmsg.Remove(items);
                    if (MoveEvent != null)
                    {
                        Point point = Location;
                        point.X = this.Right;
                        point.Y = this.Top;
                        MoveEvent(point, formlocationmsg, LocationNum);
                    }
                    // Leaving the loop right after Remove is required: continuing a foreach over a
                    // modified ArrayList throws InvalidOperationException.
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool task so the network calls don't block the UI. Only the panel at
        /// index 0 of formlocationmsg gets a key, and only if the host reports the key type
        /// available; requests from other panels are dropped.
        /// </summary>
        private void AutoKeyRequire(IntPtr intPtr, string key, string keytype)
        {
            Task.Run(() =>
            {
                if (((Dictionary<IntPtr, Point>)formlocationmsg[0]).First().Key == intPtr && CommonMethod.AutoGetKeyStatus(midList1.host, key, keytype, ErrorDB))
                {
                    CommonMethod.AutoGetKey(midList1.host, OrderText.Text.Trim(), key, keytype, ErrorDB);
                }
                return;
            });


        }

        /// <summary>
        /// Passes the full panel list and the sender's handle so subscribers can tell which panel
        /// scanned.
        /// </summary>
        private void SNKeyDownEven(IntPtr intPtr)
        {
            KeyDownEvent(formlocationmsg, intPtr);
        }

        /// <summary>
        /// Runs on the UI thread every 500 ms once OrderSubmit_Click starts the timer, reading the
        /// count for the current order text from Error.db.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {

            string order = SQLiteHelper.GetProductionNum(ErrorDB, OrderText.Text.Trim());
            UpdateCountLabel(ProductionNum_Text, order);
        }

        /// <summary>
        /// Safe to call from any thread: off the UI thread the text is set through BeginInvoke and
        /// the method returns at once.
        /// </summary>
        public void UpdateCountLabel(Label label, string str)
        {
            if (label.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(x => { label.Text = x; }), str);
                return;
            }
            label.Text = str;
        }

        /// <summary>
        /// Upload loop that never returns. While the server check succeeds, each pass sends at most
        /// one delayed copy report and one error report, marks each as reported only on success,
        /// then waits 5 s; while offline it waits 20 s. Example: 60 queued copy reports take about
        /// 5 minutes.
        /// </summary>
        public void UploadBackGround()
        {
            while (true)
            {
                if (CommonMethod.HTTPChecker(StructList.CheckServerConnectionUrl))
                {
                    try
                    {
                        string url;
                        string content;
                        string ID;
                        if (SQLiteHelper.GetDelayReportData(ErrorDB, out url, out content, out ID))
                        {
                            // Rows containing '@' hold two parts for the preload upload; they are
                            // passed in reverse order, part 1 then part 0.
                            if (content.Contains("@"))
                            {
                                string[] strs = content.Split('@');
                                // The preload upload uses a fixed 30000 timeout, while the other
                                // upload uses ReportTimeOut from Config.json.
                                if (CommonMethod.UploadPreloadCopyResult(url, strs[1], strs[0], LocalDB, ErrorDB,true, ID, 30000))
                                {
                                    SQLiteHelper.UpdateReportData(ErrorDB, "CopyDelayReport", "ID", ID);
                                }
                            }
                            else
                            {
                                if (CommonMethod.UploadCopyResult(content, url, ErrorDB, OrderText.Text.Trim(), true, ID, functionSetting1.ReportTimeOut))
                                {
                                    SQLiteHelper.UpdateReportData(ErrorDB, "CopyDelayReport", "ID", ID);
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteErrorLog(ex.Message);
                    }
                    // Error reports run in their own try, so a failure in the copy upload above
                    // does not stop them in the same pass.
                    try
                    {
                        string url;
                        string content;
                        string ID;
                        if (SQLiteHelper.GetErrorReportData(ErrorDB, out url, out content, out ID))
                        {
                            bool ReturnValue;
                            CommonMethod.ReportErrormsg2(url, content, out ReturnValue);
                            if (ReturnValue == true)
                            {
                                SQLiteHelper.UpdateReportData(ErrorDB, "ErrorReport", "ID", ID);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteErrorLog(ex.Message);
                    }
                    Thread.Sleep(5000);
                }
                else
                {
                    Thread.Sleep(20000);
                }
            }
        }

        /// <summary>
        /// The decimal value becomes text, e.g. 15 becomes "15". This handler also runs when
        /// OrderSubmit_Click adopts an online project ID.
        /// </summary>
        private void PID_Num_ValueChanged(object sender, EventArgs e)
        {
            Custom_ProjectID = PID_Num.Value.ToString();
            SaveJsonConfig("Custom_ProjectID", Custom_ProjectID);
        }

        /// <summary>
        /// The value is an integer from 0 to 1000 because of the control's range, and it is saved
        /// as a string.
        /// </summary>
        private void BarCodeLengthText_ValueChanged(object sender, EventArgs e)
        {
            functionSetting1.BarcodeLength = Convert.ToInt32(BarCodeLengthText.Value);
            SaveJsonConfig("BarcodeLength", functionSetting1.BarcodeLength);

        }

        /// <summary>
        /// The limit, length and keyword below are written straight into functionSetting1 and
        /// Config.json, each on every change.
        /// </summary>
        private void BarcodeLimit_CheckedChanged(object sender, EventArgs e)
        {
            functionSetting1.BarcodeLimit = BarcodeLimit.Checked;
            SaveJsonConfig("BarcodeLimit", BarcodeLimit.Checked);
        }

        /// <summary>
        /// Every keystroke rewrites Config.json.
        /// </summary>
        private void BarCodeKeyCodeText_TextChanged(object sender, EventArgs e)
        {
            functionSetting1.BarcodeKeyword = BarCodeKeyCodeText.Text;
            SaveJsonConfig("BarcodeKeyword", BarCodeKeyCodeText.Text);
        }

        /// <summary>
        /// Saved as "True" or "False"; OrderSubmit_Click reads the check box itself when a submit
        /// runs.
        /// </summary>
        private void UsinglocalIDCheck_CheckedChanged(object sender, EventArgs e)
        {
            SaveJsonConfig("UsingLocalPID", UsinglocalIDCheck.Checked);
        }
    }
}
