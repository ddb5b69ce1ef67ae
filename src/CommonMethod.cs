using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SufeiUtil;
using SXLibrary;

namespace LorviNo
{
    /// <summary>
    /// Calls to the central server and to an order's key server, and small helpers shared by the
    /// screens. Server answers are JSON objects whose "code" is "0" on success and whose "msg"
    /// gives the reason otherwise.
    /// </summary>
    public class CommonMethod
    {
        public static string FactoryName;

        /// <summary>
        /// The key server's path part and type parameter for each key name. DeviceID's key type
        /// is already a whole parameter such as "devicetype=tcl_unknown_model".
        /// </summary>
        private static readonly Dictionary<string, string[]> KeyAddress = new Dictionary<string, string[]>
        {
            { "DeviceID", new[] { "deviceid", "" } },
            { "MAC", new[] { "mac", "typeString=" } },
            { "HDCP_KEY", new[] { "hdcpkey", "type=" } },
            { "HDCP2.2_KEY", new[] { "hdcpkey2", "type=" } },
            { "NETFILX_ESN", new[] { "netfilxesn", "type=" } },
            { "WiDi", new[] { "widi", "type=" } },
            { "Widevine_KEY", new[] { "widevine", "type=" } },
            { "CI_PLUS_KEY", new[] { "cikey", "type=" } },
            { "Attestation_key", new[] { "attestation", "type=" } },
            { "MGK_KEY", new[] { "mgk", "type=" } },
        };

        private static string ErrorReportUrl
        {
            get { return StructList.CheckServerConnectionUrl + "/errorReport.do"; }
        }

        private static HttpResult Post(string url, string postdata, int timeout = 10000, string contentType = "application/x-www-form-urlencoded")
        {
            HttpItem item = new HttpItem() { URL = url, Method = "post", Encoding = Encoding.UTF8, ContentType = contentType, Postdata = postdata, Timeout = timeout };
            return new HttpHelper().GetHtml(item);
        }

        private static string Encode(string value)
        {
            return HttpUtility.UrlEncode(value ?? "");
        }

        /// <summary>
        /// Posts to url and reads the JSON answer into T. False when the request fails (reported
        /// as an error), when the answer is not JSON, or when its code is not "0"; message then
        /// holds the reason.
        /// </summary>
        private static bool PostJson<T>(string url, string postdata, string what, SQLiteConnection errorDB, out T answer, out string message, int timeout = 10000, string contentType = "application/x-www-form-urlencoded") where T : new()
        {
            answer = new T();
            HttpResult result = Post(url, postdata, timeout, contentType);
            if (result.StatusCode != HttpStatusCode.OK)
            {
                message = result.StatusDescription;
                ReportErrormsg("Fail to " + what, result.StatusDescription + "\r\n" + result.Html + "\r\nAddress: " + url + "\r\nPostdata: " + postdata, errorDB);
                return false;
            }
            Log.WriteGetKeyLog("\r\n" + what + ":\r\n" + url + "\r\n" + postdata + "\r\n" + result.Html);
            try
            {
                JObject json = JObject.Parse(result.Html);
                answer = json.ToObject<T>();
                message = JSON_SeleteNode(json, "msg") ?? JSON_SeleteNode(json, "message") ?? "";
                return JSON_SeleteNode(json, "code") == "0";
            }
            catch (Exception ex)
            {
                message = ex.Message;
                ReportErrormsg("Fail to parse " + what, ex.Message + "\r\n" + result.Html + "\r\nAddress: " + url, errorDB);
                return false;
            }
        }

        public static bool UserLogin(string url, string account, string password, string mac, SQLiteConnection errorDB, out LoginOutput loginOutput)
        {
            string message;
            bool ok = PostJson(url, "account=" + Encode(account) + "&password=" + GetMD5.GetStrMd5(password) + "&mac=" + Encode(mac), "login", errorDB, out loginOutput, out message);
            loginOutput.msg = message;
            return ok;
        }

        public static bool UpgradeCheck(string url, string factoryNum, SQLiteConnection errorDB, out UpgradeMsgList upgradeMsgList)
        {
            string message;
            return PostJson(url, "factorynum=" + Encode(factoryNum), "check upgrade", errorDB, out upgradeMsgList, out message)
                && upgradeMsgList.upgrade != null;
        }

        /// <summary>
        /// True when newVersion is later than oldVersion, e.g. "1.0.10.0" is later than "1.0.9.0".
        /// </summary>
        public static bool CompareVersion(string newVersion, string oldVersion)
        {
            return new Version(newVersion) > new Version(oldVersion);
        }

