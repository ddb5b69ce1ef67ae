/*
 * Writes the FireTV production keys from a JSON package into separate files under the
 * application's burningkey folder for one order. MAC text goes to a fixed MAC\MAC file through
 * LocalTxtRecord. HDCP, HDCP22 and Widevine each go to their own subfolder, in a file named by
 * GetMD5.GetStrMd5 of the key text and written by CommonMethod.GetCreateHexkey. Keys are handled
 * in that order, and the first failure stops the run, leaving files already written in place.
 */
using System;
using Newtonsoft.Json.Linq;
using System.IO;
using SXLibrary;


namespace LorviNo
{
    class FireTVkey
    {
        /// <summary>
        /// 创建FireTV产线key文件，保存到本地
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool CreateFireTVKeys(string keys, string order, out string error)
        {
            try
            {
                // error starts empty so a successful run returns it that way; GetCreateHexkey
                // overwrites it through its own out parameter.
                error = "";
                JObject keyslist = JObject.Parse(keys);
                // Only four fields are read here; dashes are stripped from the MAC before it is
                // recorded.
                string mac = keyslist["mac"].Value<string>().Replace("-", "");
                string hdcp = keyslist["hdcp"].Value<string>().Trim();
                string hdcp22 = keyslist["hdcp22"].Value<string>().Trim();
                string Widevine = keyslist["widevine"].Value<string>().Trim();

                if (mac.Trim().Length > 0)
                {
                    // The path does not vary with the MAC, so every MAC for this order goes to the
                    // same MAC file.
                    string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\MAC\\MAC";
                    CommonMethod.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\MAC");
                    if (!LocalTxtRecord.LocalRecord(mac, filepath))
                    {
                        error = "Fail to record MAC to " + filepath;
                        return false;
                    }
                }

                if (hdcp.Trim().Length > 0)
                {
                    // Naming the file by the MD5 of the key text gives each distinct key its own
                    // file, while an identical key maps to the same name.
                    string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\HDCP\\" + GetMD5.GetStrMd5(hdcp);
                    CommonMethod.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\HDCP");
                    // On failure the message comes from GetCreateHexkey itself, so nothing is
                    // added here.
                    if (!CommonMethod.GetCreateHexkey(filepath, hdcp, out error))
                    {
                        return false;
                    }
                }

                if (hdcp22.Trim().Length > 0)
                {
                    string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\HDCP22\\" + GetMD5.GetStrMd5(hdcp22);
                    CommonMethod.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\HDCP22");
                    if (!CommonMethod.GetCreateHexkey(filepath, hdcp22, out error))
                    {
                        return false;
                    }
                }

                if (Widevine.Trim().Length > 0)
                {
                    string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\Widevine\\" + GetMD5.GetStrMd5(Widevine);
                    CommonMethod.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\Widevine");
                    if (!CommonMethod.GetCreateHexkey(filepath, Widevine, out error))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, such as one from malformed JSON, is reported by its message
                // alone.
                error = e.Message;
                return false;
            }
        }
    }
}
