/*
 * A skinned work-station window that gets its settings, two SQLite connections, a flag and a work
 * order from a main form, then follows that form's move and key-down events. The fields hold the
 * state a station session uses: a serial port, a receive buffer, a socket with a wait event,
 * worker-thread slots and a usage counter. When the main form moves, SetFormLocation finds this
 * window's entry in a shared, ordered list of handle maps and puts the window in a one- or two-row
 * grid. On a key-down event, SetFocus walks the same list to see whether this window comes right
 * after the window that raised the event, wrapping from last to first, and records the result in
 * FocusMark.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using CCWin;

namespace LorviNo
{
    public partial class OperationPanel : Skin_Color
    {
        /// <summary>
        /// Both lists start empty; the constructor replaces midListNow with the caller's list,
        /// while localmidList keeps its fresh instance here.
        /// </summary>
        MidList midListNow = new MidList();
        MidList localmidList = new MidList();
        MidAddress MidAddressNow = new MidAddress();
        FunctionSetting FunctionSettingNow = new FunctionSetting();
        WhiteBalanceList WhiteBalanceListNow = new WhiteBalanceList();
        WriteCheck writeCheckNow = new WriteCheck();
        ReadCheck readCheckNow = new ReadCheck();
        WriteDone writeDoneNow = new WriteDone();
        SQLiteConnection localDBNow;
        SQLiteConnection errorDBNow;
        bool preloadNow;
        SerialPort TVPort = new SerialPort();
        string SN;
        string orderNow;
        Form1 mainform;

        /// <summary>
        /// Fixed-size scratch array created once per window and reused rather than reallocated.
        /// </summary>
        byte[] buffer = new byte[65495];
        /// <summary>
        /// Resolved through DNS during field initialization, so it runs before the constructor
        /// body, and a lookup failure surfaces as an exception from construction.
        /// </summary>
        string hostname = Dns.GetHostEntry("localhost").HostName;
        KeyInfo keyInfo = new KeyInfo();
        string availableCount = "unknow";
        private int usingTime = 0;
        private Thread SNTextFocus;
        /// <summary>
        /// Set to true only by SetFocus, when this window is next in line after the window that
        /// raised a key-down event; nothing in SetFocus clears it.
        /// </summary>
        private bool FocusMark = false;
        private Thread WritekeyThread;
        private bool GetDBkeys = false;
        private Socket socket = null;
        /// <summary>
        /// Starts unsignaled; as an AutoResetEvent it lets one waiter through per Set and then
        /// resets itself.
        /// </summary>
        private AutoResetEvent serverAnswered = new AutoResetEvent(false);

        private System.ComponentModel.IContainer components;
        private CCWin.SkinControl.SkinGroupBox skinGroupBox1;
        private CCWin.SkinControl.SkinLabel skinLabel9;
        private CCWin.SkinControl.SkinLabel skinLabel8;
        private CCWin.SkinControl.SkinLabel skinLabel7;
        private CCWin.SkinControl.SkinLabel skinLabel6;
        private CCWin.SkinControl.SkinLabel skinLabel5;
        private CCWin.SkinControl.SkinLabel skinLabel4;
        private CCWin.SkinControl.SkinLabel skinLabel3;
        private CCWin.SkinControl.SkinLabel skinLabel2;
        private CCWin.SkinControl.SkinLabel skinLabel1;
        private CCWin.SkinControl.SkinLabel skinLabel10;
        private CCWin.SkinControl.SkinGroupBox skinGroupBox2;
        private CCWin.SkinControl.SkinLabel ResultStatus;
        private CCWin.SkinControl.SkinLabel skinLabel16;
        private CCWin.SkinControl.SkinLabel skinLabel15;
        private CCWin.SkinControl.SkinLabel skinLabel14;
        private CCWin.SkinControl.SkinLabel skinLabel12;
        private CCWin.SkinControl.SkinLabel WBPathText;
        private CCWin.SkinControl.SkinLabel ChannelText;
        private CCWin.SkinControl.SkinLabel BaudText;
        private CCWin.SkinControl.SkinLabel OSDText;
        private CCWin.SkinControl.SkinLabel OrderText;
        private CCWin.SkinControl.SkinLabel SVText;
        private CCWin.SkinControl.SkinLabel ClientTypeText;
        private CCWin.SkinControl.SkinLabel SHOPText;
        private CCWin.SkinControl.SkinLabel COMText;
        private CCWin.SkinControl.SkinCheckBox WriteCiplus;
        private CCWin.SkinControl.SkinCheckBox WriteWidevine;
        private CCWin.SkinControl.SkinCheckBox WriteWiDi;
        private CCWin.SkinControl.SkinCheckBox WriteESN;
        private CCWin.SkinControl.SkinCheckBox WriteHDCP22;
        private CCWin.SkinControl.SkinCheckBox WriteHDCP;
        private CCWin.SkinControl.SkinCheckBox WriteMac;
        private CCWin.SkinControl.SkinCheckBox WriteDID;
        private CCWin.SkinControl.SkinLabel m_readci;
        private CCWin.SkinControl.SkinLabel m_readwidevine;
        private CCWin.SkinControl.SkinLabel m_readwidi;
        private CCWin.SkinControl.SkinLabel m_readesn;
        private CCWin.SkinControl.SkinLabel m_readhdcp22;
        private CCWin.SkinControl.SkinLabel m_readhdcp;
        private CCWin.SkinControl.SkinLabel m_readmac;
        private CCWin.SkinControl.SkinLabel m_readdid;
        private CCWin.SkinControl.SkinLabel m_checkci;
        private CCWin.SkinControl.SkinLabel m_checkwidevine;
        private CCWin.SkinControl.SkinLabel m_checkwidi;
        private CCWin.SkinControl.SkinLabel m_checkesn;
        private CCWin.SkinControl.SkinLabel m_checkhdcp22;
        private CCWin.SkinControl.SkinLabel m_checkhdcp;
        private CCWin.SkinControl.SkinLabel m_checkmac;
        private CCWin.SkinControl.SkinLabel m_checkdid;
        private CCWin.SkinControl.SkinLabel m_writeci;
        private CCWin.SkinControl.SkinLabel m_writewidevine;
        private CCWin.SkinControl.SkinLabel m_writewidi;
        private CCWin.SkinControl.SkinLabel m_writeesn;
        private CCWin.SkinControl.SkinLabel m_writehdcp22;
        private CCWin.SkinControl.SkinLabel m_writehdcp;
        private CCWin.SkinControl.SkinLabel m_writemac;
        private CCWin.SkinControl.SkinLabel m_writedid;
        private CCWin.SkinControl.SkinWaterTextBox SNText;
        private CCWin.SkinControl.SkinLabel skinLabel11;
        private CCWin.SkinControl.SkinLabel ProjectIDText;
        private CCWin.SkinControl.SkinLabel SoftwareVersionNote;
        private CCWin.SkinControl.SkinLabel ClientTypeNote;
        private CCWin.SkinControl.SkinLabel ProjectIDNote;
        private CCWin.SkinControl.SkinButton skinButton1;
        private CCWin.SkinControl.SkinLabel skinLabel25;
        private CCWin.SkinControl.SkinLabel CICount;
        private CCWin.SkinControl.SkinLabel WideVineCount;
        private CCWin.SkinControl.SkinLabel WidiCount;
        private CCWin.SkinControl.SkinLabel ESNCount;
        private CCWin.SkinControl.SkinLabel HDCP22Count;
        private CCWin.SkinControl.SkinLabel HDCPCount;
        private CCWin.SkinControl.SkinLabel MacCount;
        private CCWin.SkinControl.SkinLabel DIDCount;
        private CCWin.SkinControl.SkinLabel skinLabel13;
        private CCWin.SkinControl.SkinButton skinButton2;
        private CCWin.SkinControl.SkinLabel OSDNote;
        private CCWin.SkinControl.SkinLabel SHOPNote;
        private CCWin.SkinControl.SkinLabel ProductMsg_Text;
        private CCWin.SkinControl.SkinButton skinButton3;
        private System.Windows.Forms.Timer timer1;
        private CCWin.SkinControl.SkinLabel UsingTime_Text;
        private CCWin.SkinControl.SkinButton skinButton4;
        private CCWin.SkinControl.SkinLabel m_readattestation;
        private CCWin.SkinControl.SkinLabel m_checkattestation;
        private CCWin.SkinControl.SkinLabel m_writeattestation;
        private CCWin.SkinControl.SkinLabel AttestationCount;
        private CCWin.SkinControl.SkinCheckBox WriteAttestation;
        private CCWin.SkinControl.SkinLabel m_readMGK;
        private CCWin.SkinControl.SkinLabel m_checkMGK;
        private CCWin.SkinControl.SkinLabel m_writeMGK;
        private CCWin.SkinControl.SkinLabel MGKCount;
        private CCWin.SkinControl.SkinCheckBox WriteMGK;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Copies the caller's objects over the field defaults, so this panel shares them with the
        /// caller rather than holding copies.
        /// </summary>
        public OperationPanel(Form1 form1, SQLiteConnection localDB, SQLiteConnection errorDB, MidAddress midAddress1, FunctionSetting functionSetting, WriteCheck writeCheck1, ReadCheck readCheck1, WriteDone writeDone1, bool preload, MidList midList1, string order)
        {
            InitializeComponent();
            MidAddressNow = midAddress1; FunctionSettingNow = functionSetting;
            writeCheckNow = writeCheck1; readCheckNow = readCheck1; writeDoneNow = writeDone1;
            localDBNow = localDB; errorDBNow = errorDB; preloadNow = preload; midListNow = midList1; this.orderNow = order;
            // InitPanel runs before mainform is assigned, so during it mainform is still null.
            InitPanel();
            mainform = form1;
            // The main form's events now hold a reference to this panel, so the handlers can run
            // after the panel is disposed; both handlers check IsDisposed for that reason.
            mainform.MoveEvent += new MoveHandler(SetFormLocation);
            mainform.KeyDownEvent += new KeyDownHandler(SetFocus);
            // Only the label caption changes here, for a non-null Roku customer.
            if (midListNow.rokuCustomer != null)
            {
                ProductMsg_Text.Text = "Roku:";
            }
        }
        /// <summary>
        /// Each list entry is a map keyed by a window handle, and the entry's index gives the
        /// window's slot. num is the number of slots in the first row; when num is zero or less,
        /// every window stays in one row.
        /// </summary>
        private void SetFormLocation(Point XY, ArrayList formlocationmsg, int num)
        {
            foreach (Dictionary<IntPtr, Point> tempDic in formlocationmsg)
            {
                // IsDisposed is tested first because reading Handle on a disposed form throws.
                if ((!this.IsDisposed) && (tempDic.ContainsKey(this.Handle)))
                {
                    // Example with num = 3: at index 4 the window goes to the second row at X +
                    // 1·width, Y + height, while index 2 stays in the first row at X + 2·width, Y.
                    if ((formlocationmsg.IndexOf(tempDic) >= num) && (num > 0))
                    {
                        this.Left = XY.X + this.Size.Width * (formlocationmsg.IndexOf(tempDic) - num);
                        this.Top = XY.Y + this.Size.Height;
                    }
                    else
                    {
                        this.Left = XY.X + this.Size.Width * formlocationmsg.IndexOf(tempDic);
                        this.Top = XY.Y;
                    }
                    // Only the first entry holding this handle is used, so later duplicates are
                    // ignored.
                    break;
                }
            }
        }
        /// <summary>
        /// intPtr is the handle of the window that raised the event. The loop sets FocusMark when
        /// this window's entry comes right after that window's entry, or when that window is last
        /// and this one is first.
        /// </summary>
        private void SetFocus(ArrayList formlocationmsg, IntPtr intPtr)
        {
            bool markfocus = false;
            bool thisIsFirst = false;
            foreach (Dictionary<IntPtr, Point> tempDic in formlocationmsg)
            {
                if (!this.IsDisposed)
                {
                    // The test only matches at index 0, which the loop visits before the last
                    // entry, so thisIsFirst is already settled when the wrap-around test below
                    // reads it.
                    if ((tempDic.ContainsKey(this.Handle))&&(formlocationmsg.IndexOf(tempDic) == 0))//第一位
                    {
                        thisIsFirst = true;
                    }
                    // This test comes before the intPtr test in the same pass, so it looks at the
                    // entry after the one that matched intPtr, never at that entry itself.
                    if (markfocus)
                    {
                        if (tempDic.ContainsKey(this.Handle))
                        {
                            FocusMark = true;
                        }
                        else
                        {
                            // Any entry without this handle ends the search, so only the entry
                            // right after intPtr's entry can set the flag.
                            markfocus = false;
                        }
                    }
                    // Example with three entries A, B, C and this window in C: intPtr in B sets
                    // markfocus, and the next pass finds C and sets FocusMark; with intPtr in C
                    // and this window in A, the wrap-around branch sets it.
                    if (tempDic.ContainsKey(intPtr))
                    {
                        if (formlocationmsg.IndexOf(tempDic) == formlocationmsg.Count-1)//最后一位
                        {
                            if (thisIsFirst)
                            {
                                FocusMark = true;
                            }
                        }
                        markfocus = true;
                    }
                }
            }
        }
    }
}