        public static bool GetMidInfo(string url, string order, string mac, string account, string password, SQLiteConnection errorDB, out MidList midList)
        {
            string message;
            bool ok = PostJson(url, "ordernum=" + Encode(order) + "&mac=" + Encode(mac) + "&account=" + Encode(account) + "&password=" + Encode(password), "get order info", errorDB, out midList, out message);
            midList.message = message;
            return ok;
        }

        /// <summary>
        /// Asks the order's key server for the addresses of the order's key packages.
        /// </summary>
        public static bool GetMidAddress2(MidList midList, string order, SQLiteConnection errorDB, out List<MidAddress> midAddressList)
        {
            midAddressList = new List<MidAddress>();
            JObject answer;
            string message;
            if (!PostJson(midList.host + "/getPackageAddress.do", "ordernum=" + Encode(order), "get key package address", errorDB, out answer, out message))
            {
                return false;
            }
            midAddressList = answer["data"].ToObject<List<MidAddress>>();
            return midAddressList.Count > 0;
        }

        public static bool GetWhiteBalanceInfo(string url, string order, string mac, SQLiteConnection errorDB, out WhiteBalanceList whiteBalanceList)
        {
            string message;
            string input = JsonConvert.SerializeObject(new WhiteBalanceInput() { bid = order, mac = mac });
            return PostJson(url, input, "get white balance", errorDB, out whiteBalanceList, out message, 10000, "application/json");
        }

        public static bool ReportDownloadStatus(string host, string order, SQLiteConnection errorDB)
        {
            JObject answer;
            string message;
            return PostJson(host + "/downloadReport.do", "ordernum=" + Encode(order) + "&mac=" + Encode(GetMacAddress()), "report download", errorDB, out answer, out message);
        }

        /// <summary>
        /// Takes one key of the named kind for the serial from the key server. id is the key's
        /// id on the server (for the attestation key, its MD5).
        /// </summary>
        public static bool GetKeys(string host, string keyname, string sn, string keytype, SQLiteConnection errorDB, out string key, out string error, string order, out string id)
        {
            key = "";
            id = "";
            string[] address;
            if (!KeyAddress.TryGetValue(keyname, out address))
            {
                error = "Unknown key " + keyname;
                return false;
            }
            JObject answer;
            string postdata = "sn=" + Encode(sn) + "&ordernum=" + Encode(order) + "&" + address[1] + keytype;
            if (!PostJson(host + "/get" + address[0] + ".do", postdata, "get " + keyname, errorDB, out answer, out error))
            {
                return false;
            }
            key = JSON_SeleteNode(answer, "key") ?? "";
            id = JSON_SeleteNode(answer, "id") ?? "";
            return key.Length > 0;
        }

        /// <summary>
        /// Asks the key server whether keys of this kind may be restocked automatically.
        /// </summary>
        public static bool AutoGetKeyStatus(string host, string keyname, string keytype, SQLiteConnection errorDB)
        {
            JObject answer;
            string message;
            return PostJson(host + "/autoKeyStatus.do", "keyname=" + Encode(keyname) + "&type=" + Encode(keytype), "get restock status", errorDB, out answer, out message)
                && JSON_SeleteNode(answer, "status") == "1";
        }

        /// <summary>
        /// Asks the key server to restock keys of this kind for the order.
        /// </summary>
        public static bool AutoGetKey(string host, string order, string keyname, string keytype, SQLiteConnection errorDB)
        {
            JObject answer;
            string message;
            return PostJson(host + "/autoGetKey.do", "ordernum=" + Encode(order) + "&keyname=" + Encode(keyname) + "&type=" + Encode(keytype), "restock " + keyname, errorDB, out answer, out message);
        }

        /// <summary>
        /// Sends a board's report. When a first try (not delayed) fails, the report is kept in
        /// CopyDelayReport for the background uploader.
        /// </summary>
        public static bool UploadCopyResult(string content, string url, SQLiteConnection errorDB, string order, bool delayed, string id, int timeout)
        {
            JObject answer;
            string message;
            if (PostJson(url, content, "upload copy result " + id, errorDB, out answer, out message, timeout))
            {
                return true;
            }
            if (!delayed)
            {
                SQLiteHelper.InsertDelayCopyReport(errorDB, new object[] { order, url, content });
            }
            return false;
        }

