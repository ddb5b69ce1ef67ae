/*
 * Fills the panel's per-key-type counters from local storage, resets the panel, and exchanges
 * messages with a server over TCP. GetLocalKeysCount asks a counting helper about each key type
 * for orderNow and updates the matching checkbox and label. SocketConnect connects to
 * FunctionSettingNow.ServerIP and starts an asynchronous read into the shared buffer.
 * ReceiveMessage then decodes each read, updates labels, midListNow or keyInfo, signals
 * serverAnswered and starts the next read. RefreshStatus clears SN and keyInfo, then aborts the
 * key-writing thread and waits for it to end.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CCWin;
using System.Net.Sockets;
using System.Net;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Management;
using System.Threading;
using System.Data.SQLite;
using Newtonsoft.Json;
using System.Drawing;

namespace LorviNo
{
    public partial class OperationPanel : CCWin.Skin_Color
    {
        /// <summary>
        /// Handles ten key types in a fixed order: DID, Mac, HDCP, WiDi, HDCP22, ESN, Widevine,
        /// CI+, MGK, Attestation. When a helper returns false, that type's checkbox and label are
        /// left untouched, so they keep whatever state they had before.
        /// </summary>
        public void GetLocalKeysCount()
        {
            int localDIDCount = 0;
            // DID and Mac both pass localmidList by ref, so the helper may replace the list, and
            // the Mac call works on whatever the DID call left in it.
            if (GetLocalKeyCount.GetLocalDidCount(orderNow, out localDIDCount, ref localmidList, errorDBNow))
            {
                SetCheckboxStatus(WriteDID, true);
                // A count of -1 is the helper's read-failure marker: with true and -1 the label
                // shows "Read error" with status 1, while true and 42 shows "42".
                if (localDIDCount != -1)
                {
                    SetKeyCountStatus(DIDCount, localDIDCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(DIDCount, "Read error", 1);
                }
            }
            
            int localMacCount = 0;
            if(GetLocalKeyCount.GetLocalMacCount(orderNow, out localMacCount, ref localmidList, errorDBNow))
            {
                SetCheckboxStatus(WriteMac, true);
                if (localMacCount != -1)
                {
                    SetKeyCountStatus(MacCount, localMacCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(MacCount, "Read error", 1);
                }
            }

            int localHDCPCount = 0;
            if (GetLocalKeyCount.GetLocalHDCPKEYCount(orderNow, out localHDCPCount))
            {
                SetCheckboxStatus(WriteHDCP, true);
                if (localHDCPCount != -1)
                {
                    SetKeyCountStatus(HDCPCount, localHDCPCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(HDCPCount, "Read error", 1);
                }
            }

            int localWidiCount = 0;
            if(GetLocalKeyCount.GetLocalWiDiCount(orderNow, out localWidiCount))
            {
                SetCheckboxStatus(WriteWiDi, true);
                if (localWidiCount != -1)
                {
                    SetKeyCountStatus(WidiCount, localWidiCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(WidiCount, "Read error", 1);
                }
            }

            int localHDCP22Count = 0;
            if (GetLocalKeyCount.GetLocalHDCPKEY22Count(orderNow, out localHDCP22Count))
            {
                SetCheckboxStatus(WriteHDCP22, true);
                if (localHDCP22Count != -1)
                {
                    SetKeyCountStatus(HDCP22Count, localHDCP22Count.ToString());
                }
                else
                {
                    SetKeyCountStatus(HDCP22Count, "Read error", 1);
                }
            }
            
            int localESNCount = 0;
            if(GetLocalKeyCount.GetLocalESNCount(orderNow, out localESNCount))
            {
                SetCheckboxStatus(WriteESN, true);
                if (localESNCount != -1)
                {
                    SetKeyCountStatus(ESNCount, localESNCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(ESNCount, "Read error", 1);
                }
            }

            int localWidevineCount = 0;
            if(GetLocalKeyCount.GetLocalWidevineCount(orderNow, out localWidevineCount))
            {
                SetCheckboxStatus(WriteWidevine, true);
                if (localWidevineCount != -1)
                {
                    SetKeyCountStatus(WideVineCount, localWidevineCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(WideVineCount, "Read error", 1);
                }
            }

            int localCiPlusCount = 0;
            if (GetLocalKeyCount.GetLocalCIKEYCount(orderNow, out localCiPlusCount))
            {
                SetCheckboxStatus(WriteCiplus, true);
                if (localCiPlusCount != -1)
                {
                    SetKeyCountStatus(CICount, localCiPlusCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(CICount, "Read error", 1);
                }
            }
            
            int localMGKCount = 0;
            if (GetLocalKeyCount.GetLocalMGKCount(orderNow, out localMGKCount))
            {
                SetCheckboxStatus(WriteMGK, true);
                if (localMGKCount != -1)
                {
                    SetKeyCountStatus(MGKCount, localMGKCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(MGKCount, "Read error", 1);
                }
            }

            int localAttestationCount = 0;
            if (GetLocalKeyCount.GetLocalAttestationCount(orderNow, out localAttestationCount))
            {
                SetCheckboxStatus(WriteAttestation, true);
                if (localAttestationCount != -1)
                {
                    SetKeyCountStatus(AttestationCount, localAttestationCount.ToString());
                }
                else
                {
                    SetKeyCountStatus(AttestationCount, "Read error", 1);
                }
            }
        }

        /// <summary>
        /// Counts elapsed ticks of timer1 into usingTime and shows the value; RefreshStatus sets
        /// usingTime back to 0.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            usingTime++;
            UsingTime_Text.Text = usingTime.ToString();
        }

        /// <summary>
        /// Double-clicking the SN box clears FocusMark and recolours the caption gradient; Refresh
        /// forces the new colours to repaint at once.
        /// </summary>
        private void SNText_DoubleClick(object sender, EventArgs e)
        {
            FocusMark = false;
            CaptionBackColorTop = Color.RoyalBlue;
            CaptionBackColorBottom = Color.Cyan;
            Refresh();
        }

        /// <summary>
        /// 还原设备控制面板
        /// </summary>
        public void RefreshStatus()
        {
            usingTime = 0;
            //按钮\文本恢复成可用
            EnableText(SNText);
            EnableButton(skinButton2);

            //清空当前产品SN
            SN = "";
            // A fresh KeyInfo drops any keys received earlier from the server, so they cannot be
            // written to the next product.
            keyInfo = new KeyInfo();
            SetInitialStatus();
            
            // Abort, then poll every 100 ms until the thread has ended, so the counter is
            // reset only once the writing run has stopped. This loop blocks the UI thread while it
            // waits.
            if (WritekeyThread != null && WritekeyThread.IsAlive)
            {
                WritekeyThread.Abort();
                // timer1 is stopped only on this path, when a writing thread was still running;
                // otherwise the timer keeps whatever state it had.
                if (timer1.Enabled)
                {
                    timer1.Stop();
                }
                while (WritekeyThread.IsAlive)
                {
                    Thread.Sleep(100);
                }
            }

            // usingTime was zeroed at the start, but the label is reset only after the wait, so a
            // tick during the wait can briefly show a new count.
            UsingTime_Text.Text = "0";
            GC.Collect();//回收资源
            MessageBox.Show(LResource.RefreshPanel);
        }

        private void skinButton4_Click(object sender, EventArgs e)
        {
            RefreshStatus();
        }
        
        /// <summary>
        /// Parse throws on a malformed ServerIP, and Connect blocks and throws if port 4530
        /// refuses; neither is caught here, so the caller receives the exception.
        /// </summary>
        public void SocketConnect()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress ip = IPAddress.Parse(FunctionSettingNow.ServerIP);
            socket.Connect(ip, 4530);

            // ReceiveMessage runs on a callback thread once data arrives, reading into the
            // form-wide buffer; no further read starts until that callback re-arms it.
            socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, ReceiveMessage, socket);//哪个socket接受到信息后，调用
        }

        /// <summary>
        /// Any exception in this callback, including a JSON parse failure, ends in the catch block,
        /// which shows the message and closes the form.
        /// </summary>
        public void ReceiveMessage(IAsyncResult ar)
        {
            try
            {
                Socket s = ar.AsyncState as Socket;//正常来说这里是传过来的客户端socket

                int len = 0;
                len = s.EndReceive(ar); //返回接收到的字节数
                // EndReceive returning 0 means the server closed the connection; the method
                // returns without signalling serverAnswered or starting another read.
                if (len == 0)
                {
                    MessageBox.Show("Server disconnect error");
                    Closeform();
                    return;
                }

                // Each read is decoded on its own as UTF-8, using only the len bytes that arrived,
                // up to buffer.Length.
                string recStr = Encoding.UTF8.GetString(buffer, 0, len);
                // Messages are routed by substring tests in this order, so any text containing
                // "type" takes this branch and never reaches the key branch.
                if (recStr.Contains("type"))
                {
                    JObject jb = JObject.Parse(recStr);
                    string type = CommonMethod.JSON_SeleteNode(jb, "type");
                    if (type != null && type == "Order Message")
                    {
                        SetTextStatus(ClientTypeText, CommonMethod.JSON_SeleteNode(jb, "ctype"));//机顶盒类型
                        SetTextStatus(SVText, CommonMethod.JSON_SeleteNode(jb, "version"));
                        SetTextStatus(ProjectIDText, CommonMethod.JSON_SeleteNode(jb, "pid"));
                        // A missing rokuCustomer property makes jb["rokuCustomer"] null, and
                        // ToString then throws, so the catch block closes the form; an empty value
                        // leaves midListNow.rokuCustomer unchanged.
                        if (jb["rokuCustomer"].ToString().Length>0)
                        {
                            SetTextStatus(ProductMsg_Text, "Roku");
                            midListNow.rokuCustomer = new RokuCustomer()
                            {
                                brand = CommonMethod.JSON_SeleteNode(jb["rokuCustomer"], "brand"),
                                region = CommonMethod.JSON_SeleteNode(jb["rokuCustomer"], "region"),
                                oemmodel = CommonMethod.JSON_SeleteNode(jb["rokuCustomer"], "oemmodel"),
                                supportphone = CommonMethod.JSON_SeleteNode(jb["rokuCustomer"], "supportphone"),
                                supporturl = CommonMethod.JSON_SeleteNode(jb["rokuCustomer"], "supporturl"),
                                productiondate = CommonMethod.JSON_SeleteNode(jb["rokuCustomer"], "productiondate"),
                                remotetype = CommonMethod.JSON_SeleteNode(jb["rokuCustomer"], "remotetype")
                            };
                        }
                    }
                }
                else if (recStr.Contains("cikey") &&
                    recStr.Contains("esn") &&
                    recStr.Contains("hdcp") &&
                    recStr.Contains("widevine") &&
                    recStr.Contains("hdcp22") &&
                    recStr.Contains("did") &&
                    recStr.Contains("mac") &&
                    recStr.Contains("widi"))
                {
                    // The check above requires all eight names, and "hdcp" also matches inside
                    // "hdcp22", so a text that lacks a standalone hdcp field still passes. mgk is
                    // read here although it is not part of the check.
                    keyInfo = new KeyInfo();
                    JObject jb = JObject.Parse(recStr);
                    keyInfo.DID = jb["did"].Value<string>();
                    keyInfo.Mac = jb["mac"].Value<string>();
                    keyInfo.HDCP = jb["hdcp"].Value<string>();
                    keyInfo.HDCP22 = jb["hdcp22"].Value<string>();
                    keyInfo.WiDi = jb["widi"].Value<string>();
                    keyInfo.Widevine = jb["widevine"].Value<string>();
                    keyInfo.ESN = jb["esn"].Value<string>();
                    keyInfo.CI_plus = jb["cikey"].Value<string>();
                    keyInfo.MGK = jb["mgk"].Value<string>();
                }
                else if (recStr == "Error order!")
                {
                    MessageBox.Show("Error order!");
                    Closeform();
                    return;
                }
                else if (recStr.Contains("Error"))
                {
                    MessageBox.Show(recStr);
                }
                // Set after every handled message, including texts that matched no branch, so a
                // thread waiting on serverAnswered wakes on any reply, not only on keys.
                serverAnswered.Set();
                //继续 开始下次接受
                s.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, ReceiveMessage, s);//递归接受，当客户端发来消息时
            }
            catch (Exception ex)
            {
                MessageBox.Show("Server disconnect error:" + ex.Message);
                Closeform();
            }
        }

        /// <summary>
        /// The tooltip text is rebuilt on each hover, so it shows availableCount as it stands at
        /// that moment.
        /// </summary>
        private void OrderText_MouseEnter(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(OrderText, LResource.AvailableKey + availableCount);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is released only when disposing is true; base disposal runs in both
            // cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
