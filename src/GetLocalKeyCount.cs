/*
 * Counts and hands out device keys stored beside the executable in Keys\<order>\<key type>\
 * folders. The count methods return false when a type folder is missing and true otherwise, giving
 * either the folder's file count or, when the first listed file has "Online" in its name, a count
 * fetched from the server, with -1 marking a failure. The two key readers return the content of
 * the first file they can open exclusively and leave its stream and reader open, which keeps the
 * file locked. DeleteLocalKeys and UnlockLocalKeys take those streams and readers back in
 * index-aligned lists and close them, either deleting the files or leaving them in place. A
 * MidList passed by ref is fetched once when its host is null and then reused by later calls, and
 * LocalTxtRecord appends text records to a file.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Data;
using System.IO;
using System.Data.SQLite;

namespace LorviNo
{
    public class GetLocalKeyCount
    {
        /// <summary>
        /// Order and type folder names are appended straight onto this path, e.g. order "A1" and
        /// type DeviceID give &lt;base&gt;\Keys\A1\DeviceID.
        /// </summary>
        private static string LocalKeyPath = AppDomain.CurrentDomain.BaseDirectory + "\\Keys\\";

        //obtain the number of keys if it has local key
        public static bool GetLocalDidCount(string order, out int num, ref MidList localmidList, SQLiteConnection errorDBNow)
        {
            // Result contract: false only when the DeviceID folder does not exist, with num left
            // at 0; every other outcome returns true, with num -1 for a failed online lookup or
            // any exception, so callers must check num as well as the result.
            num = 0;
            try
            {
                string strDIDPath = LocalKeyPath + order + "\\DeviceID";
                if (Directory.Exists(strDIDPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strDIDPath);
                    // Both branches inside return, so only the first file GetFiles lists decides
                    // the mode; an empty folder skips the loop and returns true with num 0.
                    foreach (FileInfo thefile in theFolder.GetFiles())
                    {
                        string filename = thefile.FullName;
                        // A file whose name contains "Online" switches this type to a count asked
                        // of the server instead of a local file count.
                        if (thefile.Name.Contains("Online"))
                        {
                            // localmidList is passed by ref, so host info fetched here is kept by
                            // the caller and later calls skip this request.
                            if (localmidList.host == null)
                            {
                                if (!CommonMethod.GetMidInfo(Form1.GetMidInfoUrl_Test, order, CommonMethod.GetMacAddress(), "", "", errorDBNow, out localmidList))
                                {
                                    num = -1;
                                    return true;
                                }
                            }
                            SufeiUtil.HttpHelper http = new SufeiUtil.HttpHelper();
                            SufeiUtil.HttpItem item = new SufeiUtil.HttpItem()
                            {
                                Encoding = Encoding.Default,
                                Method = "post",
                                ContentType = "application/x-www-form-urlencoded"
                            };
                            item.URL = localmidList.host + "/" + "statdeviceid.do?";
                            // The posted device type is a fixed value, not read from
                            // localmidList.keytype as the MAC request does.
                            item.Postdata = "devicetype=" + "tcl_unknown_model";
                            SufeiUtil.HttpResult result = http.GetHtml(item);

                            //验证返回结果
                            if (result.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                SXLibrary.Log.WriteGetKeyLog("\r\nGetDeviceID count:\r\n" + item.URL + "\r\n" + item.Postdata + "\r\n" + result.Html);
                                string sFlag;
                                string sInfo;
                                string strTemp;
                                // KeyCountXml reads the count element under response into strTemp;
                                // the flag and info outputs are not used here.
                                Boolean boTemp = Xmlconfig.KeyCountXml(result.Html, "response", "count", out sFlag, out sInfo, out strTemp);
                                if (boTemp)
                                {
                                    // Thousands separators are stripped before parsing, e.g.
                                    // "1,250" becomes 1250; a non-numeric value makes
                                    // Convert.ToInt32 throw, and the outer catch turns that into
                                    // -1.
                                    num = Convert.ToInt32(strTemp.Replace(",", ""));
                                    return true;
                                }
                                else
                                {
                                    num = -1;
                                    return true;
                                }
                            }
                            else
                            {
                                num = -1;
                                return true;
                            }
                        }
                        else
                        {
                            // Local mode counts every file in the folder whatever its name or
                            // size, e.g. 12 key files give 12.
                            num = theFolder.GetFiles().Length;
                            return true;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions still return true so callers can tell a missing folder (false) apart
                // from an unknown count (true with -1).
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key
        public static bool GetLocalMacCount(string order, out int num, ref MidList localmidList, SQLiteConnection errorDBNow)
        {
            // Same contract and single-file mode check as GetLocalDidCount, applied to the MAC
            // folder.
            num = 0;
            try
            {
                string strMACPath = LocalKeyPath + order + "\\MAC";
                if (Directory.Exists(strMACPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strMACPath);
                    foreach (FileInfo thefile in theFolder.GetFiles())
                    {
                        string filename = thefile.FullName;
                        if (thefile.Name.Contains("Online"))
                        {
                            if (localmidList.host == null)
                            {
                                if (!CommonMethod.GetMidInfo(Form1.GetMidInfoUrl_Test, order, CommonMethod.GetMacAddress(), "", "", errorDBNow, out localmidList))
                                {
                                    num = -1;
                                    return true;
                                }
                            }
                            SufeiUtil.HttpHelper http = new SufeiUtil.HttpHelper();
                            SufeiUtil.HttpItem item = new SufeiUtil.HttpItem()
                            {
                                Encoding = Encoding.Default,
                                Method = "post",
                                ContentType = "application/x-www-form-urlencoded"
                            };
                            item.URL = localmidList.host + "/" + "statmac.do?";
                            // The posted type string is the value stored under "MAC" in
                            // localmidList.keytype.
                            item.Postdata = "typeString=" + localmidList.keytype["MAC"];
                            SufeiUtil.HttpResult result = http.GetHtml(item);

                            //验证返回结果
                            if (result.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                // The raw server reply is logged together with the request URL and
                                // post data.
                                SXLibrary.Log.WriteGetKeyLog("\r\nGetMac count:\r\n" + item.URL + "\r\n" + item.Postdata + "\r\n" + result.Html);
                                string sFlag;
                                string sInfo;
                                string strTemp;
                                Boolean boTemp = Xmlconfig.KeyCountXml(result.Html, "response", "count", out sFlag, out sInfo, out strTemp);
                                if (boTemp)
                                {
                                    num = Convert.ToInt32(strTemp.Replace(",", ""));
                                    return true;
                                }
                                else
                                {
                                    num = -1;
                                    return true;
                                }
                            }
                            else
                            {
                                num = -1;
                                return true;
                            }
                        }
                        else
                        {
                            // Local mode: every file in the MAC folder counts as one key.
                            num = theFolder.GetFiles().Length;
                            return true;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key
        public static bool GetLocalHDCPKEYCount(string order, out int num)
        {
            // The plain count methods have no online mode: false with num 0 when the folder is
            // missing, true with the file count otherwise, and true with -1 if listing throws.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\HDCPKEY";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key
        public static bool GetLocalHDCPKEY22Count(string order, out int num)
        {
            // Same local-only count, for the HDCPKEY22 folder.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\HDCPKEY22";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key
        public static bool GetLocalWiDiCount(string order, out int num)
        {
            // Same local-only count, for the WiDi folder.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\WiDi";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key
        public static bool GetLocalWidevineCount(string order, out int num)
        {
            // Same local-only count, for the Widevine folder.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\Widevine";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key
        public static bool GetLocalESNCount(string order, out int num)
        {
            // Same local-only count, for the ESN folder.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\ESN";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key 
        public static bool GetLocalMGKCount(string order, out int num)
        {
            // Same local-only count, for the MGK folder.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\MGK";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key 
        public static bool GetLocalAttestationCount(string order, out int num)
        {
            // Same local-only count, for the Attestation folder.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\Attestation";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }
        //obtain the number of keys if it has local key 
        public static bool GetLocalCIKEYCount(string order, out int num)
        {
            // Same local-only count, for the CIKEY folder.
            num = 0;
            try
            {
                string strKEYPath = LocalKeyPath + order + "\\CIKEY";
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    num = theFolder.GetFiles().Length;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                num = -1;
                return true;
            }
        }

        //obtain the string key if it has local string key
        public static bool GetLocalStringKeys(string order, string keytype, int filesize, out FileStream fskey, out StreamReader brkey, out string data, out string filename, out string error, SQLiteConnection errorDBNow, ref MidList localmidList, string SN)
        {
            // Outputs are reset first so every return path leaves them defined; on a local success
            // fskey and brkey stay open and hold the file until DeleteLocalKeys or UnlockLocalKeys
            // disposes them.
            data = "";
            filename = "";
            error = "";
            brkey = null;
            fskey = null;
            try
            {
                // keytype is the folder name here, e.g. "HDCPKEY" reads from Keys\<order>\HDCPKEY.
                string strKEYPath = LocalKeyPath + order + "\\" + keytype;
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    // Files are tried in listed order; the first one that opens is checked and
                    // decides the result.
                    foreach (FileInfo thefile in theFolder.GetFiles())
                    {
                        // filename is set before any check, so after a failure it names the last
                        // file tried.
                        filename = thefile.FullName;//File path
                        //Online Request
                        if (thefile.Name.Contains("Online"))
                        {
                            // Any exception in the online path sets error and returns false
                            // instead of moving on to the next file.
                            try
                            {
                                if (localmidList.host == null)
                                {
                                    if (!CommonMethod.GetMidInfo(Form1.GetMidInfoUrl_Test, order, CommonMethod.GetMacAddress(), "", "", errorDBNow, out localmidList))
                                    {
                                        // When host info cannot be fetched, false is returned with
                                        // error still empty.
                                        return false;
                                    }
                                }
                                // Maps local folder names to server type names, e.g. "HDCPKEY22"
                                // becomes "HDCP2.2_KEY"; names not listed pass through unchanged.
                                // DeviceID keeps its name, but its keytype entry is overwritten
                                // with a fixed post parameter before the lookup below.
                                if (keytype == "DeviceID") { localmidList.keytype["DeviceID"] = "devicetype=tcl_unknown_model"; }
                                else if (keytype == "MAC") { keytype = "MAC"; }
                                else if (keytype == "HDCPKEY") { keytype = "HDCP_KEY"; }
                                else if (keytype == "HDCPKEY22") { keytype = "HDCP2.2_KEY"; }
                                else if (keytype == "ESN") { keytype = "NETFILX_ESN"; }
                                else if (keytype == "Widevine") { keytype = "Widevine_KEY"; }
                                else if (keytype == "WiDi") { keytype = "WiDi"; }
                                else if (keytype == "CIKEY") { keytype = "CI_PLUS_KEY"; }
                                string keyvalue;
                                string atid;
                                // GetKeys gets the server host, the mapped type, the SN and that
                                // type's keytype entry; it fills keyvalue and error, and atid is
                                // discarded.
                                if (CommonMethod.GetKeys(localmidList.host, keytype, SN, localmidList.keytype[keytype], errorDBNow, out keyvalue, out error, order, out atid))
                                {
                                    data = keyvalue;

                                    // Only the key length is logged, never the key text; a null
                                    // key logs 0.
                                    SXLibrary.Log.WriteGetKeyLog("\r\n" + keytype + "= <" + (data == null ? 0 : data.Length) + " chars>");
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            catch (Exception e)
                            {
                                error = e.Message;
                                return false;
                            }
                        }
                        else
                        {
                            try
                            {
                                // FileShare.None gives this stream exclusive access, so another
                                // reader opening the same file fails, and the bare catch below
                                // then moves to the next file; read-write access is requested
                                // here, unlike the hex reader.
                                fskey = new FileStream(thefile.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                                brkey = new StreamReader(fskey);
                                // A filesize of -1 disables the check; otherwise the byte length
                                // must match exactly, e.g. filesize 64 rejects a 65-byte file.
                                if (fskey.Length == filesize || filesize == -1)
                                {
                                    // ReadToEnd decodes with the StreamReader default, UTF-8
                                    // unless a byte order mark says otherwise.
                                    data = brkey.ReadToEnd();
                                    return true;
                                }
                                else
                                {
                                    // On a size mismatch the file is released at once, since the
                                    // caller keeps only the keys it got.
                                    error = "File size error.\r\nFilename:" + thefile.Name + "\r\nFilesize:" + fskey.Length.ToString(); ;
                                    // Disposing the StreamReader closes fskey too, so the out
                                    // fskey then refers to a closed stream; a size mismatch ends
                                    // the search instead of trying further files.
                                    brkey.Dispose();
                                    return false;
                                }
                            }
                            catch { continue; }
                        }
                    }
                    // Reached when the folder is empty or no file could be opened; error stays
                    // empty in that case.
                    return false;
                }
                else
                {
                    // A missing type folder is the only case reported with this fixed message.
                    error = "File not exist";
                    return false;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
        //obtain the binary key if it has local binary key
        public static bool GetLocalHexKeys(string order, string keytype, int filesize, out FileStream fskey, out BinaryReader brkey, out string data, out string filename, out string error, SQLiteConnection errorDBNow, ref MidList localmidList, string SN)
        {
            // Same flow as GetLocalStringKeys, but a local key is read as raw bytes and returned
            // as a hex string.
            data = "";
            filename = "";
            error = "";
            brkey = null;
            fskey = null;
            try
            {
                // keytype names the folder under the order, as in the string reader.
                string strKEYPath = LocalKeyPath + order + "\\" + keytype;
                if (Directory.Exists(strKEYPath))
                {
                    DirectoryInfo theFolder = new DirectoryInfo(strKEYPath);
                    foreach (FileInfo thefile in theFolder.GetFiles())
                    {
                        // As in the string reader, filename ends up naming the last file tried
                        // when nothing succeeds.
                        filename = thefile.FullName;
                        //Online Request
                        if (thefile.Name.Contains("Online"))
                        {
                            try
                            {
                                // Host info is fetched once and kept through the ref parameter.
                                if (localmidList.host == null)
                                {
                                    if (!CommonMethod.GetMidInfo(Form1.GetMidInfoUrl_Test, order, CommonMethod.GetMacAddress(), "", "", errorDBNow, out localmidList))
                                    {
                                        return false;
                                    }
                                }
                                // Same folder-to-server name map as the string reader, plus MGK to
                                // "MGK_KEY" and Attestation to "Attestation_key".
                                if (keytype == "DeviceID") { localmidList.keytype["DeviceID"] = "devicetype=tcl_unknown_model"; }
                                else if (keytype == "MAC") { keytype = "MAC"; }
                                else if (keytype == "HDCPKEY") { keytype = "HDCP_KEY"; }
                                else if (keytype == "HDCPKEY22") { keytype = "HDCP2.2_KEY"; }
                                else if (keytype == "ESN") { keytype = "NETFILX_ESN"; }
                                else if (keytype == "Widevine") { keytype = "Widevine_KEY"; }
                                else if (keytype == "WiDi") { keytype = "WiDi"; }
                                else if (keytype == "CIKEY") { keytype = "CI_PLUS_KEY"; }
                                else if (keytype == "MGK") { keytype = "MGK_KEY"; }
                                else if (keytype == "Attestation") { keytype = "Attestation_key"; }
                                string keyvalue;
                                string atid;
                                // The keytype entry looked up here must exist for the mapped name;
                                // any exception is caught below and returned as error.
                                if (CommonMethod.GetKeys(localmidList.host, keytype, SN, localmidList.keytype[keytype], errorDBNow, out keyvalue, out error, order, out atid))
                                {
                                    data = keyvalue;

                                    // Only the length of the returned key is logged.
                                    SXLibrary.Log.WriteGetKeyLog("\r\n" + keytype + "= <" + (data == null ? 0 : data.Length) + " chars>");
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }


                            }
                            catch (Exception e)
                            {
                                error = e.Message;
                                return false;
                            }
                        }
                        else
                        {
                            try
                            {
                                // Read-only access with FileShare.None, so the file stays locked
                                // against other openers while the caller holds fskey.
                                fskey = new FileStream(thefile.FullName, FileMode.Open, FileAccess.Read, FileShare.None);
                                brkey = new BinaryReader(fskey);

                                // Same size rule as the string reader: exact byte length, or -1 to
                                // accept any size.
                                if ((fskey.Length == filesize) || (filesize == -1))
                                {
                                    //Convert the read binary data to hexadecimal data
                                    data = SerialInit.ByteToHex(brkey.ReadBytes((int)fskey.Length));
                                    // Spaces produced by ByteToHex are removed, so data is one
                                    // continuous hex string.
                                    data = data.Replace(" ", "");
                                    return true;
                                }
                                else
                                {
                                    error = "File size error.\r\nFilename: " + thefile.Name + "\r\nFilesize: " + fskey.Length.ToString();
                                    // Disposing the BinaryReader also closes fskey, and the search
                                    // stops at this file.
                                    brkey.Dispose();

                                    return false;
                                }
                            }
                            catch { continue; }
                        }
                    }
                    // Reached when the folder is empty or every file failed to open.
                    return false;
                }
                else
                {
                    // Only a missing type folder gets this message.
                    error = "File not exist";
                    return false;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
        //delete the key file after all writing
        public static bool DeleteLocalKeys(ArrayList filelist, ArrayList Stream, ArrayList Reader)
        {
            // The three lists are index-aligned: filelist[i] is a key file path, Stream[i] its
            // FileStream and Reader[i] its reader, as handed out by the two key readers.
            try
            {
                // Only the file and reader counts are compared; on a mismatch nothing is disposed
                // or deleted and false is returned.
                if (filelist.Count == Reader.Count)
                {
                    for (int i = 0; i < filelist.Count; i++)
                    {
                        // The path decides the reader type: paths containing "DeviceID" are cast
                        // to StreamReader and all others to BinaryReader, so a reader of the other
                        // kind at that index throws and lands in the catch.
                        if (filelist[i].ToString().Contains("DeviceID"))
                        { ((StreamReader)Reader[i]).Dispose(); }
                        else
                        { ((BinaryReader)Reader[i]).Dispose(); }
                        ((FileStream)Stream[i]).Dispose();
                        // The stream is disposed before this call because the exclusive lock from
                        // FileShare.None would make the delete fail.
                        File.Delete(filelist[i].ToString());

                    }
                    // True only when every file in the list was deleted.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // On failure every reader and stream is disposed to release the locks; files
                // deleted before the failure stay deleted, and disposing an already disposed
                // reader or stream has no further effect.
                for (int i = 0; i < Reader.Count; i++)
                {
                    if (filelist[i].ToString().Contains("DeviceID"))
                    { ((StreamReader)Reader[i]).Dispose(); }
                    else
                    { ((BinaryReader)Reader[i]).Dispose(); }
                    ((FileStream)Stream[i]).Dispose();
                }
                // False here means some files may already be gone while the rest remain.
                return false;
            }
        }
        //unlock the file stream after does'n writing but with verification error
        public static bool UnlockLocalKeys(ArrayList filelist, ArrayList Stream, ArrayList Reader)
        {
            // Releases the locks without deleting, so the key files stay available; it uses the
            // same path-based cast as DeleteLocalKeys and returns true unless a cast or index
            // throws.
            for (int i = 0; i < Reader.Count; i++)
            {
                if (filelist[i].ToString().Contains("DeviceID"))
                { ((StreamReader)Reader[i]).Dispose(); }
                else
                { ((BinaryReader)Reader[i]).Dispose(); }
                ((FileStream)Stream[i]).Dispose();
            }
            return true;
        }
    }

    /// <summary>
    /// Keeps a plain text log by appending records to a named file.
    /// </summary>
    public class LocalTxtRecord
    {
        //add the record to txt document
        public static bool LocalRecord(string record,string name)
        {
            try
            {
                // name is used as given, so a relative name resolves against the current working
                // directory, e.g. "log" writes log.txt there.
                string path = name + ".txt";
                if (File.Exists(path))
                {
                    // An existing file gets a line break before each record, so records sit one
                    // per line with no trailing newline.
                    FileStream fs_record = new FileStream(path, FileMode.Append);
                    // Encoding.Default depends on the platform and system settings, so the bytes
                    // written can differ between machines.
                    byte[] bt_record = Encoding.Default.GetBytes("\r\n" + record);
                    fs_record.Write(bt_record, 0, bt_record.Length);//参数1，写入的字节数组，参数2，从0开始，参数3，写入的字节数 
                    fs_record.Flush();//清除缓冲区的数据到流中 
                    fs_record.Close();
                }
                else
                {
                    // A new file starts with the record itself, without a leading line break.
                    FileStream fs_record = new FileStream(path, FileMode.Create);
                    byte[] bt_record = Encoding.Default.GetBytes(record);
                    fs_record.Write(bt_record, 0, bt_record.Length);
                    fs_record.Flush();
                    fs_record.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                // Any I/O error is reported only as false; the exception text is not kept.
                return false;
            }
        }
    }
}
