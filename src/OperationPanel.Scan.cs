/*
 * Runs the serial-number scan on the operation panel and supplies helpers that move control
 * updates onto the UI thread. Pressing Enter in the serial box can reject the barcode on its
 * length and prefix. Otherwise it gets the keys for that serial from a local server over the
 * socket or from the local SQLite database, or it calls Onlinemode. When keys are found, each
 * write checkbox is ticked only if its key is non-empty and its status label is not Skip, and then
 * timer1 starts and Writekey runs on a new thread. The helpers post text, colours, checkbox
 * states, enabling and closing through BeginInvoke; several act only when called off the UI
 * thread.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SXLibrary;
using System.Data.SQLite;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
namespace LorviNo
{
    public partial class OperationPanel : CCWin.Skin_Color
    {
        /// <summary>
        /// Handles only the Enter key. It disables the serial box while a lookup runs, and the
        /// branch taken depends first on preloadNow, then on UsingLocalServer or on whether
        /// midListNow.host is LocalPC. Each branch that rejects the serial re-enables the box and
        /// gives it focus. The branches that start Writekey or call Onlinemode leave the box
        /// disabled here.
        /// </summary>
        private void SNText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // A new KeyInfo for each scan, so key strings from the previous serial cannot
                // carry over into this one's checkboxes or write.
                keyInfo = new KeyInfo();
                FocusMark = false;
                SNKeyDownEven(this.Handle);
                this.SetInitialStatus();
                // SN keeps the text as typed, untrimmed, and is used for the barcode check and the
                // messages. The database lookups below read SNText.Text.Trim() instead.
                SN = SNText.Text;
                // Disabling the box stops a second scan from starting while this lookup, and
                // perhaps a write thread, is still running.
                this.SNText.Enabled = false;
                // With BarcodeLimit on, the serial must have exactly BarcodeLength characters and
                // begin with BarcodeKeyword. For example, with length 12 and keyword "AB",
                // "AB0123456789" passes but "AB01" fails and "XB0123456789" fails.
                if (FunctionSettingNow.BarcodeLimit)
                {
                    if (SN.Length!= FunctionSettingNow.BarcodeLength || !SN.StartsWith(FunctionSettingNow.BarcodeKeyword))
                    {
                        MessageBox.Show(LResource.WrongBarcode + "\r\n" + SN); 
                        this.SNText.Enabled = true;
                        // This branch returns early, so it clears and re-enables the box itself
                        // instead of reaching the clear at the end of the handler.
                        this.SNText.Text = "";
                        return;
                    }
                }
                if (preloadNow)
                {
                    if (FunctionSettingNow.UsingLocalServer)
                    {
                        // keyInfo is cleared so the null check after the wait shows whether
                        // the server's answer carried keys. If not, the serial is reported as
                        // missing from the database.
                        keyInfo = null;
                        // Resetting the event before sending stops a signal left over from an
                        // earlier answer from releasing the wait below at once, before this
                        // serial's answer arrives.
                        serverAnswered.Reset();
                        // The request is the UTF-8 text "Code:" followed by the serial. BeginSend
                        // has no callback, so the send's completion is not observed here.
                        byte[] sendbyte = Encoding.UTF8.GetBytes("Code:" + SN);
                        socket.BeginSend(sendbyte, 0, sendbyte.Length, SocketFlags.None, null, null);
                        // This wait for ReceiveMessage to handle the answer runs on the UI thread,
                        // so the form does not respond until then, ten seconds at most.
                        serverAnswered.WaitOne(10000);
                        if (keyInfo != null)
                        {
                            // The local-server branch sets nine of the checkboxes and leaves
                            // WriteAttestation as it is. Each box is ticked only when its key
                            // string is non-empty and its status label does not read Skip.
                            this.WriteDID.Checked = (keyInfo.DID.Length > 0 && this.m_writedid.Text != LResource.Skip);
                            if (this.WriteDID.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB DeviceID=" + keyInfo.DID);
                            }
                            this.WriteMac.Checked = (keyInfo.Mac.Length > 0 && this.m_writemac.Text != LResource.Skip);
                            if (this.WriteMac.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Mac=" + keyInfo.Mac);
                            }
                            this.WriteHDCP.Checked = (keyInfo.HDCP.Length > 0 && this.m_writehdcp.Text != LResource.Skip);
                            if (this.WriteHDCP.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB HDCP=" + keyInfo.HDCP);
                            }
                            this.WriteHDCP22.Checked = (keyInfo.HDCP22.Length > 0 && this.m_writehdcp22.Text != LResource.Skip);
                            if (this.WriteHDCP22.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB HDCP22=" + keyInfo.HDCP22);
                            }
                            this.WriteWiDi.Checked = (keyInfo.WiDi.Length > 0 && this.m_writewidi.Text != LResource.Skip);
                            if (this.WriteWiDi.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB WiDi=" + keyInfo.WiDi);
                            }
                            this.WriteWidevine.Checked = (keyInfo.Widevine.Length > 0 && this.m_writewidevine.Text != LResource.Skip);
                            if (this.WriteWidevine.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Widevine=" + keyInfo.Widevine);
                            }
                            this.WriteESN.Checked = (keyInfo.ESN.Length > 0 && this.m_writeesn.Text != LResource.Skip);
                            if (this.WriteESN.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB ESN=" + keyInfo.ESN);
                            }
                            this.WriteCiplus.Checked = (keyInfo.CI_plus.Length > 0 && this.m_writeci.Text != LResource.Skip);
                            if (this.WriteCiplus.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Ci=" + keyInfo.CI_plus);
                            }
                            this.WriteMGK.Checked = (keyInfo.MGK.Length > 0 && this.m_writeMGK.Text != LResource.Skip);
                            if (this.WriteMGK.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB MGK=" + keyInfo.MGK);
                            }
                            // timer1 is started just before Writekey is launched. Writekey runs on
                            // a new thread so the form keeps pumping messages during the write. A
                            // Thread is a foreground thread by default, so the process does not
                            // exit while it is still running.
                            this.timer1.Start();
                            Thread dk = new Thread(Writekey);
                            dk.Start();
                        }
                        else
                        {
                            MessageBox.Show(LResource.FindNullSnInDB + SN); 
                            this.SNText.Enabled = true;
                            this.SNText.Focus();
                        }
                    }
                    else
                    {
                        Boolean copySN = false;
                        // Getkeys returns the keys as a JSON string, or an empty string when
                        // nothing is found. It also reports through copySN whether this serial is
                        // flagged as already written.
                        string KeyInfodata = SQLiteHelper.Getkeys(localDBNow, this.SNText.Text.Trim(), out copySN);
                        // A serial that was already written is refused only when NoDoublewrite is
                        // on; otherwise its keys are written again. The non-short-circuit &
                        // evaluates both bools, which gives the same result as && here.
                        if (FunctionSettingNow.NoDoublewrite & copySN)
                        {
                            MessageBox.Show(LResource.FindcopiedSN + SN);
                            this.SNText.Enabled = true;
                            this.SNText.Focus();
                        }
                        else if (KeyInfodata.Length > 0)
                        {
                            // The JSON must hold all ten properties as strings. A property with a
                            // JSON null would give a null string, and the Length checks below need
                            // a value.
                            JObject keydata = JObject.Parse(KeyInfodata);
                            keyInfo.DID = keydata["did"].Value<string>();
                            keyInfo.Mac = keydata["mac"].Value<string>();
                            keyInfo.HDCP = keydata["hdcp"].Value<string>();
                            keyInfo.HDCP22 = keydata["hdcp22"].Value<string>();
                            keyInfo.WiDi = keydata["widi"].Value<string>();
                            keyInfo.Widevine = keydata["widevine"].Value<string>();
                            keyInfo.ESN = keydata["esn"].Value<string>();
                            keyInfo.CI_plus = keydata["cikey"].Value<string>();
                            keyInfo.MGK = keydata["mgk"].Value<string>();
                            keyInfo.Attestation = keydata["attestation"].Value<string>();
                            // Unlike the local-server branch, this one also sets WriteAttestation,
                            // so ten boxes in all.
                            this.WriteDID.Checked = (keyInfo.DID.Length > 0 && this.m_writedid.Text != LResource.Skip);
                            if (this.WriteDID.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB DeviceID=" + keyInfo.DID);
                            }
                            this.WriteMac.Checked = (keyInfo.Mac.Length > 0 && this.m_writemac.Text != LResource.Skip);
                            if (this.WriteMac.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Mac=" + keyInfo.Mac);
                            }
                            this.WriteHDCP.Checked = (keyInfo.HDCP.Length > 0 && this.m_writehdcp.Text != LResource.Skip);
                            if (this.WriteHDCP.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB HDCP=" + keyInfo.HDCP);
                            }
                            this.WriteHDCP22.Checked = (keyInfo.HDCP22.Length > 0 && this.m_writehdcp22.Text != LResource.Skip);
                            if (this.WriteHDCP22.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB HDCP22=" + keyInfo.HDCP22);
                            }
                            this.WriteWiDi.Checked = (keyInfo.WiDi.Length > 0 && this.m_writewidi.Text != LResource.Skip);
                            if (this.WriteWiDi.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB WiDi=" + keyInfo.WiDi);
                            }
                            this.WriteWidevine.Checked = (keyInfo.Widevine.Length > 0 && this.m_writewidevine.Text != LResource.Skip);
                            if (this.WriteWidevine.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Widevine=" + keyInfo.Widevine);
                            }
                            this.WriteESN.Checked = (keyInfo.ESN.Length > 0 && this.m_writeesn.Text != LResource.Skip);
                            if (this.WriteESN.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB ESN=" + keyInfo.ESN);
                            }
                            this.WriteCiplus.Checked = (keyInfo.CI_plus.Length > 0 && this.m_writeci.Text != LResource.Skip);
                            if (this.WriteCiplus.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Ci=" + keyInfo.CI_plus);
                            }
                            this.WriteMGK.Checked = (keyInfo.MGK.Length > 0 && this.m_writeMGK.Text != LResource.Skip);
                            if (this.WriteMGK.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB MGK=" + keyInfo.MGK);
                            }
                            this.WriteAttestation.Checked = (keyInfo.Attestation.Length > 0 && this.m_writeattestation.Text != LResource.Skip);
                            if (this.WriteAttestation.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Attestation=" + keyInfo.Attestation);
                            }
                            // The write starts the same way as in the local-server branch: timer1
                            // first, then Writekey on its own thread.
                            this.timer1.Start();
                            Thread dl = new Thread(Writekey);
                            dl.Start();
                        }
                        else
                        {
                            MessageBox.Show(LResource.FindNullSnInDB + SN); 
                            this.SNText.Enabled = true;
                            this.SNText.Focus();
                        }
                    }
                }
                else
                {
                    // When the host is LocalPC, the local database is tried first, and a miss
                    // falls through to Onlinemode instead of showing an error.
                    if (midListNow.host == "LocalPC")
                    {
                        Boolean copySN = false;
                        string KeyInfodata = SQLiteHelper.Getkeys(localDBNow, this.SNText.Text.Trim(), out copySN);
                        // The duplicate check works as in the preloaded branch: it refuses the
                        // serial only when NoDoublewrite is on, and the box is re-enabled.
                        if (FunctionSettingNow.NoDoublewrite & copySN)
                        {
                            MessageBox.Show(LResource.FindcopiedSN + SN);
                            this.SNText.Enabled = true;
                            this.SNText.Focus();
                        }
                        else if (KeyInfodata.Length > 0)
                        {                            
                            // The ten properties are parsed into keyInfo and the checkboxes are
                            // set just as in the preloaded database branch.
                            JObject keydata = JObject.Parse(KeyInfodata);
                            keyInfo.DID = keydata["did"].Value<string>();
                            keyInfo.Mac = keydata["mac"].Value<string>();
                            keyInfo.HDCP = keydata["hdcp"].Value<string>();
                            keyInfo.HDCP22 = keydata["hdcp22"].Value<string>();
                            keyInfo.WiDi = keydata["widi"].Value<string>();
                            keyInfo.Widevine = keydata["widevine"].Value<string>();
                            keyInfo.ESN = keydata["esn"].Value<string>();
                            keyInfo.CI_plus = keydata["cikey"].Value<string>();
                            keyInfo.MGK = keydata["mgk"].Value<string>();
                            keyInfo.Attestation = keydata["attestation"].Value<string>();
                            this.WriteDID.Checked = (keyInfo.DID.Length > 0 && this.m_writedid.Text != LResource.Skip);
                            if (this.WriteDID.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB DeviceID=" + keyInfo.DID);
                            }
                            this.WriteMac.Checked = (keyInfo.Mac.Length > 0 && this.m_writemac.Text != LResource.Skip);
                            if (this.WriteMac.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Mac=" + keyInfo.Mac);
                            }
                            this.WriteHDCP.Checked = (keyInfo.HDCP.Length > 0 && this.m_writehdcp.Text != LResource.Skip);
                            if (this.WriteHDCP.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB HDCP=" + keyInfo.HDCP);
                            }
                            this.WriteHDCP22.Checked = (keyInfo.HDCP22.Length > 0 && this.m_writehdcp22.Text != LResource.Skip);
                            if (this.WriteHDCP22.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB HDCP22=" + keyInfo.HDCP22);
                            }
                            this.WriteWiDi.Checked = (keyInfo.WiDi.Length > 0 && this.m_writewidi.Text != LResource.Skip);
                            if (this.WriteWiDi.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB WiDi=" + keyInfo.WiDi);
                            }
                            this.WriteWidevine.Checked = (keyInfo.Widevine.Length > 0 && this.m_writewidevine.Text != LResource.Skip);
                            if (this.WriteWidevine.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Widevine=" + keyInfo.Widevine);
                            }
                            this.WriteESN.Checked = (keyInfo.ESN.Length > 0 && this.m_writeesn.Text != LResource.Skip);
                            if (this.WriteESN.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB ESN=" + keyInfo.ESN);
                            }
                            this.WriteCiplus.Checked = (keyInfo.CI_plus.Length > 0 && this.m_writeci.Text != LResource.Skip);
                            if (this.WriteCiplus.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Ci=" + keyInfo.CI_plus);
                            }
                            this.WriteMGK.Checked = (keyInfo.MGK.Length > 0 && this.m_writeMGK.Text != LResource.Skip);
                            if (this.WriteMGK.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB MGK=" + keyInfo.MGK);
                            }
                            this.WriteAttestation.Checked = (keyInfo.Attestation.Length > 0 && this.m_writeattestation.Text != LResource.Skip);
                            if (this.WriteAttestation.Checked)
                            {
                                Log.WriteGetKeyLog("\r\nLocal DB Attestation=" + keyInfo.Attestation);
                            }
                            // GetDBkeys records that this serial's keys came from the local
                            // database; the branch that calls Onlinemode sets it to false first.
                            GetDBkeys = true;
                            this.timer1.Start();
                            Thread dm = new Thread(Writekey);
                            dm.Start();
                        }
                        else
                        {
                            GetDBkeys = false;
                            // Onlinemode is reached on a local-database miss and whenever the host
                            // is not LocalPC.
                            Onlinemode();
                        }
                    }
                    else
                    {
                        Onlinemode();
                    }
                }
                // The box is cleared after every branch except the early barcode return. It is
                // cleared even while a write thread or the online step is still working, so it is
                // empty and ready for the next scan.
                this.SNText.Text = "";
            }
        }

        /// <summary>
        /// Works only when called off the UI thread; a call from the UI thread changes nothing. A
        /// label reading Skip also stays as it is, so skipped keys never turn to OK. Otherwise the
        /// label is posted to show OK on a light green background.
        /// </summary>
        public void SetsuccessStatus(Label label)
        {
            if (label.InvokeRequired)
            {
                if (label.Text != LResource.Skip)
                {
                    label.BeginInvoke(new Action(() =>
                    {
                        label.Text = "OK";
                        label.BackColor = Color.FromArgb(128, 255, 128);
                    }));
                }
            }
        }

        /// <summary>
        /// Like SetsuccessStatus, this does nothing on the UI thread. It has no Skip check, so a
        /// label reading Skip is still turned to NG on red.
        /// </summary>
        public void SetfailStatus(Label label)
        {
            if (label.InvokeRequired)
            {
                label.BeginInvoke(new Action(() =>
                {
                    label.Text = "NG";
                    label.BackColor = Color.Red;
                }));
            }
        }

        /// <summary>
        /// Works from either thread: off the UI thread the change is posted, on it the change is
        /// applied at once. The box is focused as well, so the next scan goes into it.
        /// </summary>
        public void EnableText(TextBox textBox)
        {
            if (textBox.InvokeRequired)
            {
                textBox.BeginInvoke(new Action(() =>
                {
                    textBox.Enabled = true;
                    textBox.Focus();
                }));
            }
            else
            {
                textBox.Enabled = true;
                textBox.Focus();
            }
        }
        /// <summary>
        /// Works from either thread, like EnableText, but only enables the button and does not
        /// focus it.
        /// </summary>
        public void EnableButton(Button button)
        {
            if (button.InvokeRequired)
            {
                button.BeginInvoke(new Action(() =>
                {
                    button.Enabled = true;
                }));
            }
            else
            {
                button.Enabled = true;
            }
        }

        /// <summary>
        /// Off the UI thread, the text and the colour are posted as two separate messages. The text
        /// goes through the form's BeginInvoke with str passed as the argument, and the colour goes
        /// through the label's. On the UI thread both are set at once.
        /// </summary>
        public void SetspecificText(Label label, String str, Color color)
        {
            if (label.InvokeRequired)
            {
                // The string is passed as the delegate's argument instead of being captured in the
                // lambda.
                this.BeginInvoke(new Action<string>(x =>
                {
                    label.Text = x;
                }), str);
                label.BeginInvoke(new Action(() =>
                {
                    label.BackColor = color;
                }));
            }
            else
            {
                label.Text = str;
                label.BackColor = color;
            }
        }

        /// <summary>
        /// Like SetsuccessStatus, this changes only the background colour and does nothing when
        /// called on the UI thread.
        /// </summary>
        public void SetcolorStatus(Label label,Color color)
        {
            if (label.InvokeRequired)
            {
                label.BeginInvoke(new Action(() =>
                {
                    label.BackColor = color;
                }));
            }
        }

        /// <summary>
        /// Closes the form only when called from another thread, by posting Close to the UI thread.
        /// A call from the UI thread leaves the form open.
        /// </summary>
        public void Closeform()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
            }
        }

        /// <summary>
        /// Works from either thread: off the UI thread the text is posted, on it the text is set at
        /// once.
        /// </summary>
        public void SetTextStatus(Label label,string txt)
        {
            if (label.InvokeRequired)
            {
                label.BeginInvoke(new Action(() =>
                {
                    label.Text = txt;
                }));
            }
            else
            {
                label.Text = txt;
            }
        }

        /// <summary>
        /// Sets the text and then applies a colour chosen by status: 0 turns the text green, 1
        /// turns the background red, and 2 turns the text red. Any other value, including the
        /// default -1, changes only the text. For example, status 1 leaves ForeColor unchanged. Off
        /// the UI thread, the text and the colour are posted as separate messages.
        /// </summary>
        public void SetKeyCountStatus(Label label, String str, int status = -1)
        {
            if (label.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(x =>
                {
                    label.Text = x;
                }), str);
                // The switch runs on the calling thread, and each case posts only its own colour
                // change to the label.
                switch (status)
                {
                    case 0:
                        label.BeginInvoke(new Action(() => { label.ForeColor = Color.Green; }));
                        break;
                    case 1:
                        label.BeginInvoke(new Action(() => { label.BackColor = Color.Red; }));
                        break;
                    case 2:
                        label.BeginInvoke(new Action(() => { label.ForeColor = Color.Red; }));
                        break;
                }
            }
            else
            {
                label.Text = str;
                // On the UI thread the same three status values are applied directly, with no
                // marshalling.
                switch (status)
                {
                    case 0:
                        label.ForeColor = Color.Green;
                        break;
                    case 1:
                        label.BackColor = Color.Red;
                        break;
                    case 2:
                        label.ForeColor = Color.Red;
                        break;
                }
            }
        }

        /// <summary>
        /// Works from either thread. Off the UI thread the value is posted through the form's
        /// BeginInvoke as the delegate's argument. Setting Checked this way raises the checkbox's
        /// usual change events on the UI thread.
        /// </summary>
        public void SetCheckboxStatus(CheckBox checkBox,bool status)
        {
            if (checkBox.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(x =>
                {
                    checkBox.Checked = x;
                }), status);
            }
            else
            {
                checkBox.Checked = status;
            }
        }
    }
}