        /// <summary>
        /// Sends a preloaded key's copy result and marks the key reported in the order's
        /// database. When a first try (not delayed) fails, it is kept in CopyDelayReport as
        /// "sn@copydate" for the background uploader.
        /// </summary>
        public static bool UploadPreloadCopyResult(string host, string copydate, string sn, SQLiteConnection localDB, SQLiteConnection errorDB, bool delayed, string id, int timeout)
        {
            JObject answer;
            string message;
            if (PostJson(host + "/preloadReport.do", "sn=" + Encode(sn) + "&copydate=" + Encode(copydate), "upload preload copy result " + id, errorDB, out answer, out message, timeout))
            {
                SQLiteHelper.UpdateReportData(localDB, "keys", "sn", sn);
                return true;
            }
            if (!delayed)
            {
                SQLiteHelper.InsertDelayCopyReport(errorDB, new object[] { "", host, sn + "@" + copydate });
            }
            return false;
        }

        /// <summary>
        /// True when the address answers 200 OK within three seconds.
        /// </summary>
        public static bool HTTPChecker(string url)
        {
            HttpItem item = new HttpItem() { URL = url, Method = "get", Timeout = 3000 };
            return new HttpHelper().GetHtml(item).StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Logs an error and keeps it in ErrorReport, from where the background uploader sends it
        /// to the server.
        /// </summary>
        public static void ReportErrormsg(string title, string content, SQLiteConnection errorDB)
        {
            Log.WriteErrorLog(title + "\r\n" + content);
            try
            {
                string report = "title=" + Encode(title) + "&content=" + Encode(content) + "&factory=" + Encode(FactoryName) + "&mac=" + Encode(GetMacAddress()) + "&time=" + Encode(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                SQLiteHelper.InsertDelayErrorReport(errorDB, new object[] { ErrorReportUrl, report });
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Fail to keep error report: " + ex.Message);
            }
        }

        public static void ReportErrormsg2(string url, string content, out bool sent)
        {
            HttpResult result = Post(url, content);
            try
            {
                sent = result.StatusCode == HttpStatusCode.OK && JSON_SeleteNode(JObject.Parse(result.Html), "code") == "0";
            }
            catch (Exception)
            {
                sent = false;
            }
        }

        /// <summary>
        /// This PC's MAC address as XX-XX-XX-XX-XX-XX, from the first working network card, or
        /// "" when there is none.
        /// </summary>
        public static string GetMacAddress()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] address = nic.GetPhysicalAddress().GetAddressBytes();
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && address.Length == 6)
                {
                    return BitConverter.ToString(address);
                }
            }
            return "";
        }

        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Saves a hex key as the bytes it stands for.
        /// </summary>
        public static bool GetCreateHexkey(string filepath, string hexkey, out string error)
        {
            error = "";
            try
            {
                File.WriteAllBytes(filepath, SerialInit.HexToByte(hexkey));
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The text of json's child node, or null when it has none.
        /// </summary>
        public static string JSON_SeleteNode(JToken json, string node)
        {
            JToken found = json[node];
            return found == null || found.Type == JTokenType.Null ? null : found.ToString();
        }

        /// <summary>
        /// True when the text is only letters and digits, as hex keys and device IDs are.
        /// </summary>
        public static bool IsNumberAndWord(string text)
        {
            return text != null && Regex.IsMatch(text, "^[A-Za-z0-9]+$");
        }

        /// <summary>
        /// The value in big-endian bytes, shortest form: 5 gives {05}, 300 gives {01, 2C}.
        /// </summary>
        public static byte[] InttoBytelist(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value).Reverse().SkipWhile(b => b == 0).ToArray();
            return bytes.Length == 0 ? new byte[] { 0 } : bytes;
        }

        /// <summary>
        /// Big-endian bytes back to their value.
        /// </summary>
        public static int BytelisttoInt(byte[] bytes)
        {
            int value = 0;
            foreach (byte b in bytes)
            {
                value = (value << 8) | b;
            }
            return value;
        }

        /// <summary>
        /// The keys as the JSON a keys row holds (did, mac, hdcp, ...), and its MD5.
        /// </summary>
        public static bool CreateDBkeyString(KeyInfo keyInfo, out string keystring, out string md5)
        {
            JObject keys = new JObject
            {
                { "did", keyInfo.DID },
                { "mac", keyInfo.Mac },
                { "hdcp", keyInfo.HDCP },
                { "hdcp22", keyInfo.HDCP22 },
                { "widi", keyInfo.WiDi },
                { "widevine", keyInfo.Widevine },
                { "esn", keyInfo.ESN },
                { "cikey", keyInfo.CI_plus },
                { "mgk", keyInfo.MGK },
                { "attestation", keyInfo.Attestation },
            };
            keystring = keys.ToString(Formatting.None);
            md5 = GetMD5.GetStrMd5(keystring);
            return true;
        }
    }
}
