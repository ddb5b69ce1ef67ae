/*
 * Queries a key server for how many keys of each type remain, shows each count on the panel, and,
 * when auto mode is on, calls AutoKeyRequire once a count falls low. UpdateKeys first calls
 * GetOrderRemainKeyCount, which stores the order's available count in the shared availableCount
 * field, either as a comma-free number string or as "unknow". UpdateKeys then calls UpdateKeyCount
 * once for each key name present in its dictionary, and each of those calls compares the server's
 * remaining count with availableCount to decide whether to request more keys. Onlinemode, reached
 * from the start button, prunes the write checkboxes, refreshes the counts with auto requests on,
 * and then starts the Writekey thread. Other buttons show the stored WB RGB values and the
 * midListNow.rokuCustomer details in message boxes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Data.SQLite;
using SufeiUtil;
using SXLibrary;

namespace LorviNo
{
    public partial class OperationPanel : CCWin.Skin_Color
    {
        #region WB Setting

        /// <summary>
        /// Shows nine WB values when FunctionSettingNow.WriteWB is set, otherwise the
        /// LResource.WBNoSet text. The values are NormalRGB, CoolRGB and WarmRGB, each read at
        /// indexes 0, 1 and 2 and labelled R, G and B.
        /// </summary>
        private void skinButton1_Click(object sender, EventArgs e)
        {
            // Focus moves to SNText before either message box opens, so input typed after the box
            // closes goes to that text box.
            SNText.Focus();
            if (FunctionSettingNow.WriteWB)
            {
                // Each of the three arrays must hold at least three values. Index 0 is shown as R,
                // 1 as G and 2 as B, in the order Normal, Cool, Warm.
                MessageBox.Show("NormalR:" + FunctionSettingNow.NormalRGB[0].ToString() + "\r\nNormalG:" + FunctionSettingNow.NormalRGB[1].ToString() + "\r\nNormalB:" + FunctionSettingNow.NormalRGB[2].ToString() 
                    + "\r\nCoolR:" + FunctionSettingNow.CoolRGB[0].ToString() + "\r\nCoolG:" + FunctionSettingNow.CoolRGB[1].ToString() + "\r\nCoolB:" + FunctionSettingNow.CoolRGB[2].ToString()
                    + "\r\nWarmR:" + FunctionSettingNow.WarmRGB[0].ToString() + "\r\nWarmG:" + FunctionSettingNow.WarmRGB[1].ToString() + "\r\nWarmB:" + FunctionSettingNow.WarmRGB[2].ToString());
                // Returning here keeps the WBNoSet message from also appearing after the values.
                return;
            }

            // Reached only when WriteWB is false.
            MessageBox.Show(LResource.WBNoSet);
        }
        #endregion

        /// <summary>
        /// Refreshes the count for every key name present in keys. Before each refresh, it ticks
        /// the matching write checkbox if writeDoneNow records that key as already written. Each
        /// dictionary value is passed on as the key type posted to the server, except for DeviceID.
        /// Names that are missing are skipped, and names outside these ten are ignored. The result
        /// is true in every case, whatever the individual requests return.
        /// </summary>
        public bool UpdateKeys(Dictionary<string, string> keys,bool autokey)
        {
            // Must run before the per-key calls, because it sets availableCount, which every
            // UpdateKeyCount call with autokey true compares against. Its own result is ignored.
            // On failure it leaves availableCount as "unknow", and the per-key checks then fall
            // back to the fixed floor of 500.
            GetOrderRemainKeyCount(orderNow);
            if (keys.ContainsKey("DeviceID"))
            {
                // Checkboxes are only ever set to true here. A key not yet written leaves its box
                // in whatever state it already had.
                if (writeDoneNow.DIDWrite_YesNo)
                {
                    SetCheckboxStatus(WriteDID, true);
                }
                // DeviceID passes midListNow.clienttype instead of the dictionary value, and
                // UpdateKeyCount posts a fixed literal for this key rather than either one.
                UpdateKeyCount("DeviceID", midListNow.clienttype,autokey);
            }
            if (keys.ContainsKey("MAC"))
            {
                if (writeDoneNow.MacWrite_YesNo)
                {
                    SetCheckboxStatus(WriteMac, true);
                }
                // For MAC and the keys below, the dictionary value itself becomes the key type
                // posted to the server and later passed to AutoKeyRequire.
                UpdateKeyCount("MAC", keys["MAC"],autokey);
            }
            if (keys.ContainsKey("HDCP_KEY"))
            {
                if (writeDoneNow.HDCPWrite_YesNo)
                {
                    SetCheckboxStatus(WriteHDCP, true);
                }
                UpdateKeyCount("HDCP_KEY", keys["HDCP_KEY"],autokey);
            }
            if (keys.ContainsKey("CI_PLUS_KEY"))
            {
                if (writeDoneNow.CI_plusWrite_YesNo)
                {
                    SetCheckboxStatus(WriteCiplus, true);
                }
                UpdateKeyCount("CI_PLUS_KEY", keys["CI_PLUS_KEY"],autokey);
            }
            if (keys.ContainsKey("WiDi"))
            {
                if (writeDoneNow.WiDiWrite_YesNo)
                {
                    SetCheckboxStatus(WriteWiDi, true);
                }
                UpdateKeyCount("WiDi", keys["WiDi"],autokey);
            }
            if (keys.ContainsKey("Widevine_KEY"))
            {
                if (writeDoneNow.WidevineWrite_YesNo)
                {
                    SetCheckboxStatus(WriteWidevine, true);
                }
                UpdateKeyCount("Widevine_KEY", keys["Widevine_KEY"],autokey);
            }
            // The dictionary name must match "HDCP2.2_KEY" exactly, dot included, to reach the
            // matching case in UpdateKeyCount.
            if (keys.ContainsKey("HDCP2.2_KEY"))
            {
                if (writeDoneNow.HDCP22Write_YesNo)
                {
                    SetCheckboxStatus(WriteHDCP22, true);
                }
                UpdateKeyCount("HDCP2.2_KEY", keys["HDCP2.2_KEY"],autokey);
            }
            // The name is spelled "NETFILX_ESN" here, in the UpdateKeyCount case and in the
            // endpoint path, so all three must change together.
            if (keys.ContainsKey("NETFILX_ESN"))
            {
                if (writeDoneNow.ESNWrite_YesNo)
                {
                    SetCheckboxStatus(WriteESN, true);
                }
                UpdateKeyCount("NETFILX_ESN", keys["NETFILX_ESN"],autokey);
            }
            if (keys.ContainsKey("Attestation_key"))
            {
                if (writeDoneNow.AttestationWrite_YesNo)
                {
                    SetCheckboxStatus(WriteAttestation, true);
                }
                UpdateKeyCount("Attestation_key", keys["Attestation_key"], autokey);
            }
            if (keys.ContainsKey("MGK_KEY"))
            {
                if (writeDoneNow.MGKWrite_YesNo)
                {
                    SetCheckboxStatus(WriteMGK, true);
                }
                UpdateKeyCount("MGK_KEY", keys["MGK_KEY"], autokey);
            }
            // Always true. Failures show up only in the count labels and in the error reports that
            // UpdateKeyCount writes to errorDBNow.
            return true;
        }

        /// <summary>
        /// Posts one count request for the named key to midListNow.host, shows the parsed count in
        /// that key's label, and may call AutoKeyRequire when autokey is true. Returns false only
        /// when the HTTP status is not OK. A body that KeyCountXml cannot parse is reported and
        /// shown but still returns true. A key name that matches no case sends nothing and also
        /// returns true.
        /// </summary>
        public bool UpdateKeyCount(string key, string keytype,bool autokey)
        {
            string serveraddress = midListNow.host;
            string url;
            string requestErrorMessage;
            string parseErrorMessage;
            string countNumber;
            // A new helper and request item are built on each call. Only URL and Postdata change
            // between the cases. No Timeout is set here, unlike in GetOrderRemainKeyCount, so the
            // HttpItem default applies to these requests.
            HttpHelper Gethttp = new HttpHelper();
            HttpItem Getitem = new HttpItem() { Encoding = Encoding.Default, Method = "post", ContentType = "application/x-www-form-urlencoded" };

            switch (key)
            {
                // The keytype argument is not read in this case. The post body always carries the
                // fixed devicetype literal, and the same literal is passed to AutoKeyRequire.
                case "DeviceID":
                    // The address ends in "?", but the parameters travel in the form-encoded body
                    // set through Postdata.
                    url = serveraddress + "/statdeviceid.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "devicetype=" + "jallanor_unknown_model";
                    // The status code alone decides between the success and failure branches. A
                    // non-OK status never reaches the parser.
                    HttpResult res = Gethttp.GetHtml(Getitem);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        // The raw exchange (URL, post data and body) is logged before parsing, so
                        // a body that fails to parse is still on record.
                        Log.WriteGetKeyLog("\r\nGetDeviceID count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res.Html);
                        // KeyCountXml fills countNumber from the response using the "response" and
                        // "count" names. When it returns false, requestErrorMessage and
                        // parseErrorMessage carry the texts used in the failure branch below.
                        if (Xmlconfig.KeyCountXml(res.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            // The label gets status 2 only when the count text is exactly "0" and
                            // status 0 for any other count. Status 1 is used only in the two
                            // failure branches.
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(DIDCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(DIDCount, countNumber, 0);
                            }
                            // Auto request rule, worked example: availableCount "1200" and a
                            // server count of "1,050" give remainCount 1050. Since 1200 > 1050,
                            // more keys are requested. When availableCount is "unknow", a fixed
                            // floor applies: a count of 499 requests more, and 500 does not.
                            if (autokey)
                            {
                                // Commas are stripped so that a grouped count such as "12,345"
                                // converts to 12345. Any other non-digit text makes
                                // Convert.ToInt32 throw here.
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                // availableCount holds either "unknow" or a comma-free number
                                // string, both set by GetOrderRemainKeyCount. It is compared here
                                // with the same literal.
                                if (availableCount != "unknow")
                                {
                                    // The test is strictly greater, so when the order's available
                                    // count equals the remaining count, no request is made.
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        // Passes the form's window handle, the key name and the
                                        // same fixed type literal that was posted.
                                        AutoKeyRequire(this.Handle, key, "jallanor_unknown_model");
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, "jallanor_unknown_model");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A parse failure is reported to errorDBNow with the parser message,
                            // raw body, URL and post data. The label then shows
                            // requestErrorMessage followed by "Error", and the method still goes
                            // on to return true.
                            CommonMethod.ReportErrormsg("Fail to parse DID count", parseErrorMessage + "\r\n" + res.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(DIDCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        // A non-OK status is reported with its description and body. This failure
                        // path is the one way the method returns false.
                        CommonMethod.ReportErrormsg("Fail to get DID count", res.StatusDescription + "\r\n" + res.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(DIDCount, res.StatusDescription, 1);
                        return false;
                    }
                    break;
                // Same flow as DeviceID, except that keytype is posted in a field named typeString
                // and is also what AutoKeyRequire receives. Results go to MacCount.
                case "MAC":
                    url = serveraddress + "/statmac.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "typeString=" + keytype;
                    HttpResult res1 = Gethttp.GetHtml(Getitem);
                    if (res1.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetMac count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res1.Html);
                        if (Xmlconfig.KeyCountXml(res1.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(MacCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(MacCount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parse Mac count", parseErrorMessage + "\r\n" + res1.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(MacCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get Mac count", res1.StatusDescription + "\r\n" + res1.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(MacCount, res1.StatusDescription, 1);
                        return false;
                    }
                    break;
                // From this case on, every case posts keytype in a field named type. Only the
                // endpoint, the label control and the message texts differ between them.
                case "HDCP_KEY":
                    url = serveraddress + "/stathdcpkey.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res2 = Gethttp.GetHtml(Getitem);
                    if (res2.StatusCode == HttpStatusCode.OK)
                    {
                        // The log prefix names the key so that entries from different cases can be
                        // told apart in the key log.
                        Log.WriteGetKeyLog("\r\nGetHDCP_KEY count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res2.Html);
                        if (Xmlconfig.KeyCountXml(res2.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(HDCPCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(HDCPCount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        } 
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parse hdcp count", parseErrorMessage + "\r\n" + res2.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(HDCPCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get hdcp count", res2.StatusDescription + "\r\n" + res2.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(HDCPCount, res2.StatusDescription, 1);
                        return false;
                    }
                    break;
                // Posts to statcikey.do and shows the result in CICount. The flow and the auto
                // rule are the same as above.
                case "CI_PLUS_KEY":
                    url = serveraddress + "/statcikey.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res3 = Gethttp.GetHtml(Getitem);
                    if (res3.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetCI_PLUS_KEY count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res3.Html);
                        if (Xmlconfig.KeyCountXml(res3.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(CICount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(CICount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parses ciplus count", parseErrorMessage + "\r\n" + res3.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(CICount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get ciplus count", res3.StatusDescription + "\r\n" + res3.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(CICount, res3.StatusDescription, 1);
                        return false;
                    }
                    break;
                // Posts to statwidi.do and shows the result in WidiCount.
                case "WiDi":
                    url = serveraddress + "/statwidi.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res4 = Gethttp.GetHtml(Getitem);
                    if (res4.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetWiDi count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res4.Html);
                        if (Xmlconfig.KeyCountXml(res4.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(WidiCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(WidiCount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parse widi count", parseErrorMessage + "\r\n" + res4.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(WidiCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get widi count", res4.StatusDescription + "\r\n" + res4.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(WidiCount, res4.StatusDescription, 1);
                        return false;
                    }
                    break;
                // Posts to statwidevine.do and shows the result in WideVineCount.
                case "Widevine_KEY":
                    url = serveraddress + "/statwidevine.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res5 = Gethttp.GetHtml(Getitem);
                    if (res5.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetWidevine_KEY count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res5.Html);
                        if (Xmlconfig.KeyCountXml(res5.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(WideVineCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(WideVineCount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parse widevine count", parseErrorMessage + "\r\n" + res5.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(WideVineCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get widevine count", res5.StatusDescription + "\r\n" + res5.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(WideVineCount, res5.StatusDescription, 1);
                        return false;
                    }
                    break;
                // The case label contains a dot, so the key name must be "HDCP2.2_KEY" exactly.
                // This case posts to stathdcpkey2.do and shows the result in HDCP22Count.
                case "HDCP2.2_KEY":
                    url = serveraddress + "/stathdcpkey2.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res6 = Gethttp.GetHtml(Getitem);
                    if (res6.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetHDCP2.2_KEY count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res6.Html);
                        if (Xmlconfig.KeyCountXml(res6.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(HDCP22Count, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(HDCP22Count, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parse hdcp22 count", parseErrorMessage + "\r\n" + res6.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(HDCP22Count, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get hdcp22 count", res6.StatusDescription + "\r\n" + res6.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(HDCP22Count, res6.StatusDescription, 1);
                        return false;
                    }
                    break;
                // Posts to statnetfilxesn.do and shows the result in ESNCount.
                case "NETFILX_ESN":
                    url = serveraddress + "/statnetfilxesn.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res7 = Gethttp.GetHtml(Getitem);
                    if (res7.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetNETFILX_ESN count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res7.Html);
                        if (Xmlconfig.KeyCountXml(res7.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(ESNCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(ESNCount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parse esn count", parseErrorMessage + "\r\n" + res7.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(ESNCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get esn count", res7.StatusDescription + "\r\n" + res7.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(ESNCount, res7.StatusDescription, 1);
                        return false;
                    }
                    break;
                // Case matching is case-sensitive, so the lowercase "key" in "Attestation_key"
                // must be kept as written. Results go to AttestationCount.
                case "Attestation_key":
                    url = serveraddress + "/statattestation.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res8 = Gethttp.GetHtml(Getitem);
                    if (res8.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetAttestation_key count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res8.Html);
                        if (Xmlconfig.KeyCountXml(res8.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(AttestationCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(AttestationCount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parses attestation count", parseErrorMessage + "\r\n" + res8.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(AttestationCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get attestation count", res8.StatusDescription + "\r\n" + res8.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(AttestationCount, res8.StatusDescription, 1);
                        return false;
                    }
                    break;

                // The last case, posting to statmgk.do and showing the result in MGKCount.
                case "MGK_KEY":
                    url = serveraddress + "/statmgk.do?";
                    Getitem.URL = url;
                    Getitem.Postdata = "type=" + keytype;
                    HttpResult res9 = Gethttp.GetHtml(Getitem);
                    if (res9.StatusCode == HttpStatusCode.OK)
                    {
                        Log.WriteGetKeyLog("\r\nGetMGK count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res9.Html);
                        if (Xmlconfig.KeyCountXml(res9.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                        {
                            if (countNumber == "0")
                            {
                                SetKeyCountStatus(MGKCount, countNumber, 2);
                            }
                            else
                            {
                                SetKeyCountStatus(MGKCount, countNumber, 0);
                            }
                            if (autokey)
                            {
                                int remainCount = Convert.ToInt32(countNumber.Replace(",", ""));
                                if (availableCount != "unknow")
                                {
                                    if (Convert.ToInt32(availableCount) > remainCount)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                                else
                                {
                                    if (remainCount < 500)
                                    {
                                        AutoKeyRequire(this.Handle, key, keytype);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonMethod.ReportErrormsg("Fail to parse MGK count", parseErrorMessage + "\r\n" + res9.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                            SetKeyCountStatus(MGKCount, requestErrorMessage + "Error", 1);
                        }
                    }
                    else
                    {
                        CommonMethod.ReportErrormsg("Fail to get MGK count", res9.StatusDescription + "\r\n" + res9.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                        SetKeyCountStatus(MGKCount, res9.StatusDescription, 1);
                        return false;
                    }
                    break;
            }

            // Reached after any OK response, including one whose body failed to parse, and also
            // for names that matched no case.
            return true;
        }

        /// <summary>
        /// Asks getAvailableKeyCount.do how many keys the given order still has. It stores the
        /// answer in availableCount, with commas removed, for UpdateKeyCount to compare against.
        /// Either failure sets availableCount to "unknow", which switches the auto rule to the
        /// fixed floor of 500. Only a non-OK status returns false; a parse failure still returns
        /// true.
        /// </summary>
        public bool GetOrderRemainKeyCount(string order)
        {
            string serveraddress = midListNow.host;
            string url;
            string requestErrorMessage;
            string parseErrorMessage;
            string countNumber;
            HttpHelper Gethttp = new HttpHelper();
            // Timeout 3000 is set only on this request, so a slow reply here holds up UpdateKeys
            // for a bounded time before the per-key requests start.
            HttpItem Getitem = new HttpItem() { Encoding = Encoding.Default, Method = "post", ContentType = "application/x-www-form-urlencoded", Timeout=3000 };

            url = serveraddress + "/getAvailableKeyCount.do?";
            Getitem.URL = url;
            // The order value is appended to ordernum as given. UpdateKeys passes orderNow.
            Getitem.Postdata = "ordernum=" + order;
            HttpResult res = Gethttp.GetHtml(Getitem);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                Log.WriteGetKeyLog("\r\nGetOrderRemainKeyCount count:\r\n" + Getitem.URL + "\r\n" + Getitem.Postdata + "\r\n" + res.Html);
                if (Xmlconfig.KeyCountXml(res.Html, "response", "count", out requestErrorMessage, out parseErrorMessage, out countNumber))
                {
                    // For example, "1,200" is stored as "1200". The value is not checked as a
                    // number here; that check happens later through Convert.ToInt32 in
                    // UpdateKeyCount.
                    availableCount = countNumber.Replace(",", "");
                }
                else
                {
                    // Setting "unknow" before reporting ensures that a later UpdateKeyCount never
                    // compares against a count left over from an earlier order.
                    availableCount = "unknow";
                    CommonMethod.ReportErrormsg("Fail to parse GetOrderRemainKeyCount", parseErrorMessage + "\r\n" + res.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                }
            }
            else
            {
                // The same fallback applies when the request itself fails, and this is the only
                // path that returns false.
                availableCount = "unknow";
                CommonMethod.ReportErrormsg("Fail to get GetOrderRemainKeyCount", res.StatusDescription + "\r\n" + res.Html + "\r\nAddress: " + Getitem.URL + "\r\nPostdata: " + Getitem.Postdata, errorDBNow);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Start handler. It clears SN and keyInfo, refuses to start while preloadNow is set, and
        /// otherwise resets the panel, locks the start button and SNText, and runs Onlinemode.
        /// </summary>
        private void skinButton2_Click(object sender, EventArgs e)
        {
            // SN and keyInfo are reset before the preload check, so they are cleared even when the
            // start is refused.
            SN = "";
            keyInfo = new KeyInfo();

            if (preloadNow)
            {
                MessageBox.Show(LResource.PreloadError, LResource.Error);
                return;
            }

            // SetInitialStatus runs before the counts are refreshed, so the labels and checkboxes
            // that UpdateKeys sets are not overwritten by it.
            SetInitialStatus();
            // This method does not re-enable the button or SNText.
            skinButton2.Enabled = false;
            SNText.Enabled = false;
            // GetDBkeys is cleared before the run starts, so Writekey begins with it false.
            GetDBkeys = false;
            Onlinemode();
        }

        /// <summary>
        /// Prepares and starts one writing run. It drops every write checkbox whose matching
        /// m_write label shows LResource.Skip, starts timer1, refreshes all counts with auto
        /// requests on, and then starts Writekey on a new thread.
        /// </summary>
        public void Onlinemode()
        {
            // A box can only go from checked to unchecked here. It stays checked only if it was
            // already checked and its label is not the Skip text.
            WriteDID.Checked = WriteDID.Checked && m_writedid.Text != LResource.Skip;
            WriteMac.Checked = WriteMac.Checked && m_writemac.Text != LResource.Skip;
            WriteHDCP.Checked = WriteHDCP.Checked && m_writehdcp.Text != LResource.Skip;
            WriteHDCP22.Checked = WriteHDCP22.Checked && m_writehdcp22.Text != LResource.Skip;
            WriteWiDi.Checked = WriteWiDi.Checked && m_writewidi.Text != LResource.Skip;
            WriteWidevine.Checked = WriteWidevine.Checked && m_writewidevine.Text != LResource.Skip;
            WriteESN.Checked = WriteESN.Checked && m_writeesn.Text != LResource.Skip;
            WriteCiplus.Checked = WriteCiplus.Checked && m_writeci.Text != LResource.Skip;
            WriteAttestation.Checked = WriteAttestation.Checked && m_writeattestation.Text != LResource.Skip;
            WriteMGK.Checked = WriteMGK.Checked && m_writeMGK.Text != LResource.Skip;
            // timer1 is started before the count requests, so it is already running while
            // UpdateKeys waits on the server.
            timer1.Start();

            // UpdateKeys runs on the calling thread and finishes, including any AutoKeyRequire
            // calls, before the write thread is created. The names in midListNow.keytype decide
            // which counts are fetched.
            UpdateKeys(midListNow.keytype,true);
            // Each run assigns a new thread to WritekeyThread, so the field refers only to the
            // most recent one.
            WritekeyThread = new Thread(Writekey);
            WritekeyThread.Start();
        }


        /// <summary>
        /// Returns whatever SQLiteHelper.UpdateProductionNum returns for errorDBNow and the current
        /// orderNow.
        /// </summary>
        public bool UploadCopyCount()
        {
            return SQLiteHelper.UpdateProductionNum(errorDBNow, orderNow);
        }

        /// <summary>
        /// Shows the brand, OEM model, date, region, phone, url and remote type held in
        /// midListNow.rokuCustomer, or the plain text "null" when that object is not set.
        /// </summary>
        private void skinButton3_Click(object sender, EventArgs e)
        {
            if (midListNow.rokuCustomer != null)
            {
                MessageBox.Show("Roku TV\r\nBrand:" + midListNow.rokuCustomer.brand
                    + "\r\nOEM Model:" + midListNow.rokuCustomer.oemmodel
                    + "\r\nDate:" + midListNow.rokuCustomer.productiondate
                    + "\r\nRegion:" + midListNow.rokuCustomer.region
                    + "\r\nPhone:" + midListNow.rokuCustomer.supportphone
                    + "\r\nUrl:" + midListNow.rokuCustomer.supporturl
                    + "\r\nRemote Type:" + midListNow.rokuCustomer.remotetype, LResource.ProductMsg);
                // Returning here keeps the "null" box from also appearing after the details.
                return;
            }

            MessageBox.Show("null");
        }
    }
}
