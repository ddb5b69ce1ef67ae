/*
 * Prepares the operation panel for a production run and releases its connections when it closes.
 * InitPanel runs first. It marks every disabled check, read and write step as skipped and shows
 * the channel, OSD and SHOP lists. It then settles where white-balance values come from (the
 * server, a local file or nowhere), optionally reports the order to a local server over the
 * socket, and opens the TV serial port. The Load handler fills the order, client type, version and
 * project ID fields from one of three sources and starts a thread that keeps focus on SNText while
 * FocusMark is set. FormClosing releases the socket and port that InitPanel opened.
 * FunctionSettingNow is changed in place here, so later code sees the WriteWB flag and RGB arrays
 * chosen in InitPanel.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LorviNo
{
    public partial class OperationPanel : CCWin.Skin_Color
    {
        /// <summary>
        /// Works in a fixed order: status labels, then list fields, then white-balance source, then
        /// socket and serial port. Two white-balance paths close the form and return early, so the
        /// port is never opened on those paths.
        /// </summary>
        public void InitPanel()
        {
            // The COM name and baud shown in light green are the same FunctionSettingNow values
            // used later to configure TVPort, so the display matches the port actually opened.
            COMText.Text = FunctionSettingNow.TVCOM;
            COMText.BackColor = Color.FromArgb(128, 255, 128);
            BaudText.Text = FunctionSettingNow.TVBaud;
            BaudText.BackColor = Color.FromArgb(128, 255, 128);
            // Each flag below that is false replaces its label with a skip text in yellow. A true
            // flag leaves the label as the designer set it, so these calls only ever add skip
            // markings.
            if (!writeCheckNow.DIDCheckcheck)
            {
                SetspecificText(m_checkdid, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.MacCheckcheck)
            {
                SetspecificText(m_checkmac, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.HDCPCheckcheck)
            {
                SetspecificText(m_checkhdcp, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.HDCP22Checkcheck)
            {
                SetspecificText(m_checkhdcp22, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.WiDiCheckcheck)
            {
                SetspecificText(m_checkwidi, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.WidevineCheckcheck)
            {
                SetspecificText(m_checkwidevine, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.ESNCheckcheck)
            {
                SetspecificText(m_checkesn, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.CI_plusCheckcheck)
            {
                SetspecificText(m_checkci, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.AttestationCheckcheck)
            {
                SetspecificText(m_checkattestation, LResource.Skip, Color.Yellow);
            }
            if (!writeCheckNow.MGKCheckcheck)
            {
                SetspecificText(m_checkMGK, LResource.Skip, Color.Yellow);
            }
            // The project ID read check uses SkipReadCheck rather than Skip. ProjectIDNote is
            // written again from the PID write flag further down.
            if (!readCheckNow.PIDReadcheck)
            {
                SetspecificText(ProjectIDNote, LResource.SkipReadCheck, Color.Yellow);
            }
            if (!readCheckNow.DIDReadcheck)
            {
                SetspecificText(m_readdid, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.MacReadcheck)
            {
                SetspecificText(m_readmac, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.HDCPReadcheck)
            {
                SetspecificText(m_readhdcp, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.HDCP22Readcheck)
            {
                SetspecificText(m_readhdcp22, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.WiDiReadcheck)
            {
                SetspecificText(m_readwidi, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.WidevineReadcheck)
            {
                SetspecificText(m_readwidevine, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.ESNReadcheck)
            {
                SetspecificText(m_readesn, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.CI_plusReadcheck)
            {
                SetspecificText(m_readci, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.AttestationReadcheck)
            {
                SetspecificText(m_readattestation, LResource.Skip, Color.Yellow);
            }
            if (!readCheckNow.MGKReadcheck)
            {
                SetspecificText(m_readMGK, LResource.Skip, Color.Yellow);
            }
            // The SHOP and OSD read flags and the client type and software version flags use
            // SkipChecking on their note labels instead of Skip.
            if (!readCheckNow.SHOPReadcheck)
            {
                SetspecificText(SHOPNote, LResource.SkipChecking, Color.Yellow);
            }
            if (!readCheckNow.OSDReadcheck)
            {
                SetspecificText(OSDNote, LResource.SkipChecking, Color.Yellow);
            }
            // This runs after the PID read check, so when both PIDReadcheck and PIDWrite_YesNo are
            // false, ProjectIDNote ends up showing SkipCovering. Reordering these two blocks
            // changes which text wins.
            if (!writeDoneNow.PIDWrite_YesNo)
            {
                SetspecificText(ProjectIDNote, LResource.SkipCovering, Color.Yellow);
            }
            if (!writeDoneNow.ClientTypeCheck_YesNo)
            {
                SetspecificText(ClientTypeNote, LResource.SkipChecking, Color.Yellow);
            }
            if (!writeDoneNow.SoftwareVersionCheck_YesNo)
            {
                SetspecificText(SoftwareVersionNote, LResource.SkipChecking, Color.Yellow);
            }
            // From here each write step with its flag off is marked skipped on its m_write label,
            // mirroring the check and read groups above.
            if (!writeDoneNow.DIDWrite_YesNo)
            {
                SetspecificText(m_writedid, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.MacWrite_YesNo)
            {
                SetspecificText(m_writemac, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.HDCPWrite_YesNo)
            {
                SetspecificText(m_writehdcp, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.HDCP22Write_YesNo)
            {
                SetspecificText(m_writehdcp22, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.WiDiWrite_YesNo)
            {
                SetspecificText(m_writewidi, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.WidevineWrite_YesNo)
            {
                SetspecificText(m_writewidevine, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.ESNWrite_YesNo)
            {
                SetspecificText(m_writeesn, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.CI_plusWrite_YesNo)
            {
                SetspecificText(m_writeci, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.AttestationWrite_YesNo)
            {
                SetspecificText(m_writeattestation, LResource.Skip, Color.Yellow);
            }
            if (!writeDoneNow.MGKWrite_YesNo)
            {
                this.SetspecificText(this.m_writeMGK, LResource.Skip, Color.Yellow);
            }
            // When the channel write is on, the configured list is shown as-is. Otherwise the
            // field shows the Default text in yellow. OSD and SHOP below follow the same rule.
            if (FunctionSettingNow.WriteChannel)
            {
                ChannelText.Text = FunctionSettingNow.ChannelList;
            }
            else
            {
                ChannelText.Text = LResource.Default;
                ChannelText.BackColor = Color.Yellow;
            }
            if (FunctionSettingNow.WriteOSD)
            {
                OSDText.Text = FunctionSettingNow.OSDList;
            }
            else
            {
                OSDText.Text = LResource.Default;
                OSDText.BackColor = Color.Yellow;
            }
            if (FunctionSettingNow.WriteSHOP)
            {
                SHOPText.Text = FunctionSettingNow.SHOPList;
            }
            else
            {
                SHOPText.Text = LResource.Default;
                SHOPText.BackColor = Color.Yellow;
            }
            // White balance is resolved against the server only when the host is not "LocalPC";
            // the comparison is an exact, case-sensitive string match. The LocalPC path further
            // down looks only at WriteWB and the configured file path.
            if (this.midListNow.host != "LocalPC")
            {
                // The step is skipped only when both the settings flag and the writeDoneNow flag
                // are off. If AutoWhiteBalance is on while WriteWB is off, the switch still runs
                // and can turn WriteWB on.
                if (!FunctionSettingNow.WriteWB && !writeDoneNow.AutoWhiteBalance)
                {
                    WBPathText.Text = LResource.SkipAutoWB;
                    WBPathText.BackColor = Color.Yellow;
                }
                else
                {
                    // A null whiteType, or any value other than "0" to "3", matches no case and
                    // leaves WBPathText and WriteWB unchanged.
                    string whiteType = this.midListNow.whiteType;
                    if (whiteType != null)
                    {
                        switch (whiteType)
                        {
                            // Cases "0" and "2" behave identically. A failed fetch only warns and
                            // falls back, and a found server record (isExemption "0") either
                            // replaces the RGB settings or leaves the local file in use.
                            case "0":
                                // The out argument overwrites the WhiteBalanceListNow field on
                                // every call. The branches below read this fetch's result, not an
                                // earlier one.
                                if (!CommonMethod.GetWhiteBalanceInfo(Form1.GetWhiteBlanceUrl, this.orderNow, CommonMethod.GetMacAddress(), this.errorDBNow, out this.WhiteBalanceListNow))
                                {
                                    // On fetch failure, the field falls back to the configured
                                    // file name if writing is enabled, otherwise to WBNull in
                                    // yellow; WriteWB is not changed.
                                    MessageBox.Show(LResource.GetWBInfoFail);
                                    if (FunctionSettingNow.WriteWB)
                                    {
                                        WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                    }
                                    else
                                    {
                                        WBPathText.Text = LResource.WBNull;
                                        WBPathText.BackColor = Color.Yellow;
                                    }
                                }
                                else if (WhiteBalanceListNow.whiteBalanceInfo != null)
                                {
                                    // isExemption is compared as a string: "0" means server values
                                    // are to be used and "1" means the order is exempt. Any other
                                    // value leaves the label and settings untouched.
                                    if (this.WhiteBalanceListNow.whiteBalanceInfo.isExemption == "0")
                                    {
                                        // When the process already writes white balance from a
                                        // file, the operator chooses. Yes replaces all three RGB
                                        // arrays with server values. No keeps the file and shows
                                        // its name.
                                        if (FunctionSettingNow.WriteWB)
                                        {
                                            DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(LResource.HaveWBfromServer, LResource.Error, MessageBoxButtons.YesNo);
                                            if (dialogResult == DialogResult.Yes)
                                            {
                                                FunctionSettingNow.NormalRGB = new byte[]
                                                {
                                                        (byte)Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.hdmirgain),
                                                        (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.hdmiggain) + 256.0),
                                                        (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.hdmibgain) + 256.0)
                                                };
                                                // CoolRGB is built from the l-prefixed gains and
                                                // WarmRGB from the n-prefixed gains, with the same
                                                // red-direct, green/blue-plus-256 rule as NormalRGB.
                                                FunctionSettingNow.CoolRGB = new byte[]
                                                {
                                                        (byte)Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.lrgain),
                                                        (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.lggain) + 256.0),
                                                        (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.lbgain) + 256.0)
                                                };
                                                FunctionSettingNow.WarmRGB = new byte[]
                                                {
                                                        (byte)Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.nrgain),
                                                        (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.nggain) + 256.0),
                                                        (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.nbgain) + 256.0)
                                                };
                                                // The label shows LoadFromServer instead of a file
                                                // name, so the operator can see the values did not
                                                // come from WBPath.
                                                WBPathText.Text = LResource.LoadFromServer;
                                            }
                                            else
                                            {
                                                WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                            }
                                        }
                                        else
                                        {
                                            // White-balance writing was off, but the server has
                                            // values for this order. The operator is only
                                            // informed, WriteWB is forced on, and the server
                                            // values are loaded without a choice.
                                            MessageBox.Show(LResource.FindWBfromServer, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            FunctionSettingNow.WriteWB = true;
                                            FunctionSettingNow.NormalRGB = new byte[]
                                            {
                                                    (byte)Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.hdmirgain),
                                                    (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.hdmiggain) + 256.0),
                                                    (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.hdmibgain) + 256.0)
                                            };
                                            FunctionSettingNow.CoolRGB = new byte[]
                                            {
                                                    (byte)Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.lrgain),
                                                    (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.lggain) + 256.0),
                                                    (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.lbgain) + 256.0)
                                            };
                                            FunctionSettingNow.WarmRGB = new byte[]
                                            {
                                                    (byte)Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.nrgain),
                                                    (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.nggain) + 256.0),
                                                    (byte)(Convert.ToDouble(this.WhiteBalanceListNow.whiteBalanceInfo.nbgain) + 256.0)
                                            };
                                            WBPathText.Text = LResource.LoadFromServer;
                                        }
                                    }
                                    else if (this.WhiteBalanceListNow.whiteBalanceInfo.isExemption == "1")
                                    {
                                        // An exempt order is marked in yellow; WriteWB and the RGB
                                        // arrays keep whatever they held before.
                                        WBPathText.Text = LResource.WBExemptOrder;
                                        WBPathText.BackColor = Color.Yellow;
                                    }
                                }
                                else if (FunctionSettingNow.WriteWB)
                                {
                                    // No server record exists while file writing is on. Yes shows
                                    // the file name. No leaves the label and WriteWB as they were,
                                    // so the file values are still written.
                                    DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(LResource.HaveNoWBfromServer, LResource.Error, MessageBoxButtons.YesNo);
                                    if (dialogResult == DialogResult.Yes)
                                    {
                                        WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                    }
                                }
                                else
                                {
                                    // No server record and no file writing: the field shows WBNull
                                    // in yellow and WriteWB stays off.
                                    WBPathText.Text = LResource.WBNull;
                                    WBPathText.BackColor = Color.Yellow;
                                    FunctionSettingNow.WriteWB = false;
                                }
                                break;
                            // Case "1" differs from "0" only on a failed fetch. Without file
                            // writing to fall back on, the panel cannot proceed.
                            case "1":
                                if (!CommonMethod.GetWhiteBalanceInfo(Form1.GetWhiteBlanceUrl, orderNow, CommonMethod.GetMacAddress(), errorDBNow, out WhiteBalanceListNow))
                                {
                                    if (FunctionSettingNow.WriteWB)
                                    {
                                        System.Windows.Forms.MessageBox.Show(LResource.GetWBInfoFail);
                                        WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                    }
                                    else
                                    {
                                        // Close is followed by return so the socket and serial
                                        // port code below is never reached on this path.
                                        System.Windows.Forms.MessageBox.Show(LResource.GetWBInfoFail2);
                                        this.Close();
                                        return;
                                    }
                                }
                                else if (WhiteBalanceListNow.whiteBalanceInfo != null)
                                {
                                    if (WhiteBalanceListNow.whiteBalanceInfo.isExemption == "0")
                                    {
                                        if (FunctionSettingNow.WriteWB)
                                        {
                                            DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(LResource.HaveWBfromServer, LResource.Error, MessageBoxButtons.YesNo);
                                            if (dialogResult == DialogResult.Yes)
                                            {
                                                FunctionSettingNow.NormalRGB = new byte[]
                                                {
                                                        (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmirgain),
                                                        (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmiggain) + 256.0),
                                                        (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmibgain) + 256.0)
                                                };
                                                FunctionSettingNow.CoolRGB = new byte[]
                                                {
                                                        (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lrgain),
                                                        (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lggain) + 256.0),
                                                        (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lbgain) + 256.0)
                                                };
                                                FunctionSettingNow.WarmRGB = new byte[]
                                                {
                                                        (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nrgain),
                                                        (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nggain) + 256.0),
                                                        (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nbgain) + 256.0)
                                                };
                                                WBPathText.Text = LResource.LoadFromServer;
                                            }
                                            else
                                            {
                                                WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show(LResource.FindWBfromServer, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            FunctionSettingNow.WriteWB = true;
                                            FunctionSettingNow.NormalRGB = new byte[]
                                            {
                                                    (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmirgain),
                                                    (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmiggain) + 256.0),
                                                    (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmibgain) + 256.0)
                                            };
                                            FunctionSettingNow.CoolRGB = new byte[]
                                            {
                                                    (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lrgain),
                                                    (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lggain) + 256.0),
                                                    (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lbgain) + 256.0)
                                            };
                                            FunctionSettingNow.WarmRGB = new byte[]
                                            {
                                                    (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nrgain),
                                                    (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nggain) + 256.0),
                                                    (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nbgain) + 256.0)
                                            };
                                            WBPathText.Text = LResource.LoadFromServer;
                                        }
                                    }
                                    else if (WhiteBalanceListNow.whiteBalanceInfo.isExemption == "1")
                                    {
                                        WBPathText.Text = LResource.WBExemptOrder;
                                        WBPathText.BackColor = Color.Yellow;
                                    }
                                }
                                else if (FunctionSettingNow.WriteWB)
                                {
                                    DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(LResource.HaveNoWBfromServer, LResource.Error, MessageBoxButtons.YesNo);
                                    if (dialogResult == DialogResult.Yes)
                                    {
                                        WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                    }
                                }
                                else
                                {
                                    WBPathText.Text = LResource.WBNull;
                                    WBPathText.BackColor = Color.Yellow;
                                    FunctionSettingNow.WriteWB = false;
                                }
                                break;
                            // Case "2" repeats the logic of case "0" step for step, including the
                            // fallback on fetch failure.
                            case "2":
                                if (!CommonMethod.GetWhiteBalanceInfo(Form1.GetWhiteBlanceUrl, orderNow, CommonMethod.GetMacAddress(), errorDBNow, out WhiteBalanceListNow))
                                {
                                    System.Windows.Forms.MessageBox.Show(LResource.GetWBInfoFail);
                                    if (FunctionSettingNow.WriteWB)
                                    {
                                        WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                    }
                                    else
                                    {
                                        WBPathText.Text = LResource.WBNull;
                                        WBPathText.BackColor = Color.Yellow;
                                    }
                                }
                                else if (WhiteBalanceListNow.whiteBalanceInfo != null)
                                {
                                    if (WhiteBalanceListNow.whiteBalanceInfo.isExemption == "0")
                                    {
                                        if (FunctionSettingNow.WriteWB)
                                        {
                                            // 从服务器查找到白平衡，但制程设置写入白平衡，询问是否使用服务器白平衡.
                                            DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(LResource.HaveWBfromServer, LResource.Error, MessageBoxButtons.YesNo);
                                            if (dialogResult == DialogResult.Yes)
                                            {
                                                FunctionSettingNow.NormalRGB = new byte[]
                                                {
                                                (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmirgain),
                                                (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmiggain) + 256.0),
                                                (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmibgain) + 256.0)
                                                };
                                                FunctionSettingNow.CoolRGB = new byte[]
                                                {
                                                (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lrgain),
                                                (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lggain) + 256.0),
                                                (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lbgain) + 256.0)
                                                };
                                                FunctionSettingNow.WarmRGB = new byte[]
                                                {
                                                (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nrgain),
                                                (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nggain) + 256.0),
                                                (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nbgain) + 256.0)
                                                };
                                                WBPathText.Text = LResource.LoadFromServer;
                                            }
                                            else
                                            {
                                                WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show(LResource.FindWBfromServer, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            FunctionSettingNow.WriteWB = true;
                                            FunctionSettingNow.NormalRGB = new byte[]
                                            {
                                            (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmirgain),
                                            (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmiggain) + 256.0),
                                            (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.hdmibgain) + 256.0)
                                            };
                                            FunctionSettingNow.CoolRGB = new byte[]
                                            {
                                            (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lrgain),
                                            (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lggain) + 256.0),
                                            (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.lbgain) + 256.0)
                                            };
                                            FunctionSettingNow.WarmRGB = new byte[]
                                            {
                                            (byte)Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nrgain),
                                            (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nggain) + 256.0),
                                            (byte)(Convert.ToDouble(WhiteBalanceListNow.whiteBalanceInfo.nbgain) + 256.0)
                                            };
                                            WBPathText.Text = LResource.LoadFromServer;
                                        }
                                    }
                                    else if (WhiteBalanceListNow.whiteBalanceInfo.isExemption == "1")
                                    {
                                        WBPathText.Text = LResource.WBExemptOrder;
                                        WBPathText.BackColor = Color.Yellow;
                                    }
                                }
                                else if (FunctionSettingNow.WriteWB)
                                {
                                    DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(LResource.HaveNoWBfromServer, LResource.Error, MessageBoxButtons.YesNo);
                                    if (dialogResult == DialogResult.Yes)
                                    {
                                        WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                                    }
                                }
                                else
                                {
                                    WBPathText.Text = LResource.WBNull;
                                    WBPathText.BackColor = Color.Yellow;
                                    FunctionSettingNow.WriteWB = false;
                                }
                                break;
                            // Case "3" never contacts the server. If file writing is enabled, the
                            // panel closes before any port is opened; otherwise nothing is
                            // changed.
                            case "3":
                                if (FunctionSettingNow.WriteWB)
                                {
                                    MessageBox.Show(LResource.PreloadCustomerWB);
                                    this.Close();
                                    return;
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                // The LocalPC host never queries the server: the configured file name is shown
                // when writing is on, otherwise WBNull in yellow.
                if (FunctionSettingNow.WriteWB)
                {
                    WBPathText.Text = System.IO.Path.GetFileName(FunctionSettingNow.WBPath);
                }
                else
                {
                    WBPathText.Text = LResource.WBNull;
                    WBPathText.BackColor = Color.Yellow;
                }
            }
            // Any exception from connecting, sending, parsing the baud or opening the port is
            // shown and closes the form. Execution still continues to the title assignment after
            // the catch.
            try
            {
                if (FunctionSettingNow.UsingLocalServer)
                {
                    // The order is reported only when the local server option is on. When it is
                    // off, this.socket is not set here, which FormClosing allows for by checking
                    // for null.
                    this.SocketConnect();
                    // The message is the host name, the literal ":orderNow:" and the order, UTF-8
                    // encoded. For example, host "PC01" with order "A123" gives
                    // "PC01:orderNow:A123".
                    byte[] bytes = Encoding.UTF8.GetBytes(this.hostname + ":orderNow:" + this.orderNow);
                    // BeginSend is given no callback, so the send is started and InitPanel goes
                    // straight on to the serial port without waiting for it to finish.
                    this.socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, null, null);
                }
                this.TVPort.PortName = FunctionSettingNow.TVCOM;
                // The baud text is parsed with Convert.ToInt32, so "115200" gives 115200.
                // Non-numeric text throws FormatException, which the catch below turns into a
                // message and a close.
                this.TVPort.BaudRate = Convert.ToInt32(FunctionSettingNow.TVBaud);
                // Both buffer sizes are set to 20480 bytes before Open, because they can only be
                // set on a port that is not yet open.
                this.TVPort.WriteBufferSize = 20480;
                this.TVPort.ReadBufferSize = 20480;
                // Open throws if the named port does not exist or is already in use; that lands in
                // the catch below.
                this.TVPort.Open();
            }
            catch (Exception ex)
            {
                // The form is closed after showing the error. The method does not return here, so
                // the title line still runs.
                MessageBox.Show(ex.Message);
                this.Close();
            }
            // The window title becomes the COM name, letting several open panels be told apart by
            // their port.
            this.Text = FunctionSettingNow.TVCOM;
        }
        #region ---窗体事件---
        /// <summary>
        /// 窗体加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OperationPanel_Load(object sender, EventArgs e)
        {
            // With the local server option only the order field is filled; client type, version
            // and project ID are not set and no key counts are loaded.
            if (FunctionSettingNow.UsingLocalServer)
            {
                OrderText.Text = orderNow;
            }
            else
            {
                // For the LocalPC host the fields come from midListNow, and key counts are read
                // locally through GetLocalKeysCount instead of UpdateKeys.
                if (this.midListNow.host == "LocalPC")
                {
                    this.OrderText.Text = this.orderNow;
                    this.ClientTypeText.Text = this.midListNow.clienttype;
                    this.SVText.Text = this.midListNow.version;
                    this.ProjectIDText.Text = this.midListNow.projectid;
                    this.GetLocalKeysCount();
                }
                else if (!this.preloadNow)
                {
                    this.OrderText.Text = this.orderNow;
                    this.ClientTypeText.Text = this.midListNow.clienttype;
                    this.SVText.Text = this.midListNow.version;
                    this.ProjectIDText.Text = this.midListNow.projectid;
                    // For a remote host without preload, keys are refreshed for midListNow's key
                    // type with false as the second argument.
                    this.UpdateKeys(this.midListNow.keytype, false);
                }
                else
                {
                    // With preload the fields come from MidAddressNow instead of midListNow, and
                    // no key refresh or count is done.
                    this.OrderText.Text = this.MidAddressNow.order;
                    this.ClientTypeText.Text = this.MidAddressNow.ctype;
                    this.SVText.Text = this.MidAddressNow.version;
                    this.ProjectIDText.Text = this.MidAddressNow.pid;
                }
            }
            // SN entry starts empty, and the focus thread is started before the first Focus call
            // so focus keeps being reclaimed after load.
            this.SNText.Text = "";
            // new Thread creates a foreground thread by default. Its loop ends only once the form
            // is disposed.
            this.SNTextFocus = new Thread(this.TextBoxFocus);
            this.SNTextFocus.Start();
            this.SNText.Focus();
        }

        /// <summary>
        /// 激活SNText
        /// </summary>
        public void TextBoxFocus()
        {
            // Polls every 500 ms until the form is disposed. FocusMark is read on every pass, so
            // setting or clearing it elsewhere takes effect within one interval.
            while (!this.IsDisposed)
            {
                if (this.FocusMark)
                {
                    // Comparing both caption colors first means BeginInvoke and Refresh are queued
                    // only when the colors differ. Once the caption is yellow and orange, later
                    // passes cause no repaint.
                    if (base.CaptionBackColorTop != Color.Yellow || base.CaptionBackColorBottom != Color.Orange)
                    {
                        // InvokeRequired is false while the window handle does not exist yet; in
                        // that case this pass does nothing and the next pass tries again.
                        if (base.InvokeRequired)
                        {
                            base.BeginInvoke(new Action(delegate
                            {
                                base.CaptionBackColorTop = Color.Yellow;
                                base.CaptionBackColorBottom = Color.Orange;
                                base.Refresh();
                            }));
                        }
                    }
                    if (this.SNText.InvokeRequired)
                    {
                        // Focus returns false when the control cannot take focus. It is retried
                        // once at once, and the loop tries again on its next pass.
                        this.SNText.BeginInvoke(new Action(delegate
                        {
                            if (!this.SNText.Focus())
                            {
                                this.SNText.Focus();
                            }
                        }));
                    }
                }
                // This interval sets how fast both the caption color and SN focus are restored.
                // Raising it slows both.
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Raised by FormClosing with this form's window handle.
        /// </summary>
        public event OperationPanel.DisplayUpdateDelegate DeleteIntptr;

        public event OperationPanel.SNKeyDown SNKeyDownEven;

        public event OperationPanel.AutoKeyRequireDelegate AutoKeyRequire;
        #endregion


        /// <summary>
        /// 释放监听端口号并退出窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OperationPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            // socket is null when the local server option was off. Errors from Close or Dispose
            // are ignored so the serial port below is still released.
            if (this.socket != null)
            {
                try
                {
                    this.socket.Close();
                    this.socket.Dispose();
                }
                catch (Exception)
                {
                }
            }
            // The IsOpen check covers the paths where InitPanel closed the form before or while
            // opening the port.
            if (this.TVPort.IsOpen)
            {
                this.TVPort.Close();
            }
            // Subscribers receive the handle while the form is still closing, before the handle is
            // destroyed.
            this.DeleteIntptr(this.Handle);
            // A full collection is forced right after the socket and port are released.
            GC.Collect();
        }
    }
}
