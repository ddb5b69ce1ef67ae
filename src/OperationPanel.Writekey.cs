/*
 * Runs one complete programming pass on a TV mainboard over the serial port TVPort. It switches
 * the board into factory mode, gets every selected key, writes and verifies each one, then applies
 * optional board settings and records the outcome. Keys come from reserved files on the local PC,
 * from the server through CommonMethod.GetKeys, or from whatever keyInfo already holds;
 * midListNow.host, preloadNow and GetDBkeys decide which. Every failing step shows a message and
 * jumps to the Done label, where bResult selects the final status, locally reserved keys are
 * unlocked and the form is reset. Several notes and text boxes on the form keep state between
 * passes, so the operator's answers in one pass change what later passes check.
 */
using CCWin;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Collections;
using SXLibrary;

namespace LorviNo
{
    public partial class OperationPanel  : CCWin.Skin_Color
    {  
        /// <summary>
        /// Runs the whole sequence synchronously. Every serial call waits on serialDelay, several
        /// steps sleep, and MessageBox dialogs stop the flow until the operator answers, so the
        /// calling thread is held for the entire pass. Form controls are updated only through
        /// helpers such as SetTextStatus, SetcolorStatus, SetspecificText, SetsuccessStatus and
        /// SetfailStatus.
        /// </summary>
        public void Writekey()
        {//写Key 函数          
            // These three lists are filled only in the LocalPC fetch branch. In every other branch
            // they stay empty, and DeleteLocalKeys and UnlockLocalKeys receive them empty.
            ArrayList keyFileNames = new ArrayList();
            ArrayList keyStreams = new ArrayList();
            ArrayList keyReaders = new ArrayList();
            // The delay is read once, so every SerialCMD call in this pass uses the same value. It
            // is passed as the last argument of each serial command below.
            int serialDelay = FunctionSettingNow.SerailDelay;
            // Every later log line for this pass is prefixed with SN as well, so the log can be
            // grouped by board.
            SXLibrary.Log.WriteInfoLog(SN + "   start testing");
            // bResult stays false until one of the final reporting branches sets it. Any goto Done
            // before that point leaves it false, and the Done block then marks the pass failed and
            // releases reserved local keys.
            bool bResult = false;
            // Collects the report as name=value& pairs in the order the steps succeed, for example
            // sn=X1&deviceid=...&mac=...&. Each key's pair is appended right after its write
            // succeeds and before its check and read-back, so a pair can be present for a key
            // whose verification fails later.
            string reportstring = "";
            // An SN that is null, empty or only whitespace adds no sn= pair. The reporting
            // branches at the end handle an empty SN separately.
            if (SN != null && SN.Trim().Length > 0)
            {
                reportstring += "sn=" + SN + "&";
            }
            // entered is set only when EnterFactory reports success. All key and settings work
            // sits in the else of the test that follows the retry loop.
            bool entered = false;
            
            // The port is opened only when it is not already open. Nothing in this method closes
            // it, so it stays open for the next pass.
            if (!TVPort.IsOpen)
            {
                try
                {
                    
                    TVPort.Open();
                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // This return leaves before the Done label. None of the status, unlock, timer
                    // or control resets there run for this call.
                    return;
                }
            }
            // These out buffers are shared by every serial exchange. Each SerialCMD call
            // overwrites recBuffer, so each comparison below reads the reply of the Get call just
            // before it. InfoPortRead is also reused as the error text that the key fetches
            // return.
            byte[] askReturnBuffer, recBuffer;
            string InfoPortRead = null;
            // The loop makes at most EnterFactoryRetry + 1 attempts. With a setting of 2 it tries
            // packSend 0, 1 and 2; the first is logged as the initial attempt and the rest as
            // retries. A negative setting makes no attempt at all, and the pass fails as if
            // factory mode was never entered.
            for (int packSend = 0; packSend <= FunctionSettingNow.EnterFactoryRetry; packSend++)
            {
                if(packSend == 0)
                {
                    SXLibrary.Log.WriteInfoLog("Enter factory...");
                }
                else
                {
                    SXLibrary.Log.WriteInfoLog("Retry enter factory " + packSend.ToString() + " ...");
                }
                // The first success breaks out of the loop. No pause is added between attempts
                // apart from the serialDelay given to the call.
                if (SerialCMD.EnterFactory(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                {
                    entered = true;
                    break;
                }
            }
            // When every attempt failed, control falls straight to Done with bResult false. The
            // key lists are still empty at this point, so the unlock call there has nothing to
            // release.
            if (!entered)
            {
                SXLibrary.Log.WriteErrorLog(SN + "   Enter factory fail");
                MessageBox.Show(LResource.EnterFactoryError);
            }
            else
            {
                // Chooses where the keys come from. Reserved local files are used only for the
                // LocalPC host when neither preload nor GetDBkeys mode is on. The else-if fetches
                // from the server for any other host. With preloadNow or GetDBkeys set, neither
                // branch runs, and the write phase uses the values already in keyInfo.
                if (midListNow.host == "LocalPC" && preloadNow == false && GetDBkeys == false)
                {
                    // Each of these receives the file identifier of one reserved key from its
                    // fetch. That identifier, not the key value, is what goes into keyFileNames.
                    string DIDguid = "";
                    string MACguid = "";
                    string HDCPguid = "";
                    string HDCP22guid = "";
                    string ESNguid = "";
                    string MGKguid = "";
                    string WiDiguid = "";
                    string Widevineguid = "";
                    string CImodelguid = "";
                    string Attestationguid = "";
                    //调用函数，读取本地key特定数量keys
                    #region keys
                    if (WriteDID.Checked)
                    {
                        //调用函数，读取本地DID
                        string DIDvalue;
                        FileStream tempfile;
                        StreamReader tempreader;
                        // DID is the only local key read as text, through GetLocalStringKeys with
                        // a StreamReader. The other nine local keys use GetLocalHexKeys with a
                        // BinaryReader. localmidList is passed by ref to every fetch, and the
                        // block after this region reads its host, clienttype, version and
                        // projectid.
                        if (GetLocalKeyCount.GetLocalStringKeys(orderNow, "DeviceID", FunctionSettingNow.LocalDidSize, out tempfile, out tempreader, out DIDvalue, out DIDguid, out InfoPortRead, errorDBNow,ref localmidList, SN))
                        {
                            // On success the value goes straight into keyInfo, which the write
                            // phase reads later. Nothing reaches the board until every selected
                            // fetch has succeeded.
                            keyInfo.DID = DIDvalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal DeviceID=" + keyInfo.DID);
                            // keyFileNames, keyStreams and keyReaders are parallel lists: entry
                            // i of each belongs to the same reserved local key. A key is added
                            // only when both the file and the reader came back, so all three
                            // lists always keep the same length. DeleteLocalKeys and
                            // UnlockLocalKeys get the three lists together.
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(DIDguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }

                        }
                        else
                        {
                            // A failed fetch stops the whole pass. Keys reserved earlier in this
                            // region are still in the three lists, so the Done block hands exactly
                            // those to UnlockLocalKeys.
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetDIDError + "\r\n" + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteMac.Checked)
                    {
                        // The trailing 1 in these names has no other meaning. They play the same
                        // role as the block-scoped temporaries in the other key blocks.
                        FileStream tempfile1;
                        BinaryReader tempreader1;
                        string Macvalue;
                        // The second argument is the key category passed to the local store, and
                        // LocalMacSize is the size setting sent with it. Every other local block
                        // pairs its own category name with its own Local...Size setting in the
                        // same way.
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "MAC", FunctionSettingNow.LocalMacSize, out tempfile1, out tempreader1, out Macvalue, out MACguid, out InfoPortRead, errorDBNow,ref localmidList, SN))
                        {
                            keyInfo.Mac = Macvalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal Mac=" + keyInfo.Mac);
                            if (tempfile1 != null && tempreader1 != null)
                            {
                                keyFileNames.Add(MACguid);
                                keyStreams.Add(tempfile1);
                                keyReaders.Add(tempreader1);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetMacError + "\r\n" + InfoPortRead);
                            goto Done;
                        }
                    }
                    // Each local hex fetch follows the same rules. A true result fills the keyInfo
                    // field and may return a file and reader to hold. A false result returns the
                    // reason in InfoPortRead, which is logged and shown before the jump to Done.
                    if (WriteHDCP.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;                       
                        string HDCPvalue;//Key值
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "HDCPKEY", FunctionSettingNow.LocalHdcpSize, out tempfile, out tempreader, out HDCPvalue, out HDCPguid, out InfoPortRead, errorDBNow,ref localmidList, SN))
                        {
                            keyInfo.HDCP = HDCPvalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal HDCP=" + keyInfo.HDCP);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(HDCPguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetHDCPError + InfoPortRead);
                            goto Done;
                        }
                    }
                    // HDCP22 is fetched under the category HDCPKEY22 and stored in keyInfo.HDCP22.
                    // Later it is written with its own SetHDCPKey22 command, separate from the
                    // HDCP key.
                    if (WriteHDCP22.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;                       
                        string HDCP22value;//Key值
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "HDCPKEY22", FunctionSettingNow.LocalHdcp22Size, out tempfile, out tempreader, out HDCP22value, out HDCP22guid, out InfoPortRead, errorDBNow,ref localmidList, SN))
                        {
                            keyInfo.HDCP22 = HDCP22value;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal HDCP22=" + keyInfo.HDCP22);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(HDCP22guid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetHDCP22Error + InfoPortRead);
                            goto Done;
                        }
                    }
                    // Locally this key's category is ESN, but the server path asks for
                    // NETFILX_ESN. The two paths use different category names to fill the same
                    // keyInfo.ESN field.
                    if (WriteESN.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;
                        string ESNvalue;
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "ESN", FunctionSettingNow.LocalEsnSize, out tempfile, out tempreader, out ESNvalue, out ESNguid, out InfoPortRead, errorDBNow, ref localmidList, SN))
                        {
                            keyInfo.ESN = ESNvalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal ESN=" + keyInfo.ESN);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(ESNguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetESNError + InfoPortRead);
                            goto Done;
                        }
                    }
                    // In this local branch MGK is fetched sixth, right after ESN, while the server
                    // branch and the write phase handle it last. Because nothing is written until
                    // all fetches succeed, this order only decides which fetch failure is reported
                    // first.
                    if (WriteMGK.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;
                        string MGKvalue;
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "MGK", FunctionSettingNow.LocalMGKSize, out tempfile, out tempreader, out MGKvalue, out MGKguid, out InfoPortRead, errorDBNow,ref localmidList, SN))
                        {
                            keyInfo.MGK = MGKvalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal MGK=" + keyInfo.MGK);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(MGKguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetMGKError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteWiDi.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;
                        string WiDivalue;
                        // The WiDi category name is the same string on the local and server paths.
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "WiDi", FunctionSettingNow.LocalWidiSize, out tempfile, out tempreader, out WiDivalue, out WiDiguid, out InfoPortRead, errorDBNow, ref localmidList, SN))
                        {
                            keyInfo.WiDi = WiDivalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal WiDi=" + keyInfo.WiDi);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(WiDiguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetWiDiError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteWidevine.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;
                        string Widevinevalue;
                        // The local category is Widevine, while the server path uses Widevine_KEY
                        // for the same keyInfo.Widevine field.
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "Widevine", FunctionSettingNow.LocalWidevineSize, out tempfile, out tempreader, out Widevinevalue, out Widevineguid, out InfoPortRead, errorDBNow, ref localmidList, SN))
                        {
                            keyInfo.Widevine = Widevinevalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal Widevine=" + keyInfo.Widevine);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(Widevineguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetWidevineError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteCiplus.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;
                        string Cimodelvalue;
                        // The local category CIKEY and the server category CI_PLUS_KEY both fill
                        // keyInfo.CI_plus, which the write phase sends with SetCiKey.
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "CIKEY", FunctionSettingNow.LocalCiSize, out tempfile, out tempreader, out Cimodelvalue, out CImodelguid, out InfoPortRead, errorDBNow, ref localmidList, SN))
                        {
                            keyInfo.CI_plus = Cimodelvalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal CI_plus=" + keyInfo.CI_plus);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(CImodelguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetCiError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteAttestation.Checked)
                    {
                        FileStream tempfile;
                        BinaryReader tempreader;
                        string Attestationvalue;
                        // The local fetch sets only keyInfo.Attestation. AttestationMD5, which the
                        // write phase puts into the report, is assigned in this method only by the
                        // server fetch.
                        if (GetLocalKeyCount.GetLocalHexKeys(orderNow, "Attestation", FunctionSettingNow.LocalAttestationSize, out tempfile, out tempreader, out Attestationvalue, out Attestationguid, out InfoPortRead, errorDBNow, ref localmidList, SN))
                        {
                            keyInfo.Attestation = Attestationvalue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nLocal attestation=" + keyInfo.Attestation);
                            if (tempfile != null && tempreader != null)
                            {
                                keyFileNames.Add(Attestationguid);
                                keyStreams.Add(tempfile);
                                keyReaders.Add(tempreader);
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(InfoPortRead);
                            MessageBox.Show(LResource.GetAttestationError + InfoPortRead);
                            goto Done;
                        }
                    }
                    #endregion
                    // This block runs after all local fetches succeeded and uses what they placed
                    // in localmidList. Each box is filled only while it is still empty, so a value
                    // already on the form is kept. Later steps read these boxes: SVText in the
                    // software version check, ProjectIDText in the project ID write and
                    // ClientTypeText in the client type check.
                    if (localmidList.host != null)
                    {
                        if (ClientTypeText.Text.Length == 0)
                        {
                            SetTextStatus(ClientTypeText, localmidList.clienttype);
                        }
                        if (SVText.Text.Length == 0)
                        {
                            SetTextStatus(SVText, localmidList.version);
                        }
                        if (ProjectIDText.Text.Length == 0)
                        {
                            SetTextStatus(ProjectIDText, localmidList.projectid);
                        }                        
                    }
                }
                else if (preloadNow == false && GetDBkeys == false)
                {
                    #region keys
                    // On the server path, CommonMethod.GetKeys asks midListNow.host for one key by
                    // category, passing SN, a key type string, errorDBNow and orderNow. SSOID is
                    // an extra out value that only the Attestation block keeps. A false result
                    // shows InfoPortRead and ends the pass; no file is reserved on this path, so
                    // nothing needs unlocking.
                    if (WriteDID.Checked)
                    {
                        string SSOID;
                        // The DID fetch passes a fixed literal as its key type. Every other server
                        // fetch reads its type from midListNow.keytype under its own category
                        // name.
                        if (CommonMethod.GetKeys(midListNow.host, "DeviceID", SN, "devicetype=tcl_unknown_model", errorDBNow, out string DeviceIDValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.DID = DeviceIDValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nDeviceID=" + keyInfo.DID);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetDIDError + "\r\n" + InfoPortRead);
                            goto Done;
                        }

                    }
                    if (WriteMac.Checked)
                    {
                        string SSOID;
                        // midListNow.keytype is looked up with the same string used as the
                        // category, here MAC. The key type sent for each key is therefore whatever
                        // the order's mid list holds under that name.
                        if (CommonMethod.GetKeys(midListNow.host, "MAC", SN, midListNow.keytype["MAC"], errorDBNow, out string MACValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.Mac = MACValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nMac=" + keyInfo.Mac);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetMacError + "\r\n" + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteHDCP.Checked)
                    {
                        string SSOID;
                        if (CommonMethod.GetKeys(midListNow.host, "HDCP_KEY", SN, midListNow.keytype["HDCP_KEY"], errorDBNow, out string HDCPKEYValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.HDCP = HDCPKEYValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nHDCP=" + keyInfo.HDCP);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetHDCPError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteHDCP22.Checked)
                    {
                        string SSOID;
                        if (CommonMethod.GetKeys(midListNow.host, "HDCP2.2_KEY", SN, midListNow.keytype["HDCP2.2_KEY"], errorDBNow, out string HDCP22KEYValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.HDCP22 = HDCP22KEYValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nHDCP22=" + keyInfo.HDCP22);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetHDCP22Error + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteESN.Checked)
                    {
                        string SSOID;
                        // The category string is spelled NETFILX_ESN, and the report pair later is
                        // netfilxesn. Both strings are sent exactly as written.
                        if (CommonMethod.GetKeys(midListNow.host, "NETFILX_ESN", SN, midListNow.keytype["NETFILX_ESN"], errorDBNow, out string ESNValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.ESN = ESNValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nESN=" + keyInfo.ESN);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetESNError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteWiDi.Checked)
                    {
                        string SSOID;
                        if (CommonMethod.GetKeys(midListNow.host, "WiDi", SN, midListNow.keytype["WiDi"], errorDBNow, out string WiDiKEYValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.WiDi = WiDiKEYValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nWiDi=" + keyInfo.WiDi);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetWiDiError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteWidevine.Checked)
                    {
                        string SSOID;
                        if (CommonMethod.GetKeys(midListNow.host, "Widevine_KEY", SN, midListNow.keytype["Widevine_KEY"], errorDBNow, out string WidevineKEYValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.Widevine = WidevineKEYValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nWidevine=" + keyInfo.Widevine);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetWidevineError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteCiplus.Checked)
                    {
                        string SSOID;
                        if (CommonMethod.GetKeys(midListNow.host, "CI_PLUS_KEY", SN, midListNow.keytype["CI_PLUS_KEY"], errorDBNow, out string CIKEYValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.CI_plus = CIKEYValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nCI_plus=" + keyInfo.CI_plus);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetCiError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteAttestation.Checked)
                    {
                        string SSOID;
                        // Attestation is the only server key whose SSOID out value is kept. It
                        // becomes keyInfo.AttestationMD5, and only that value is logged here and
                        // reported later, not the key text.
                        if (CommonMethod.GetKeys(midListNow.host, "Attestation_key", SN, midListNow.keytype["Attestation_key"], errorDBNow, out string ATTESTATIONKEYValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.Attestation = ATTESTATIONKEYValue;
                            keyInfo.AttestationMD5 = SSOID;
                            SXLibrary.Log.WriteGetKeyLog("\r\nAttestationMD5=" + keyInfo.AttestationMD5);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetAttestationError + InfoPortRead);
                            goto Done;
                        }
                    }
                    if (WriteMGK.Checked)
                    {
                        string SSOID;
                        // MGK is the last server fetch. Any failure before this line ends the pass
                        // before the board is touched.
                        if (CommonMethod.GetKeys(midListNow.host, "MGK_KEY", SN, midListNow.keytype["MGK_KEY"], errorDBNow, out string MGKKEYValue, out InfoPortRead, orderNow, out SSOID))
                        {
                            keyInfo.MGK = MGKKEYValue;
                            SXLibrary.Log.WriteGetKeyLog("\r\nMGK=" + keyInfo.MGK);
                        }
                        else
                        {
                            MessageBox.Show(LResource.GetMGKError + InfoPortRead);
                            goto Done;
                        }
                    }
                    #endregion
                }
                // The software version check runs unless SoftwareVersionNote already reads
                // SkipChecking. Choosing OK on a mismatch sets that text, so later passes on this
                // form skip the check until the note is changed. Choosing Cancel shows the board's
                // version in red and ends the pass.
                if (SoftwareVersionNote.Text != LResource.SkipChecking)
                {
                    //调用函数，读取软件版本
                    SXLibrary.Log.WriteInfoLog("Check software version...\r\n");
                    // This check runs after the keys are fetched but before anything is written.
                    // If the operator cancels on a mismatch, the board's keys are left untouched
                    // and reserved local keys are unlocked in Done.
                    if (SerialCMD.GetSoftVersion(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        // The reply is decoded as ASCII and compared with SVText as an exact
                        // string. Any extra or differing byte in the reply counts as a mismatch.
                        string software_version = Encoding.ASCII.GetString(recBuffer);
                        if (software_version != SVText.Text)
                        {
                            MessageBoxButtons messButton = MessageBoxButtons.OKCancel;
                            if (MessageBox.Show(LResource.MainboardFV + software_version + LResource.differentfromserver + SVText.Text + "\r\n" + LResource.SkipFVChecking, LResource.Error, messButton) == System.Windows.Forms.DialogResult.OK)
                            {
                                SetspecificText(SoftwareVersionNote, LResource.SkipChecking, Color.Yellow);
                                SetcolorStatus(SVText, Color.Yellow);
                            }
                            else
                            {
                                SetspecificText(SoftwareVersionNote, software_version, Color.Red);
                                SetcolorStatus(SVText, Color.Red);
                                goto Done;
                            }
                        }
                        else
                        {
                            // The light green used here, ARGB 128, 255, 128, is the colour every
                            // passed setting check in this method uses.
                            SetcolorStatus(SVText, Color.FromArgb(128, 255, 128));
                        }
                    }
                    else
                    {
                        SXLibrary.Log.WriteErrorLog(SN + "   Read software version fail");
                        MessageBox.Show(LResource.ReadSVError);
                        goto Done;
                    }
                }
                // This starts the write phase. Each selected key follows the same steps: validate
                // the text with CommonMethod.IsNumberAndWord, convert it to bytes, write it with a
                // Set command, run the matching Check command when its writeCheckNow flag is on,
                // then read it back and compare when its readCheckNow flag is on. The m_write,
                // m_check and m_read indicators show each step, and the first failure jumps to
                // Done.
                if (WriteDID.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.DID))
                    {
                        SXLibrary.Log.WriteErrorLog("DID format error!\r\n" + keyInfo.DID);
                        MessageBox.Show(LResource.DIDFormatError + "\r\n" + keyInfo.DID);
                        goto Done;
                    }
                    // DID is sent as the ASCII bytes of its text, so AB12 becomes the four bytes
                    // 0x41 0x42 0x31 0x32. Every other key is decoded from hex by
                    // SerialInit.HexToByte instead.
                    byte[] deviceidbyte = Encoding.ASCII.GetBytes(keyInfo.DID);
                    SXLibrary.Log.WriteInfoLog("Write DID...");
                    if (SerialCMD.SetDeviceID(TVPort, deviceidbyte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writedid);
                        reportstring += "deviceid=" + keyInfo.DID + "&";
                        SXLibrary.Log.WriteInfoLog("Check DID...");
                        // When DIDCheckcheck is off, the && skips CheckDeviceId and the else still
                        // marks m_checkdid as a success. The indicator turns green even though no
                        // check command was sent.
                        if (writeCheckNow.DIDCheckcheck && !SerialCMD.CheckDeviceId(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkdid);
                            SXLibrary.Log.WriteErrorLog(SN + "   check DID fail");
                            MessageBox.Show(LResource.CheckDIDError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkdid);
                        }
                        SXLibrary.Log.WriteInfoLog("Read DID...");
                        // The read-back is split into two branches. The first fails only when the
                        // flag is on and GetDeviceId itself fails; the else-if then compares the
                        // returned bytes with deviceidbyte. With the flag off, neither branch runs
                        // and m_readdid keeps its previous state.
                        if (readCheckNow.DIDReadcheck && !SerialCMD.GetDeviceId(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readdid);
                            SXLibrary.Log.WriteErrorLog(SN + "   read DID fail");
                            MessageBox.Show(LResource.ReadDIDError);
                            goto Done;
                        }
                        else if (readCheckNow.DIDReadcheck)
                        {
                            // SerialInit.BytesCompare_Base64 decides whether the read-back matches
                            // what was written. A false result is reported as a contrast error,
                            // which is separate from the read failure above.
                            if (SerialInit.BytesCompare_Base64(recBuffer, deviceidbyte))
                            {
                                SetsuccessStatus(m_readdid);
                            }
                            else
                            {
                                SetfailStatus(m_readdid);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast DID fail");
                                MessageBox.Show(LResource.ContrastDIDError);
                                goto Done;
                            }
                        }
                    }
                    else
                    {
                        SetfailStatus(m_writedid);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write DID fail");
                        MessageBox.Show(LResource.SetDIDError);
                        goto Done;
                    }
                }
                if (WriteMac.Checked)
                {
                    // Dashes are removed before validation and hex decoding, so AA-BB-CC-DD-EE-FF
                    // becomes AABBCCDDEEFF. The report below still uses keyInfo.Mac with its
                    // dashes, while the read-back is compared with the decoded bytes.
                    string macResult = keyInfo.Mac.Replace("-", "");
                    if (!CommonMethod.IsNumberAndWord(macResult))
                    {
                        SXLibrary.Log.WriteErrorLog("Mac format error!\r\n" + macResult);
                        MessageBox.Show(LResource.MacFormatError + "\r\n" + macResult);
                        goto Done;
                    }
                    byte[] macResultbyte = SerialInit.HexToByte(macResult);
                    SXLibrary.Log.WriteInfoLog("Write Mac...");
                    if (SerialCMD.SetMAC(TVPort, macResultbyte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writemac);
                        reportstring += "mac=" + keyInfo.Mac + "&";
                        SXLibrary.Log.WriteInfoLog("Check Mac...");
                        // Mac uses MacCheckcheck and MacReadcheck. As in the DID block, turning
                        // the check flag off still paints m_checkmac green through the else.
                        if (writeCheckNow.MacCheckcheck && !SerialCMD.CheckMAC(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkmac);
                            SXLibrary.Log.WriteErrorLog(SN + "   check Mac fail");
                            MessageBox.Show(LResource.CheckMacError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkmac);
                        }
                        SXLibrary.Log.WriteInfoLog("Read Mac...");
                        if (readCheckNow.MacReadcheck && !SerialCMD.GetMAC(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readmac);
                            SXLibrary.Log.WriteErrorLog(SN + "   read Mac fail");
                            MessageBox.Show(LResource.ReadMacError);
                            goto Done;
                        }
                        else if(readCheckNow.MacReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, macResultbyte))
                            {
                                SetsuccessStatus(m_readmac);
                            }
                            else
                            {
                                SetfailStatus(m_readmac);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast Mac fail");
                                MessageBox.Show(LResource.ContrastMacError);
                                goto Done;
                            }                                    
                        }                      
                    }
                    else
                    {
                        SetfailStatus(m_writemac);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write Mac fail");
                        MessageBox.Show(LResource.WriteMacError);
                        goto Done;
                    }
                }
                if (WriteHDCP.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.HDCP))
                    {
                        SXLibrary.Log.WriteErrorLog("HDCP format error!\r\n" + keyInfo.HDCP);
                        MessageBox.Show(LResource.HDCPFormatError + "\r\n" + keyInfo.HDCP);
                        goto Done;
                    }
                    // hdcpKeyByte holds the hex-decoded key. The same array is written and then
                    // used as the reference for the read-back comparison.
                    byte[] hdcpKeyByte = SerialInit.HexToByte(keyInfo.HDCP);
                    SXLibrary.Log.WriteInfoLog("Write HDCP...");
                    if (SerialCMD.SetHDCPKey(TVPort, hdcpKeyByte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writehdcp);
                        // The report carries the full key text under hdcpkey, and the HDCP22 block
                        // below uses hdcpkey2.
                        reportstring += "hdcpkey=" + keyInfo.HDCP + "&";
                        SXLibrary.Log.WriteInfoLog("Check HDCP...");
                        if (writeCheckNow.HDCPCheckcheck && !SerialCMD.CheckHDCP(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkhdcp);
                            SXLibrary.Log.WriteErrorLog(SN + "   check HDCP fail");
                            MessageBox.Show(LResource.CheckHDCPError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkhdcp);
                        }
                        SXLibrary.Log.WriteInfoLog("Read HDCP...");
                        if (readCheckNow.HDCPReadcheck && !SerialCMD.GetHDCPKey(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readhdcp);
                            SXLibrary.Log.WriteErrorLog(SN + "   read HDCP fail");
                            MessageBox.Show(LResource.ReadHDCPError);
                            goto Done;
                        }
                        else if (readCheckNow.HDCPReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, hdcpKeyByte))
                            {
                                SetsuccessStatus(m_readhdcp);
                            }
                            else
                            {
                                SetfailStatus(m_readhdcp);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast HDCP fail");
                                MessageBox.Show(LResource.ContrastHDCPError);
                                goto Done;
                            }  
                        }                      
                    }
                    else
                    {
                        SetfailStatus(m_writehdcp);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write HDCP fail");
                        MessageBox.Show(LResource.WriteHDCPError);
                        goto Done;
                    }
                }
                if (WriteHDCP22.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.HDCP22))
                    {
                        SXLibrary.Log.WriteErrorLog("HDCP22 format error!\r\n" + keyInfo.HDCP22);
                        MessageBox.Show(LResource.HDCP22FormatError + "\r\n" + keyInfo.HDCP22);
                        goto Done;
                    }
                    // The HDCP22 block reuses the name hdcpKeyByte in its own block scope. It is
                    // written with SetHDCPKey22 and verified with CheckHDCP22 and GetHDCPKey22,
                    // separate from the first HDCP commands.
                    byte[] hdcpKeyByte = SerialInit.HexToByte(keyInfo.HDCP22);
                    SXLibrary.Log.WriteInfoLog("Write HDCP22...");
                    if (SerialCMD.SetHDCPKey22(TVPort, hdcpKeyByte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writehdcp22);
                        reportstring += "hdcpkey2=" + keyInfo.HDCP22 + "&";
                        SXLibrary.Log.WriteInfoLog("Check HDCP22...");
                        if (writeCheckNow.HDCP22Checkcheck && !SerialCMD.CheckHDCP22(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkhdcp22);
                            SXLibrary.Log.WriteErrorLog(SN + "   check HDCP22 fail");
                            MessageBox.Show(LResource.CheckHDCP22Error);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkhdcp22);
                        }
                        SXLibrary.Log.WriteInfoLog("Read HDCP22...");
                        if (readCheckNow.HDCP22Readcheck && !SerialCMD.GetHDCPKey22(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readhdcp22);
                            SXLibrary.Log.WriteErrorLog(SN + "   read HDCP22 fail");
                            MessageBox.Show(LResource.ReadHDCP22Error);
                            goto Done;
                        }
                        else if(readCheckNow.HDCP22Readcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, hdcpKeyByte))
                            {
                                SetsuccessStatus(m_readhdcp22);
                            }
                            else
                            {
                                SetfailStatus(m_readhdcp22);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast HDCP22 fail");
                                MessageBox.Show(LResource.ContrastHDCP22Error);
                                goto Done;
                            }                            
                        }                        
                    }
                    else
                    {
                        SetfailStatus(m_writehdcp22);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write HDCP22 fail");
                        MessageBox.Show(LResource.WriteHDCP22Error);
                        goto Done;
                    }
                }
                if (WriteESN.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.ESN))
                    {
                        SXLibrary.Log.WriteErrorLog("ESN format error!\r\n" + keyInfo.ESN);
                        MessageBox.Show(LResource.ESNFormatError + "\r\n" + keyInfo.ESN);
                        goto Done;
                    }
                    byte[] esnbyte = SerialInit.HexToByte(keyInfo.ESN);
                    SXLibrary.Log.WriteInfoLog("Write ESN...");
                    if (SerialCMD.SetNetflixESN(TVPort, esnbyte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writeesn);
                        // The report name netfilxesn keeps the same spelling as the server
                        // category used in the fetch.
                        reportstring += "netfilxesn=" + keyInfo.ESN + "&";
                        SXLibrary.Log.WriteInfoLog("Check ESN...");
                        if (writeCheckNow.ESNCheckcheck && !SerialCMD.CheckNetflixESN(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkesn);
                            SXLibrary.Log.WriteErrorLog(SN + "   check ESN fail");
                            MessageBox.Show(LResource.CheckESNError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkesn);
                        }
                        SXLibrary.Log.WriteInfoLog("Read ESN...");
                        if (readCheckNow.ESNReadcheck && !SerialCMD.GetNetflixESN(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readesn);
                            SXLibrary.Log.WriteErrorLog(SN + "   read ESN fail");
                            MessageBox.Show(LResource.ReadESNError);
                            goto Done;
                        }
                        else if(readCheckNow.ESNReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, esnbyte))
                            {
                                SetsuccessStatus(m_readesn);
                            }
                            else
                            {
                                SetfailStatus(m_readesn);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast ESN fail");
                                MessageBox.Show(LResource.ContrastESNError);
                                goto Done;
                            }                            
                        }                        
                    }
                    else
                    {
                        SetfailStatus(m_writeesn);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write ESN fail");
                        MessageBox.Show(LResource.WriteESNError);
                        goto Done;
                    }
                }
                if (WriteWiDi.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.WiDi))
                    {
                        SXLibrary.Log.WriteErrorLog("WiDi format error!\r\n" + keyInfo.WiDi);
                        MessageBox.Show(LResource.WiDiFormatError + "\r\n" + keyInfo.WiDi);
                        goto Done;
                    }
                    // WiDi goes through the same write, check and read order, with the indicators
                    // m_writewidi, m_checkwidi and m_readwidi and the flags WiDiCheckcheck and
                    // WiDiReadcheck.
                    byte[] widibyte = SerialInit.HexToByte(keyInfo.WiDi);
                    SXLibrary.Log.WriteInfoLog("Write WiDi...");
                    if (SerialCMD.SetWidi(TVPort, widibyte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writewidi);
                        reportstring += "widi=" + keyInfo.WiDi + "&";
                        SXLibrary.Log.WriteInfoLog("Check WiDi...");
                        if (writeCheckNow.WiDiCheckcheck && !SerialCMD.CheckWidi(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkwidi);
                            SXLibrary.Log.WriteErrorLog(SN + "   check WiDi fail");
                            MessageBox.Show(LResource.CheckWiDiError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkwidi);
                        }
                        SXLibrary.Log.WriteInfoLog("Read WiDi...");
                        if (readCheckNow.WiDiReadcheck && !SerialCMD.GetWidi(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readwidi);
                            SXLibrary.Log.WriteErrorLog(SN + "   read WiDi fail");
                            MessageBox.Show(LResource.ReadWiDiError);
                            goto Done;
                        }
                        else if(readCheckNow.WiDiReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, widibyte))
                            {
                                SetsuccessStatus(m_readwidi);
                            }
                            else
                            {
                                SetfailStatus(m_readwidi);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast WiDi fail");
                                MessageBox.Show(LResource.ContrastWiDiError);
                                goto Done;
                            }
                        }                        
                    }
                    else
                    {
                        SetfailStatus(m_writewidi);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write WiDi fail");
                        MessageBox.Show(LResource.WriteWiDiError);
                        goto Done;
                    }
                }
                if (WriteWidevine.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.Widevine))
                    {
                        SXLibrary.Log.WriteErrorLog("Widevine format error!\r\n" + keyInfo.Widevine);
                        MessageBox.Show(LResource.WidevineFormatError + "\r\n" + keyInfo.Widevine);
                        goto Done;
                    }
                    // Widevine uses SetWidevine, CheckWidevine and GetWidevine, and its report
                    // name is widevine.
                    byte[] widevinebyte = SerialInit.HexToByte(keyInfo.Widevine);
                    SXLibrary.Log.WriteInfoLog("Write Widevine...");
                    if (SerialCMD.SetWidevine(TVPort, widevinebyte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writewidevine);
                        reportstring += "widevine=" + keyInfo.Widevine + "&";
                        SXLibrary.Log.WriteInfoLog("Check Widevine...");
                        if (writeCheckNow.WidevineCheckcheck && !SerialCMD.CheckWidevine(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkwidevine);
                            SXLibrary.Log.WriteErrorLog(SN + "   check Widevine fail");
                            MessageBox.Show(LResource.CheckWidevineError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkwidevine);
                        }
                        SXLibrary.Log.WriteInfoLog("Read Widevine...");
                        if (readCheckNow.WidevineReadcheck && !SerialCMD.GetWidevine(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readwidevine);
                            SXLibrary.Log.WriteErrorLog(SN + "   read Widevine fail");
                            MessageBox.Show(LResource.ReadWidevineError);
                            goto Done;
                        }
                        else if(readCheckNow.WidevineReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, widevinebyte))
                            {
                                SetsuccessStatus(m_readwidevine);
                            }
                            else
                            {
                                SetfailStatus(m_readwidevine);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast Widevine fail");
                                MessageBox.Show(LResource.ContrastWidevineError);
                                goto Done;
                            }                            
                        }                        
                    }
                    else
                    {
                        SetfailStatus(m_writewidevine);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write Widevine fail");
                        MessageBox.Show(LResource.WriteWidevineError);
                        goto Done;
                    }
                }
                if (WriteCiplus.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.CI_plus))
                    {
                        SXLibrary.Log.WriteErrorLog("CI_plus format error!\r\n" + keyInfo.CI_plus);
                        MessageBox.Show(LResource.CI_plusFormatError + "\r\n" + keyInfo.CI_plus);
                        goto Done;
                    }
                    // keyInfo.CI_plus is decoded and written with SetCiKey. The check and read
                    // commands are CheckCikey and GetCiKey, and the report name is cikey.
                    byte[] cibyte = SerialInit.HexToByte(keyInfo.CI_plus);
                    SXLibrary.Log.WriteInfoLog("Write CI plus...");
                    if (SerialCMD.SetCiKey(TVPort, cibyte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writeci);
                        reportstring += "cikey=" + keyInfo.CI_plus + "&";
                        SXLibrary.Log.WriteInfoLog("Check CI plus...");
                        if (writeCheckNow.CI_plusCheckcheck && !SerialCMD.CheckCikey(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkci);
                            SXLibrary.Log.WriteErrorLog(SN + "   check CI plus fail");
                            MessageBox.Show(LResource.CheckCIError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkci);
                        }
                        SXLibrary.Log.WriteInfoLog("Read CI plus...");
                        if (readCheckNow.CI_plusReadcheck && !SerialCMD.GetCiKey(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readci);
                            SXLibrary.Log.WriteErrorLog(SN + "   read CI plus fail");
                            MessageBox.Show(LResource.ReadCIError);
                            goto Done;
                        }
                        else if(readCheckNow.CI_plusReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, cibyte))
                            {
                                SetsuccessStatus(m_readci);
                            }
                            else
                            {
                                SetfailStatus(m_readci);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast CI plus fail");
                                MessageBox.Show(LResource.ContrastCIError);
                                goto Done;
                            }                            
                        }                        
                    }
                    else
                    {
                        SetfailStatus(m_writeci);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write CI plus fail");
                        MessageBox.Show(LResource.WriteCIError);
                        goto Done;
                    }
                }
                // In the write phase Attestation comes before MGK, which is the reverse of the
                // local fetch order.
                if (WriteAttestation.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.Attestation))
                    {
                        SXLibrary.Log.WriteErrorLog("Attestation key format error!\r\n" + keyInfo.Attestation);
                        MessageBox.Show(LResource.AttestationFormatError + "\r\n" + keyInfo.Attestation);
                        goto Done;
                    }
                    byte[] Attestationkey = SerialInit.HexToByte(keyInfo.Attestation);
                    SXLibrary.Log.WriteInfoLog("Write Attestation key...");
                    if (SerialCMD.SetAttestationKey(TVPort, Attestationkey, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writeattestation);
                        // Only AttestationMD5 goes into the report, never the key text. On the
                        // local path this method does not assign AttestationMD5, so the report
                        // carries whatever keyInfo already held.
                        reportstring += "attestationmd5=" + keyInfo.AttestationMD5 + "&";
                        SXLibrary.Log.WriteInfoLog("Check Attestation key...");
                        if (writeCheckNow.AttestationCheckcheck && !SerialCMD.CheckAttestationKey(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkattestation);
                            SXLibrary.Log.WriteErrorLog(SN + "   check Attestation key fail");
                            MessageBox.Show(LResource.CheckAttestationError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkattestation);
                        }
                        SXLibrary.Log.WriteInfoLog("Read Attestation key...");
                        if (readCheckNow.AttestationReadcheck && !SerialCMD.GetAttestationKey(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readattestation);
                            SXLibrary.Log.WriteErrorLog(SN + "   read Attestation key fail");
                            MessageBox.Show(LResource.ReadAttestationError);
                            goto Done;
                        }
                        else if(readCheckNow.AttestationReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, Attestationkey))
                            {
                                SetsuccessStatus(m_readattestation);
                            }
                            else
                            {
                                SetfailStatus(m_readattestation);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast Attestation key fail");
                                MessageBox.Show(LResource.ContrastAttestationError);
                                goto Done;
                            }                                
                        }                       
                    }
                    else
                    {
                        SetfailStatus(m_writeattestation);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write Attestation key fail");
                        MessageBox.Show(LResource.WriteAttestationError);
                        goto Done;
                    }
                }
                // MGK is the last key written. Reaching the settings below means every selected
                // key passed its write and whichever checks were enabled.
                if (WriteMGK.Checked)
                {
                    if (!CommonMethod.IsNumberAndWord(keyInfo.MGK))
                    {
                        SXLibrary.Log.WriteErrorLog("MGK format error!\r\n" + keyInfo.MGK);
                        MessageBox.Show(LResource.MGKFormatError + "\r\n" + keyInfo.MGK);
                        goto Done;
                    }
                    byte[] mgkbyte = SerialInit.HexToByte(keyInfo.MGK);
                    SXLibrary.Log.WriteInfoLog("Write MGK...");
                    if (SerialCMD.SetMGKKey(TVPort, mgkbyte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SetsuccessStatus(m_writeMGK);
                        reportstring += "mgk=" + keyInfo.MGK + "&";
                        SXLibrary.Log.WriteInfoLog("Check MGK...");
                        if (writeCheckNow.MGKCheckcheck && !SerialCMD.CheckMGKkey(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_checkMGK);
                            SXLibrary.Log.WriteErrorLog(SN + "   check MGK fail");
                            MessageBox.Show(LResource.CheckMGKError);
                            goto Done;
                        }
                        else
                        {
                            SetsuccessStatus(m_checkMGK);
                        }
                        SXLibrary.Log.WriteInfoLog("Read MGK...");
                        if (readCheckNow.MGKReadcheck && !SerialCMD.GetMGKKey(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SetfailStatus(m_readMGK);
                            SXLibrary.Log.WriteErrorLog(SN + "   read MGK fail");
                            MessageBox.Show(LResource.ReadMGKError);
                            goto Done;
                        }
                        else if(readCheckNow.MGKReadcheck)
                        {
                            if (SerialInit.BytesCompare_Base64(recBuffer, mgkbyte))
                            {
                                SetsuccessStatus(m_readMGK);
                            }
                            else
                            {
                                SetfailStatus(m_readMGK);
                                SXLibrary.Log.WriteErrorLog(SN + "   contrast MGK fail");
                                MessageBox.Show(LResource.ContrastMGKError);
                                goto Done;
                            }                                
                        }                        
                    }
                    else
                    {
                        SetfailStatus(m_writeMGK);
                        SXLibrary.Log.WriteErrorLog(SN + "   Write MGK fail");
                        MessageBox.Show(LResource.WriteMGKError);
                        goto Done;
                    }
                }
                // Board settings follow the keys. The channel is written with
                // FunctionSettingNow.ChannelCode and, unlike the language steps, has no read-back;
                // success only colours ChannelText.
                if (FunctionSettingNow.WriteChannel)
                {
                    SXLibrary.Log.WriteInfoLog("setting channel...");
                    if (SerialCMD.SetChannel(TVPort, FunctionSettingNow.ChannelCode, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog(SN + "  set channel success");
                        SetcolorStatus(ChannelText, Color.FromArgb(128, 255, 128));
                    }
                    else
                    {
                        SXLibrary.Log.WriteErrorLog(SN + "  fail to set channel");
                        MessageBox.Show(LResource.SetChannelError);
                        goto Done;
                    }
                }
                // The OSD language is set with OSDLCode and read back only when OSDReadcheck is
                // on, then compared with the same code bytes. A skipped read is only logged, and
                // OSDText keeps its colour in that case.
                if (FunctionSettingNow.WriteOSD)
                {
                    SXLibrary.Log.WriteInfoLog("setting OSD language...");
                    if (SerialCMD.SetOSDLanguage(TVPort, FunctionSettingNow.OSDLCode, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        if (readCheckNow.OSDReadcheck)
                        {
                            SXLibrary.Log.WriteInfoLog("getting OSD language...");
                            if (SerialCMD.GetOSDLanguage(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                if (SerialInit.BytesCompare_Base64(recBuffer, FunctionSettingNow.OSDLCode))
                                {
                                    SetcolorStatus(OSDText, Color.FromArgb(128, 255, 128));
                                }
                                else
                                {
                                    SXLibrary.Log.WriteErrorLog(SN + "  get different OSD language");
                                    MessageBox.Show(LResource.ContrastOSDLError);
                                    goto Done;
                                }
                            }
                            else
                            {
                                SXLibrary.Log.WriteErrorLog(SN + "  fail to get OSD language");
                                MessageBox.Show(LResource.GetOSDLError);
                                goto Done;
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteInfoLog("skip read OSD language...");
                        }                        
                    }
                    else
                    {
                        SXLibrary.Log.WriteErrorLog(SN + "  fail to set OSD language");
                        MessageBox.Show(LResource.SetOSDLError);
                        goto Done;
                    }
                }
                // The SHOP language step mirrors the OSD step, using ShopLCode, SHOPReadcheck and
                // SHOPText.
                if (FunctionSettingNow.WriteSHOP)
                {
                    SXLibrary.Log.WriteInfoLog("setting SHOP language...");
                    if (SerialCMD.SetShopLanguage(TVPort, FunctionSettingNow.ShopLCode, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        if (readCheckNow.SHOPReadcheck)
                        {
                            SXLibrary.Log.WriteInfoLog("getting SHOP language...");
                            if (SerialCMD.GetShopLanguage(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                if (SerialInit.BytesCompare_Base64(recBuffer, FunctionSettingNow.ShopLCode))
                                {
                                    SetcolorStatus(SHOPText, Color.FromArgb(128, 255, 128));
                                }
                                else
                                {
                                    SXLibrary.Log.WriteErrorLog(SN + "  get different SHOP language");
                                    MessageBox.Show(LResource.ContrastSHOPLError);
                                    goto Done;
                                }
                            }
                            else
                            {
                                SXLibrary.Log.WriteErrorLog(SN + "  fail to get SHOP language");
                                MessageBox.Show(LResource.GetSHOPLError);
                                goto Done;
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteInfoLog("skip read SHOP language...");
                        }                       
                    }
                    else
                    {
                        SXLibrary.Log.WriteErrorLog(SN + "  fail to set SHOP language");
                        MessageBox.Show(LResource.SetSHOPLError);
                        goto Done;
                    }
                }
                // The project ID step depends on the text of ProjectIDNote. SkipCovering skips the
                // step. Covering and SkipReadCheck write the ID straight away. Any other text
                // first reads the board's ID and writes only when it differs and the operator
                // agrees.
                if (ProjectIDNote.Text != LResource.SkipCovering)
                {
                    SXLibrary.Log.WriteInfoLog("Write projectID...");
                    // The projectid pair is added before any write and comes from the text box. It
                    // shows the intended ID, not what the board returned.
                    reportstring += "projectid=" + ProjectIDText.Text + "&";
                    // Covering and SkipReadCheck both write without reading the board first.
                    // SkipReadCheck also skips verifying the write afterwards.
                    if (ProjectIDNote.Text == LResource.Covering || ProjectIDNote.Text == LResource.SkipReadCheck)
                    {
                        // The note keeps its text and is only repainted green.
                        SetspecificText(ProjectIDNote, ProjectIDNote.Text, Color.FromArgb(128, 255, 128));
                        // Convert.ToInt32 needs ProjectIDText to hold a plain integer. Text that
                        // does not parse throws here rather than taking the goto Done path.
                        byte[] Result = CommonMethod.InttoBytelist(Convert.ToInt32(ProjectIDText.Text));
                        SXLibrary.Log.WriteInfoLog("Set projectID...");
                        if (SerialCMD.SetProjectId(TVPort, Result, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            if (ProjectIDNote.Text != LResource.SkipReadCheck)
                            {
                                SXLibrary.Log.WriteInfoLog("Check projectID...");
                                // When PIDWriteDelay is positive, the code waits that many
                                // milliseconds before reading the ID back. A zero or negative
                                // setting reads back at once.
                                if(writeDoneNow.PIDWriteDelay > 0)
                                {
                                    System.Threading.Thread.Sleep(writeDoneNow.PIDWriteDelay);
                                }
                                if (SerialCMD.GetProjectID(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                                {
                                    // The read ID is compared as text, so ProjectIDText must match
                                    // what int.ToString produces. For example, a box holding 007
                                    // writes 7 and reads back 7, which then fails the comparison
                                    // against 007.
                                    int readProjectId = CommonMethod.BytelisttoInt(recBuffer);
                                    if (readProjectId.ToString() != ProjectIDText.Text)
                                    {
                                        SetcolorStatus(ProjectIDText, Color.Red);
                                        SXLibrary.Log.WriteErrorLog(SN + "  read project id:" + readProjectId.ToString() + "different from written: " + ProjectIDText.Text + " error");
                                        MessageBox.Show(LResource.ContrastPIDError);
                                        goto Done;
                                    }
                                    else
                                    {
                                        SetcolorStatus(ProjectIDText, Color.Green);
                                    }
                                }
                                else
                                {
                                    SetcolorStatus(ProjectIDText, Color.Red);
                                    SXLibrary.Log.WriteErrorLog(SN + "   get project id error");
                                    MessageBox.Show(LResource.GetPIDError);
                                    goto Done;
                                }
                            }
                            else
                            {
                                SXLibrary.Log.WriteInfoLog("Skip check projectID...");
                            }
                        }
                        else
                        {
                            SetcolorStatus(ProjectIDText, Color.Red);
                            SXLibrary.Log.WriteErrorLog(SN + "   set project id error");
                            MessageBox.Show(LResource.SetPIDError);
                            goto Done;
                        }
                    }
                    else
                    {
                        // This is the default path when the note is neither a skip nor a covering
                        // state. The board's current ID is read first and compared with the box.
                        if (SerialCMD.GetProjectID(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            int mainboardProjectId = CommonMethod.BytelisttoInt(recBuffer);
                            if (mainboardProjectId.ToString() != ProjectIDText.Text)
                            {
                                MessageBoxButtons messButton = MessageBoxButtons.YesNoCancel;
                                // Yes overwrites the board's ID and sets the note to Covering, so
                                // later passes take the direct-write branch above. No sets
                                // SkipCovering, so later passes skip the project ID step entirely.
                                // Cancel shows the board's ID in red and ends this pass.
                                DialogResult messResult = MessageBox.Show(LResource.MainboardPID + mainboardProjectId.ToString() + LResource.DifferentFromSetting + "\r\n" + LResource.CoveringPID, LResource.Error, messButton);
                                if (messResult == DialogResult.Yes)
                                {
                                    SetspecificText(ProjectIDNote, LResource.Covering, Color.FromArgb(128, 255, 128));
                                    byte[] Result = CommonMethod.InttoBytelist(Convert.ToInt32(ProjectIDText.Text));
                                    if (SerialCMD.SetProjectId(TVPort, Result, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                                    {
                                        // This path uses the same delay and read-back as the
                                        // direct-write branch, but the verification always runs
                                        // here. SkipReadCheck has no effect on this path.
                                        if (writeDoneNow.PIDWriteDelay > 0)
                                        {
                                            System.Threading.Thread.Sleep(writeDoneNow.PIDWriteDelay);
                                        }
                                        SXLibrary.Log.WriteInfoLog("Check projectID...");
                                        if (SerialCMD.GetProjectID(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                                        {
                                            int writtenProjectId = CommonMethod.BytelisttoInt(recBuffer);
                                            if (writtenProjectId.ToString() != ProjectIDText.Text)
                                            {
                                                SetcolorStatus(ProjectIDText, Color.Red);
                                                SXLibrary.Log.WriteErrorLog(SN + "  read project id:" + writtenProjectId.ToString() + "different from written: " + ProjectIDText.Text + " error");
                                                MessageBox.Show(LResource.ContrastPIDError);
                                                goto Done;
                                            }
                                            else
                                            {
                                                SetcolorStatus(ProjectIDText, Color.Green);
                                            }
                                        }
                                        else
                                        {
                                            SetcolorStatus(ProjectIDText, Color.Red);
                                            SXLibrary.Log.WriteErrorLog(SN + "   get project id error");
                                            MessageBox.Show(LResource.GetPIDError);
                                            goto Done;
                                        }
                                    }
                                    else
                                    {
                                        SetcolorStatus(ProjectIDText, Color.Red);
                                        SXLibrary.Log.WriteErrorLog(SN + "   set project id error");
                                        MessageBox.Show(LResource.SetPIDError);
                                        goto Done;
                                    }
                                }
                                else if (messResult == DialogResult.No)
                                {
                                    // No keeps the board's differing ID, marks it yellow and lets
                                    // the pass continue.
                                    SetspecificText(ProjectIDNote, LResource.SkipCovering, Color.Yellow);
                                    SetcolorStatus(ProjectIDText, Color.Yellow);
                                }
                                else
                                {
                                    SetspecificText(ProjectIDNote, mainboardProjectId.ToString(), Color.Red);
                                    SetcolorStatus(ProjectIDText, Color.Red);
                                    goto Done;
                                }
                            }
                            else
                            {
                                // When the IDs already match, no write happens and the box is only
                                // coloured green.
                                SetcolorStatus(ProjectIDText, Color.FromArgb(128, 255, 128));
                            }
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(SN + "   Read ProjectID fail");
                            MessageBox.Show(LResource.GetPIDError);
                            goto Done;
                        }
                    }
                }
                //cleintype读取核对
                if (ClientTypeNote.Text != LResource.SkipChecking)
                {
                    // The client type check mirrors the software version check. The ASCII reply
                    // must equal ClientTypeText exactly. OK on a mismatch sets the note to
                    // SkipChecking for later passes, and Cancel ends this pass with the board's
                    // value shown in red.
                    SXLibrary.Log.WriteInfoLog("Read ClientType...");
                    if (SerialCMD.GetClientType(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        string Clienttype1 = Encoding.ASCII.GetString(recBuffer);
                        if (Clienttype1 != ClientTypeText.Text)
                        {
                            MessageBoxButtons messButton = MessageBoxButtons.OKCancel;
                            if (MessageBox.Show(LResource.MainboardCType + Clienttype1 + LResource.differentfromserver + ClientTypeText.Text + "\r\n" + LResource.SkipCTypeChecking, LResource.Error, messButton) == System.Windows.Forms.DialogResult.OK)
                            {
                                SetspecificText(ClientTypeNote, LResource.SkipChecking, Color.Yellow);
                                SetcolorStatus(ClientTypeText, Color.Yellow);
                            }
                            else
                            {
                                SetspecificText(ClientTypeNote, Clienttype1, Color.Red);
                                SetcolorStatus(ClientTypeText, Color.Red);
                                goto Done;
                            }
                        }
                        else
                        {
                            SetcolorStatus(ClientTypeText, Color.FromArgb(128, 255, 128));
                        }
                    }
                    else
                    {
                        SXLibrary.Log.WriteErrorLog(SN + "   Read ClientType fail");
                        MessageBox.Show(LResource.ReadCTypeError);
                        goto Done;
                    }
                }
                // White balance init has its own flag and runs before WriteWB. It has no
                // indicator, only a failure path.
                if (FunctionSettingNow.WBInit)
                {
                    SXLibrary.Log.WriteInfoLog("WhiteBalance init...");
                    if (!SerialCMD.WBInit(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteErrorLog(SN + "   WhiteBalance ini fail");
                        MessageBox.Show(LResource.WBInitError);
                        goto Done;
                    }
                }
                // The normal, cool and warm RGB values are set in that fixed order, each only
                // after the previous one succeeded. WBPathText turns green only after the warm
                // write.
                if (FunctionSettingNow.WriteWB)
                {
                    SXLibrary.Log.WriteInfoLog("Set normal RGB...");
                    if (SerialCMD.SetWBNormal(TVPort, FunctionSettingNow.NormalRGB, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog("Set cool RGB...");
                        if (SerialCMD.SetWBCool(TVPort, FunctionSettingNow.CoolRGB, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Set warm RGB...");
                            if (SerialCMD.SetWBWarm(TVPort, FunctionSettingNow.WarmRGB, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                SetcolorStatus(WBPathText, Color.FromArgb(128, 255, 128));
                            }
                            else
                            {
                                SXLibrary.Log.WriteErrorLog(SN + "   Set warm RGB fail");
                                MessageBox.Show(LResource.SetWarmError);
                                goto Done;
                            }
                            // This pair is added only after all three RGB writes succeed. For
                            // example, NormalRGB {128,120,110} gives wbNormal=128:120:110, and
                            // wbCool and wbWarm follow in the same form. Only indices 0 to 2 of
                            // each array are read.
                            reportstring += "wbNormal=" + FunctionSettingNow.NormalRGB[0].ToString() + ":" + FunctionSettingNow.NormalRGB[1].ToString() + ":" + FunctionSettingNow.NormalRGB[2].ToString() + "&wbCool=" + FunctionSettingNow.CoolRGB[0].ToString() + ":" + FunctionSettingNow.CoolRGB[1].ToString() + ":" + FunctionSettingNow.CoolRGB[2].ToString() + "&wbWarm=" + FunctionSettingNow.WarmRGB[0].ToString() + ":" + FunctionSettingNow.WarmRGB[1].ToString() + ":" + FunctionSettingNow.WarmRGB[2].ToString() + "&";
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(SN + "   Set cool RGB fail");
                            MessageBox.Show(LResource.SetCoolError);
                            goto Done;
                        }
                    }
                    else
                    {
                        SXLibrary.Log.WriteErrorLog(SN + "   Set normal RGB fail");
                        MessageBox.Show(LResource.SetNormalError);
                        goto Done;
                    }
                }
                //roku需求：brand写入，核对
                if (midListNow.rokuCustomer != null)
                {
                    // This block runs only when midListNow.rokuCustomer is set. Its fields are
                    // written in a fixed order: brand, model name, production date, region,
                    // support phone, support URL and optionally remote type. Each field goes
                    // through Set, Check and Get, and the read-back must match. Any failure shows
                    // its own message and ends the pass without an error log entry.
                    string brandwrite = midListNow.rokuCustomer.brand;
                    SXLibrary.Log.WriteInfoLog("Write Roku brand...");
                    // The brand is sent as its ASCII bytes, and the same encoding is recomputed
                    // for the comparison after the read.
                    if (SerialCMD.SetROKUBrand(TVPort, Encoding.ASCII.GetBytes(brandwrite), out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog("Check Roku brand...");
                        if (SerialCMD.CheckROKUBrand(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Read Roku brand...");
                            if (SerialCMD.GetROKUBrand(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                if (SerialInit.BytesCompare_Base64(recBuffer, Encoding.ASCII.GetBytes(brandwrite)))
                                {
                                    SXLibrary.Log.WriteInfoLog("ROKU brand 写入成功:" + Encoding.ASCII.GetString(recBuffer));
                                }
                                else
                                {
                                    MessageBox.Show(LResource.CompareRokuBrandFail);
                                    goto Done;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.ReadRokuBrandFail);
                                goto Done;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.CheckRokuBrandFail);
                            goto Done;
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.WriteRokuBrandFail);
                        goto Done;
                    }
                    string modelwrite = midListNow.rokuCustomer.oemmodel;
                    SXLibrary.Log.WriteInfoLog("Write Roku model...");
                    // The model name commands carry rokuCustomer.oemmodel and are checked in the
                    // same way as the brand.
                    if (SerialCMD.SetModelName(TVPort, Encoding.ASCII.GetBytes(modelwrite), out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog("Check Roku model...");
                        if (SerialCMD.CheckModelName(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Read Roku model...");
                            if (SerialCMD.GetModelName(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                if (SerialInit.BytesCompare_Base64(recBuffer, Encoding.ASCII.GetBytes(modelwrite)))
                                {
                                    SXLibrary.Log.WriteInfoLog("ROKU model 写入成功:" + Encoding.ASCII.GetString(recBuffer));
                                }
                                else
                                {
                                    MessageBox.Show(LResource.CompareRokuModelFail);
                                    goto Done;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.ReadRokuModelFail);
                                goto Done;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.CheckRokuModelFail);
                            goto Done;
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.WriteRokuModelFail);
                        goto Done;
                    }
                    // productiondate must split on '-' into at least three parts, each a number
                    // from 0 to 255; otherwise Convert.ToByte or the indexing throws before any
                    // command is sent.
                    string date = midListNow.rokuCustomer.productiondate;
                    string[] datelist = date.Split('-');
                    byte[] datewirte = new byte[3] { Convert.ToByte(datelist[0]), Convert.ToByte(datelist[1]), Convert.ToByte(datelist[2]) };
                    SXLibrary.Log.WriteInfoLog("Write Roku production date...");
                    if (SerialCMD.SetROKUProductionDate(TVPort, datewirte, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog("Check Roku production date...");
                        if (SerialCMD.CheckROKUProductionDate(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Read Roku production date...");
                            if (SerialCMD.GetROKUProductionDate(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                // The expected reply is built from the written bytes, not from the
                                // original text. The parts 12, 3 and 45 give 2012.3.WW45, and
                                // leading zeros are lost, so 12-03-05 gives 2012.3.WW5. The ASCII
                                // reply must equal this formatted string, not the raw three bytes.
                                string contrast = "20" + datewirte[0].ToString() + "." + datewirte[1].ToString() + ".WW" + datewirte[2].ToString();
                                if (Encoding.ASCII.GetString(recBuffer) == contrast)
                                {
                                    SXLibrary.Log.WriteInfoLog("ROKU production date 写入成功:" + Encoding.ASCII.GetString(recBuffer));
                                }
                                else
                                {
                                    MessageBox.Show(LResource.CompareRokuDateFail);
                                    goto Done;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.ReadRokuDateFail);
                                goto Done;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.CheckRokuDateFail);
                            goto Done;
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.WriteRokuDateFail);
                        goto Done;
                    }
                    string region = midListNow.rokuCustomer.region;
                    SXLibrary.Log.WriteInfoLog("Write Roku region...");
                    // Region, support phone and support URL each follow the brand pattern: ASCII
                    // bytes written, checked, read back and compared with the same encoding.
                    if (SerialCMD.SetROKURegion(TVPort, Encoding.ASCII.GetBytes(region), out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog("Check Roku region...");
                        if (SerialCMD.CheckROKURegion(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Read Roku region...");
                            if (SerialCMD.GetROKURegion(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                if (SerialInit.BytesCompare_Base64(recBuffer, Encoding.ASCII.GetBytes(region)))
                                {
                                    SXLibrary.Log.WriteInfoLog("ROKU region 写入成功:" + Encoding.ASCII.GetString(recBuffer));
                                }
                                else
                                {
                                    MessageBox.Show(LResource.CompareRokuRegionFail);
                                    goto Done;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.ReadRokuRegionFail);
                                goto Done;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.CheckRokuRegionFail);
                            goto Done;
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.WriteRokuRegionFail);
                        goto Done;
                    }
                    string supportphone = midListNow.rokuCustomer.supportphone;
                    SXLibrary.Log.WriteInfoLog("Write Roku phone...");
                    if (SerialCMD.SetROKUSupportPhone(TVPort, Encoding.ASCII.GetBytes(supportphone), out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog("Check Roku phone...");
                        if (SerialCMD.CheckROKUSupportPhone(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Read Roku phone...");
                            if (SerialCMD.GetROKUSupportPhone(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                if (SerialInit.BytesCompare_Base64(recBuffer, Encoding.ASCII.GetBytes(supportphone)))
                                {
                                    SXLibrary.Log.WriteInfoLog("ROKU phone 写入成功:" + Encoding.ASCII.GetString(recBuffer));
                                }
                                else
                                {
                                    MessageBox.Show(LResource.CompareRokuPhoneFail);
                                    goto Done;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.ReadRokuPhoneFail);
                                goto Done;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.CheckRokuPhoneFail);
                            goto Done;
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.WriteRokuPhoneFail);
                        goto Done;
                    }
                    string supporturl = midListNow.rokuCustomer.supporturl;
                    SXLibrary.Log.WriteInfoLog("Write Roku url...");
                    if (SerialCMD.SetROKUSupportURL(TVPort, Encoding.ASCII.GetBytes(supporturl), out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                    {
                        SXLibrary.Log.WriteInfoLog("Check Roku url...");
                        if (SerialCMD.CheckROKUSupportURL(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Read Roku url...");
                            if (SerialCMD.GetROKUSupportURL(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                if (SerialInit.BytesCompare_Base64(recBuffer, Encoding.ASCII.GetBytes(supporturl)))
                                {
                                    SXLibrary.Log.WriteInfoLog("ROKU url 写入成功:" + Encoding.ASCII.GetString(recBuffer));
                                }
                                else
                                {
                                    MessageBox.Show(LResource.CompareRokuUrlFail);
                                    goto Done;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.ReadRokuUrlFail);
                                goto Done;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.CheckRokuUrlFail);
                            goto Done;
                        }
                    }
                    else
                    {
                        MessageBox.Show(LResource.WriteRokuUrlFail);
                        goto Done;
                    }
                    // Remote type is optional; an empty string or the literal text null skips it.
                    // Otherwise it must parse as a single byte from 0 to 255 and is sent as that
                    // byte, so 3 becomes 0x03, not the character 3.
                    if(midListNow.rokuCustomer.remotetype.Length > 0 && midListNow.rokuCustomer.remotetype != "null")
                    {
                        byte[] getvalue = new byte[1] { Convert.ToByte(midListNow.rokuCustomer.remotetype) };
                        SXLibrary.Log.WriteInfoLog("Write Roku remotetype...");
                        if (SerialCMD.SetROKURemoteType(TVPort, getvalue, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                        {
                            SXLibrary.Log.WriteInfoLog("Check Roku remotetype...");
                            if (SerialCMD.CheckROKURemoteType(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                            {
                                SXLibrary.Log.WriteInfoLog("Read Roku remotetype...");
                                if (SerialCMD.GetROKURemoteType(TVPort, out askReturnBuffer, out recBuffer, out InfoPortRead, serialDelay))
                                {
                                    if (SerialInit.BytesCompare_Base64(recBuffer, getvalue))
                                    {
                                        SXLibrary.Log.WriteInfoLog("ROKU remotetype 写入成功:" + Encoding.ASCII.GetString(recBuffer));
                                    }
                                    else
                                    {
                                        MessageBox.Show(LResource.CompareRokuRemoteTypeFail);
                                        goto Done;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(LResource.ReadRokuRemoteTypeFail);
                                    goto Done;
                                }
                            }
                            else
                            {
                                MessageBox.Show(LResource.CheckRokuRemoteTypeFail);
                                goto Done;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LResource.WriteRokuRemoteTypeFail);
                            goto Done;
                        }
                    }
                    // ProductMsg_Text turns green only after every field of rokuCustomer has
                    // passed.
                    SetcolorStatus(ProductMsg_Text, Color.FromArgb(128, 255, 128));
                }
                // The version comes from the running assembly's metadata and is added on every
                // path that reaches this point.
                reportstring += ("toolVersion=" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "&");
                // Custom commands are hex strings written raw to TVPort. No reply is read and no
                // result is checked. Each one is followed by a fixed 500 ms pause.
                if (FunctionSettingNow.CustomCMD != null && FunctionSettingNow.CustomCMD.Count > 0)
                {
                    foreach (string texttowrite in FunctionSettingNow.CustomCMD.Values)
                    {
                        byte[] writebyte = SerialInit.HexToByte(texttowrite);
                        TVPort.Write(writebyte, 0, writebyte.Count());
                        System.Threading.Thread.Sleep(500);
                    }
                }
                // Final bookkeeping uses the same modes as the fetch. LocalPC outside preload
                // deletes the reserved key files and records the pass locally. Preload reports
                // through the socket or the local database. A host that fails
                // CommonMethod.HTTPChecker only updates counts. Any other host receives an HTTP
                // report.
                if (midListNow.host == "LocalPC" && preloadNow == false)
                {
                    // The pass counts as successful only when DeleteLocalKeys returns true. With
                    // GetDBkeys set the lists are empty, because the local fetch did not run.
                    if (GetLocalKeyCount.DeleteLocalKeys(keyFileNames, keyStreams, keyReaders) == true)
                    {
                        bResult = true;
                        #region reportstring
                        // The report takes version and client type from localmidList rather than
                        // from the text boxes, and it ends without a trailing &.
                        reportstring += "sversionid=" + localmidList.version + "&clienttype=" + localmidList.clienttype + "&ordernum=" + orderNow;
                        #endregion 
                        if (GetDBkeys == false)
                        {
                            // With GetDBkeys off, the pass is counted, written to the local record
                            // and, when SN is not empty, its key set is stored in localDBNow under
                            // the SN. With GetDBkeys on, only the local record is written.
                            UploadCopyCount();
                            #region localstring
                            LocalTxtRecord.LocalRecord(reportstring + "\r\n", orderNow);
                            #endregion
                            #region appenddatabase
                            if (SN.Length > 0)
                            {
                                // bResult is already true here. A jump to Done from these database
                                // steps therefore skips the fail status and the unlock, and the
                                // key files were already deleted above.
                                if (CommonMethod.CreateDBkeyString(keyInfo, out string keystring, out string md5))
                                {
                                    if (!SQLiteHelper.Insertonekey(localDBNow, SN, keystring))
                                    {
                                        MessageBox.Show("Fail to insert local DB string keys!");
                                        goto Done;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Fail to create local DB string keys!");
                                    goto Done;
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            LocalTxtRecord.LocalRecord(reportstring + "\r\n", orderNow);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Fail to delete local keys!");
                        goto Done;
                    }
                }
                else if (preloadNow == true)
                {
                    if (FunctionSettingNow.UsingLocalServer)
                    {
                        // The message is the UTF-8 text SN:success,using time: followed by the
                        // UsingTime_Text contents.
                        byte[] msg = Encoding.UTF8.GetBytes(SN + ":success,using time:" + UsingTime_Text.Text);
                        #region sendtoserver
                        // BeginSend starts an asynchronous send with no callback. The pass counts
                        // as successful without waiting for the send to finish.
                        socket.BeginSend(msg, 0, msg.Length, SocketFlags.None, null, null);
                        #endregion
                        bResult = true;
                    }
                    else
                    {
                        // Otherwise the SN's copy status is updated in localDBNow, and the run id
                        // it returns identifies the upload below. A failed update is logged and
                        // jumps to Done with bResult still false.
                        if (SQLiteHelper.UpdateCopyStatus(localDBNow, SN, out string updaterunId))
                        {
                            UploadCopyCount();
                            bResult = true;
                        }
                        else
                        {
                            SXLibrary.Log.WriteErrorLog(SN + "  update copy record fail");
                            goto Done;
                        }
                        // The preload result is uploaded only for a host other than LocalPC. The
                        // address comes from MidAddressNow, not from midListNow.
                        if (midListNow.host != "LocalPC")
                        {
                            CommonMethod.UploadPreloadCopyResult(MidAddressNow.host, updaterunId, SN, localDBNow, errorDBNow, false, "", FunctionSettingNow.ReportTimeOut);
                        }
                    }
                }
                else if(CommonMethod.HTTPChecker(midListNow.host)==false)
                {
                    // When midListNow.host does not pass HTTPChecker, no report is sent. The pass
                    // succeeds, the count is uploaded and UpdateKeys runs.
                    SXLibrary.Log.WriteGetKeyLog("Order:" + orderNow + " host is null,scanning sn:" + SN);
                    bResult = true;
                    UploadCopyCount();
                    UpdateKeys(midListNow.keytype, false);
                }
                else
                {
                    // This is the HTTP report path. reportstring gains sversionid, clienttype and
                    // ordernum from midListNow and is sent to host/report.do?. With DID selected
                    // the report is always sent. Without DID it is sent with nodid=true only when
                    // SN is not blank; otherwise it is saved to the local record.
                    if (WriteDID.Checked)
                    {
                        if (CommonMethod.UploadCopyResult(reportstring + "sversionid=" + midListNow.version + "&clienttype=" + midListNow.clienttype + "&ordernum=" + orderNow, midListNow.host + "/report.do?", errorDBNow, orderNow, false, "", FunctionSettingNow.ReportTimeOut))
                        {
                            bResult = true;
                        }
                        else
                        {
                            // A failed upload still calls UploadCopyCount and UpdateKeys before
                            // jumping. These two calls therefore run once on both the success and
                            // the failure path.
                            bResult = false;
                            UploadCopyCount();
                            UpdateKeys(midListNow.keytype, false);
                            goto Done;
                        }
                    }
                    else
                    {
                        if (SN.Trim().Length > 0)
                        {
                            reportstring += "nodid=true&";
                            if (CommonMethod.UploadCopyResult(reportstring + "sversionid=" + midListNow.version + "&clienttype=" + midListNow.clienttype + "&ordernum=" + orderNow, midListNow.host + "/report.do?", errorDBNow, orderNow, false, "", FunctionSettingNow.ReportTimeOut))
                            {
                                bResult = true;
                            }
                            else
                            {
                                bResult = false;
                                UploadCopyCount();
                                UpdateKeys(midListNow.keytype, false);
                                goto Done;
                            }
                        }
                        else
                        {
                            // With no SN and no DID, the request that would have been sent is only
                            // written to the local record. AllowNoScanning decides whether that
                            // counts as success.
                            LocalTxtRecord.LocalRecord(midListNow.host + "/report.do?\r\n" + reportstring + "sversionid=" + midListNow.version + "&clienttype=" + midListNow.clienttype + "&ordernum=" + orderNow + "\r\n\r\n", orderNow);
                            if (FunctionSettingNow.AllowNoScanning)
                            {
                                bResult = true;
                            }
                            else
                            {
                                MessageBox.Show("You must scan to start the burning!");
                                // Setting bResult to false here does not jump. The code still
                                // reaches SetsuccessStatus below, and Done then calls
                                // SetfailStatus, so the final status shows failure.
                                bResult = false;
                            }
                        }                        
                    }
                    UploadCopyCount();
                    UpdateKeys(midListNow.keytype, false);
                }
                // Every path that did not jump reaches this point. The code then pauses for
                // Wait_after_completion milliseconds before the shared cleanup.
                SetsuccessStatus(ResultStatus);
                System.Threading.Thread.Sleep(FunctionSettingNow.Wait_after_completion);
            }
            // Done is the common exit for every failure and for normal completion. Only the block
            // guarded by bResult differs between the two.
            Done:
            if (!bResult)
            {
                SetfailStatus(ResultStatus);
                // Only the LocalPC path outside preload reserves files, so only it unlocks them.
                // The lists hold exactly the keys fetched before the failure, or none.
                if(midListNow.host == "LocalPC" && preloadNow == false)
                {
                    GetLocalKeyCount.UnlockLocalKeys(keyFileNames, keyStreams, keyReaders);
                }
            }
            // The local key count is refreshed after both success and failure, so it reflects keys
            // deleted or unlocked in this pass.
            if (midListNow.host == "LocalPC" && preloadNow == false)
            {
                GetLocalKeysCount();
            }
            // The cleanup stops the timer, resets usingTime, re-enables SNText and skinButton2,
            // and clears SN so the next pass starts without a serial number.
            timer1.Stop();
            usingTime = 0;
            EnableText(SNText);
            EnableButton(skinButton2);
            SN = "";
        }

    }
}
