/*
 * Checks the byte sizes of key files in a folder, and packs a JSON set of device keys into one
 * binary EEPROM key image saved under the application's burningkey folder. CreateEEPROMKey parses
 * the JSON and counts the non-empty keys to size a header. For each present key, in a fixed order,
 * it appends an 11-byte header entry (type, big-endian offset, two-byte length, CRC32) and queues
 * the key's bytes as data. The header is closed with its own CRC32, the data follows, and Savefile
 * writes the result to a per-order folder under a name built from MAC and DID. Countfile works
 * separately, on files already on disk.
 */
using Newtonsoft.Json.Linq;
using SXLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LorviNo
{
    /// <summary>
    /// Holds only static members, so callers use it without creating an instance.
    /// </summary>
    class Countkey
    {
        /// <summary>
        /// 判断文件下对应key的size是否符合规则
        /// </summary>
        /// <param name="path">文件夹路径</param>
        /// <param name="Type">对应key</param>
        /// <param name="result">输出错误的文件信息</param>
        /// <returns></returns>
        public static bool Countfile(string path, string Type, out string result, out int num)
        {
            // Both outs are set before any work, so a folder with no files returns with result
            // null and num zero.
            result = null;
            num = 0;

            DirectoryInfo Folder = new DirectoryInfo(path);
            // GetFiles lists only files directly in the folder, not in subfolders, and throws if
            // the folder doesn't exist; a folder with no files skips the loop and returns true
            // whatever Type is.
            FileInfo[] fileList = Folder.GetFiles();

            foreach (FileInfo fileNext in fileList)
            {
                // num is raised before the check, so on failure it holds the 1-based position of
                // the offending file in GetFiles order; on success it is the total file count.
                num = num + 1;//计算文件数量

                // Type is matched exactly and case-sensitively; each known type maps to one
                // required file length in bytes, and the first file of another length stops the
                // scan with its full path in result.
                switch (Type)
                {
                    case "MAC":
                        if (fileNext.Length != 6)
                        {
                            result = fileNext.FullName + "length don't match MAC 6 byte rules";
                            return false;
                        }
                        break;

                    case "DID":
                        if (fileNext.Length != 40)
                        {
                            result = fileNext.FullName + "length don't match DID 40 byte rules";
                            return false;
                        }
                        break;

                    case "ESN":
                        if (fileNext.Length != 140)
                        {
                            result = fileNext.FullName + "length don't match ESN 140 byte rules";
                            return false;
                        }
                        break;

                    case "burning key":
                        if (fileNext.Length != 224)
                        {
                            result = fileNext.FullName + "length don't match burning key 224 byte rules";
                            return false;
                        }
                        break;

                    // An unrecognised Type fails on the first file, so num is 1 in that case.
                    default:
                        result = "Can find the key type";
                        return false;
                }
            }
            // Reached only when every file matched the required length.
            return true;
        }

        public static bool CreateEEPROMKey(string keys, string order, out string keyinfo, out string error)
        {
            // Both outs are set first so they are defined on the exception path as well; keyinfo
            // then gathers the included key names separated by semicolons.
            error = "";
            keyinfo = "";
            try
            {
                // Parsing, the field reads, hex decoding and the file save all sit inside this
                // try, so an exception from any of them lands in the catch.
                JObject keyslist = JObject.Parse(keys);
                string did = keyslist["did"].Value<string>();
                // Dashes are dropped so a MAC like 00-11-22-33-44-55 becomes twelve hex digits,
                // and this dash-free text is also used in the output file name.
                string mac = keyslist["mac"].Value<string>().Replace("-", "");
                string esn = keyslist["esn"].Value<string>();
                string hdcp = keyslist["hdcp"].Value<string>().Trim();
                string hdcp22 = keyslist["hdcp22"].Value<string>().Trim();
                string widi = keyslist["widi"].Value<string>().Trim();
                string Widevine = keyslist["widevine"].Value<string>().Trim();
                string CI = keyslist["cikey"].Value<string>().Trim();
                string Attestation = keyslist["attestation"].Value<string>().Trim();
                string MGK = keyslist["mgk"].Value<string>().Trim();
                // HDCP22 and WiDi are written with the same type code and share buffers below, so
                // a package holding both is rejected before anything is built.
                if (hdcp22.Length > 0 && widi.Length > 0)
                {
                    error = "Key包里面同时包含HDCP22和WiDikey，请检查！";
                    return false;
                }
                // Counts the non-empty keys; the header size depends on this count, so it must
                // agree with the blocks below, which add one entry each under the same conditions.
                int keycount = 0;
                if (did.Length > 0)
                {
                    keycount += 1;
                }
                if (mac.Length > 0)
                {
                    keycount += 1;
                }
                if (esn.Length > 0)
                {
                    keycount += 1;
                }
                if (hdcp.Length > 0)
                {
                    keycount += 1;
                }
                if (hdcp22.Length > 0)
                {
                    keycount += 1;
                }
                if (widi.Length > 0)
                {
                    keycount += 1;
                }
                if (Widevine.Length > 0)
                {
                    keycount += 1;
                }
                if (CI.Length > 0)
                {
                    keycount += 1;
                }
                if (Attestation.Length > 0)
                {
                    keycount += 1;
                }
                if (MGK.Length > 0)
                {
                    keycount += 1;
                }
                // keyprelenth and keydatalenth together track the running data offset: after each
                // key, keyprelenth becomes that key's offset and keydatalenth its length, so the
                // next key's offset is their sum.
                int keydatalenth = 0;
                // Header layout is one count byte, then 11 bytes per key (1 type, 4 offset, 2
                // length, 4 CRC), then a 4-byte header CRC, so the first data byte sits at 5 + 11
                // × count; with only MAC and DID present that is 27.
                int keyprelenth = 5 + keycount * 11;
                // keylist collects the header and keydatalist the key bytes; they are joined only
                // after the header CRC is computed.
                List<Byte> keylist = new List<Byte>();
                List<Byte> keydatalist = new List<Byte>();
                // Each per-key buffer is filled only inside the block for a key that is present.
                byte[] macbyte = null;
                byte[] macCRC = null;
                byte[] mactotalKeyLenth = new byte[1];
                byte[] macaddress = new byte[1];
                byte[] didbyte = null;
                byte[] didCRC = null;
                byte[] didtotalKeyLenth = new byte[1];
                byte[] didaddress = new byte[1];
                byte[] hdcpbyte = null;
                byte[] hdcpCRC = null;
                byte[] hdcptotalKeyLenth = new byte[1];
                byte[] hdcpaddress = new byte[1];
                byte[] hdcp22byte = null;
                byte[] hdcp22CRC = null;
                byte[] hdcp22totalKeyLenth = new byte[1];
                byte[] hdcp22address = new byte[1];
                byte[] esnbyte = null;
                byte[] esnCRC = null;
                byte[] esntotalKeyLenth = new byte[1];
                byte[] esnaddress = new byte[1];
                byte[] Widevinebyte = null;
                byte[] WidevineCRC = null;
                byte[] WidevinetotalKeyLenth = new byte[1];
                byte[] Widevineaddress = new byte[1];
                byte[] CIbyte = null;
                byte[] CICRC = null;
                byte[] CItotalKeyLenth = new byte[1];
                byte[] CIaddress = new byte[1];
                byte[] Attestationbyte = null;
                byte[] AttestationCRC = null;
                byte[] AttestationtotalKeyLenth = new byte[1];
                byte[] Attestationaddress = new byte[1];
                byte[] MGKbyte = null;
                byte[] MGKCRC = null;
                byte[] MGKtotalKeyLenth = new byte[1];
                byte[] MGKaddress = new byte[1];
                // The first byte starts at zero and is incremented once per included key, so it
                // ends up holding the key count.
                byte ver = 0x00;
                keylist.Add(ver);
                // Blocks run in a fixed order (MAC, DID, HDCP, HDCP22, WiDi, ESN, Widevine, CI,
                // Attestation, MGK); header entries and data are appended in that same order,
                // which the offset arithmetic depends on.
                if (mac.Length > 0)
                {
                    keyinfo += "MAC;";
                    // MAC text is hex-decoded with SerialInit.HexToByte, and its CRC32 is taken
                    // over the decoded bytes.
                    macbyte = SerialInit.HexToByte(mac);
                    macCRC = BitConverter.GetBytes(CRC32.GetCRC32(macbyte));
                    // BitConverter yields host byte order; reversing puts the most significant
                    // byte first on a little-endian host, the order used for every CRC and offset
                    // in the image.
                    Array.Reverse(macCRC);
                    keylist[0] += 1;
                    // Type code 0 marks the MAC entry.
                    keylist.Add(0);
                    // Offset of this key's data from the start of the image; for the first key it
                    // equals the header size, since keydatalenth is still 0.
                    macaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(macaddress);
                    keylist.AddRange(macaddress);
                    mactotalKeyLenth = CommonMethod.InttoBytelist(macbyte.Length);
                    // The length field is two bytes, so a one-byte length from InttoBytelist gets
                    // a leading zero: 6 becomes 00 06.
                    if (mactotalKeyLenth.Length == 1)
                    {
                        mactotalKeyLenth = new byte[2] { 0, mactotalKeyLenth[0] };
                    }
                    keylist.AddRange(mactotalKeyLenth);
                    keylist.AddRange(macCRC);
                    keydatalist.AddRange(macbyte);
                    keydatalenth = macbyte.Length;
                    // keyprelenth takes this key's offset, read back from the bytes just written,
                    // ready for the next key's sum.
                    keyprelenth = CommonMethod.BytelisttoInt(macaddress);
                }
                if (did.Length > 0)
                {
                    keyinfo += "DID;";
                    // Unlike the other keys, DID is ASCII-encoded text rather than hex-decoded, so
                    // a 40-character DID yields 40 bytes.
                    didbyte = System.Text.Encoding.ASCII.GetBytes(did);
                    didCRC = BitConverter.GetBytes(CRC32.GetCRC32(didbyte));
                    Array.Reverse(didCRC);
                    keylist[0] += 1;
                    keylist.Add(1);
                    // Example with MAC and DID only: a 6-byte MAC sits at 27, so DID's offset is
                    // 27 + 6 = 33.
                    didaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(didaddress);
                    keylist.AddRange(didaddress);
                    didtotalKeyLenth = CommonMethod.InttoBytelist(didbyte.Length);
                    if (didtotalKeyLenth.Length == 1)
                    {
                        didtotalKeyLenth = new byte[2] { 0, didtotalKeyLenth[0] };
                    }
                    keylist.AddRange(didtotalKeyLenth);
                    keylist.AddRange(didCRC);
                    keydatalist.AddRange(didbyte);
                    keydatalenth = didbyte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(didaddress);
                }

                if (hdcp.Length > 0)
                {
                    keyinfo += "HDCP;";
                    hdcpbyte = SerialInit.HexToByte(hdcp);
                    hdcpCRC = BitConverter.GetBytes(CRC32.GetCRC32(hdcpbyte));
                    Array.Reverse(hdcpCRC);
                    keylist[0] += 1;
                    // Type code 4 marks the HDCP entry.
                    keylist.Add(4);
                    hdcpaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(hdcpaddress);
                    keylist.AddRange(hdcpaddress);
                    hdcptotalKeyLenth = CommonMethod.InttoBytelist(hdcpbyte.Length);
                    if (hdcptotalKeyLenth.Length == 1)
                    {
                        hdcptotalKeyLenth = new byte[2] { 0, hdcptotalKeyLenth[0] };
                    }
                    keylist.AddRange(hdcptotalKeyLenth);
                    keylist.AddRange(hdcpCRC);
                    keydatalist.AddRange(hdcpbyte);
                    keydatalenth = hdcpbyte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(hdcpaddress);
                }

                if (hdcp22.Length > 0)
                {
                    keyinfo += "HDCP22;";
                    hdcp22byte = SerialInit.HexToByte(hdcp22);
                    hdcp22CRC = BitConverter.GetBytes(CRC32.GetCRC32(hdcp22byte));
                    Array.Reverse(hdcp22CRC);
                    keylist[0] += 1;
                    // Type code 5 marks the HDCP22 entry.
                    keylist.Add(5);
                    hdcp22address = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(hdcp22address);
                    keylist.AddRange(hdcp22address);
                    hdcp22totalKeyLenth = CommonMethod.InttoBytelist(hdcp22byte.Length);
                    if (hdcp22totalKeyLenth.Length == 1)
                    {
                        hdcp22totalKeyLenth = new byte[2] { 0, hdcp22totalKeyLenth[0] };
                    }
                    keylist.AddRange(hdcp22totalKeyLenth);
                    keylist.AddRange(hdcp22CRC);
                    keydatalist.AddRange(hdcp22byte);
                    keydatalenth = hdcp22byte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(hdcp22address);
                }

                if (widi.Length > 0)
                {
                    keyinfo += "WiDi;";
                    // WiDi reuses the HDCP22 buffers and type code 5; the earlier conflict check
                    // means at most one of the two blocks ever runs.
                    hdcp22byte = SerialInit.HexToByte(widi);
                    hdcp22CRC = BitConverter.GetBytes(CRC32.GetCRC32(hdcp22byte));
                    Array.Reverse(hdcp22CRC);
                    keylist[0] += 1;
                    keylist.Add(5);
                    hdcp22address = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(hdcp22address);
                    keylist.AddRange(hdcp22address);
                    hdcp22totalKeyLenth = CommonMethod.InttoBytelist(hdcp22byte.Length);
                    if (hdcp22totalKeyLenth.Length == 1)
                    {
                        hdcp22totalKeyLenth = new byte[2] { 0, hdcp22totalKeyLenth[0] };
                    }
                    keylist.AddRange(hdcp22totalKeyLenth);
                    keylist.AddRange(hdcp22CRC);
                    keydatalist.AddRange(hdcp22byte);
                    keydatalenth = hdcp22byte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(hdcp22address);
                }
                if (esn.Length > 0)
                {
                    keyinfo += "ESN;";
                    esnbyte = SerialInit.HexToByte(esn);
                    esnCRC = BitConverter.GetBytes(CRC32.GetCRC32(esnbyte));
                    Array.Reverse(esnCRC);
                    keylist[0] += 1;
                    // Type code 7 marks the ESN entry.
                    keylist.Add(0x07);
                    esnaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(esnaddress);
                    keylist.AddRange(esnaddress);
                    esntotalKeyLenth = CommonMethod.InttoBytelist(esnbyte.Length);
                    if (esntotalKeyLenth.Length == 1)
                    {
                        esntotalKeyLenth = new byte[2] { 0, esntotalKeyLenth[0] };
                    }
                    keylist.AddRange(esntotalKeyLenth);
                    keylist.AddRange(esnCRC);
                    keydatalist.AddRange(esnbyte);
                    keydatalenth = esnbyte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(esnaddress);
                }
                // Widevine, CI, Attestation and MGK follow the same steps as above, with type
                // codes 8, 9, 0x0E and 0x0F.
                if (Widevine.Length > 0)
                {
                    keyinfo += "Widevine;";
                    Widevinebyte = SerialInit.HexToByte(Widevine);
                    WidevineCRC = BitConverter.GetBytes(CRC32.GetCRC32(Widevinebyte));
                    Array.Reverse(WidevineCRC);
                    keylist[0] += 1;
                    keylist.Add(0x08);
                    Widevineaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(Widevineaddress);
                    keylist.AddRange(Widevineaddress);
                    WidevinetotalKeyLenth = CommonMethod.InttoBytelist(Widevinebyte.Length);
                    if (WidevinetotalKeyLenth.Length == 1)
                    {
                        WidevinetotalKeyLenth = new byte[2] { 0, WidevinetotalKeyLenth[0] };
                    }
                    keylist.AddRange(WidevinetotalKeyLenth);
                    keylist.AddRange(WidevineCRC);
                    keydatalist.AddRange(Widevinebyte);
                    keydatalenth = Widevinebyte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(Widevineaddress);
                }
                if (CI.Length > 0)
                {
                    keyinfo += "CI_plus;";
                    CIbyte = SerialInit.HexToByte(CI);
                    CICRC = BitConverter.GetBytes(CRC32.GetCRC32(CIbyte));
                    Array.Reverse(CICRC);
                    keylist[0] += 1;
                    keylist.Add(0x09);
                    CIaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(CIaddress);
                    keylist.AddRange(CIaddress);
                    CItotalKeyLenth = CommonMethod.InttoBytelist(CIbyte.Length);
                    if (CItotalKeyLenth.Length == 1)
                    {
                        CItotalKeyLenth = new byte[2] { 0, CItotalKeyLenth[0] };
                    }
                    keylist.AddRange(CItotalKeyLenth);
                    keylist.AddRange(CICRC);
                    keydatalist.AddRange(CIbyte);
                    keydatalenth = CIbyte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(CIaddress);
                }
                if (Attestation.Length > 0)
                {
                    keyinfo += "Attestation;";
                    Attestationbyte = SerialInit.HexToByte(Attestation);
                    AttestationCRC = BitConverter.GetBytes(CRC32.GetCRC32(Attestationbyte));
                    Array.Reverse(AttestationCRC);
                    keylist[0] += 1;
                    keylist.Add(0x0E);
                    Attestationaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(Attestationaddress);
                    keylist.AddRange(Attestationaddress);
                    AttestationtotalKeyLenth = CommonMethod.InttoBytelist(Attestationbyte.Length);
                    if (AttestationtotalKeyLenth.Length == 1)
                    {
                        AttestationtotalKeyLenth = new byte[2] { 0, AttestationtotalKeyLenth[0] };
                    }
                    keylist.AddRange(AttestationtotalKeyLenth);
                    keylist.AddRange(AttestationCRC);
                    keydatalist.AddRange(Attestationbyte);
                    keydatalenth = Attestationbyte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(Attestationaddress);
                }
                if (MGK.Length > 0)
                {
                    keyinfo += "MGK;";
                    MGKbyte = SerialInit.HexToByte(MGK);
                    MGKCRC = BitConverter.GetBytes(CRC32.GetCRC32(MGKbyte));
                    Array.Reverse(MGKCRC);
                    keylist[0] += 1;
                    keylist.Add(0x0F);
                    MGKaddress = BitConverter.GetBytes(keyprelenth + keydatalenth);
                    Array.Reverse(MGKaddress);
                    keylist.AddRange(MGKaddress);
                    MGKtotalKeyLenth = CommonMethod.InttoBytelist(MGKbyte.Length);
                    if (MGKtotalKeyLenth.Length == 1)
                    {
                        MGKtotalKeyLenth = new byte[2] { 0, MGKtotalKeyLenth[0] };
                    }
                    keylist.AddRange(MGKtotalKeyLenth);
                    keylist.AddRange(MGKCRC);
                    keydatalist.AddRange(MGKbyte);
                    keydatalenth = MGKbyte.Length;
                    keyprelenth = CommonMethod.BytelisttoInt(MGKaddress);
                }

                // The header is copied out as it stands (count byte plus entries) so its CRC32
                // covers exactly those bytes, before the CRC itself is appended.
                Byte[] keyheadtemp = new byte[keylist.Count];
                keylist.CopyTo(keyheadtemp);
                //计算总得KEY Object 头的CRC
                byte[] keyheadcrc = BitConverter.GetBytes(CRC32.GetCRC32(keyheadtemp));
                Array.Reverse(keyheadcrc);
                //将KEY Object 头的CRC加到KEY Object 头后面
                keylist.AddRange(keyheadcrc);
                // Key data goes after the header CRC, which is where the offsets computed above
                // point.
                byte[] keydata = new byte[keydatalist.Count];
                keydatalist.CopyTo(keydata);
                keylist.AddRange(keydata);
                byte[] keyall = new byte[keylist.Count];
                keylist.CopyTo(keyall);
                // Saved under the order folder with a name made of the dash-free MAC followed by
                // the DID; a second call with the same pair overwrites the file.
                Savefile(keyall, order, mac + did);
                return true;
            }
            catch (Exception e)
            {
                // Only the exception message is logged; error stays empty on this path, so callers
                // see just false.
                Log.WriteErrorLog("\r\n合成EEPROM KEY失败:\r\n" + e.Message);
                return false;
            }
        }

        static byte[] head1 = new byte[8] { 0x03, 0x00, 0x00, 0x00, 0x00, 0x26, 0x00, 0x06 };
        static byte[] head2 = new byte[7] { 0x01, 0x00, 0x00, 0x00, 0x2c, 0x00, 0x28 };
        static byte[] head3 = new byte[7] { 0x07, 0x00, 0x00, 0x00, 0x54, 0x00, 0x8c };
        static byte[] FirstAddress = new byte[] { 0x00, 0x00, 0x00, 0x26 };

        /// <summary>
        /// 保存key到文件夹下
        /// </summary>
        /// <param name="data">key的byte数组</param>
        /// <param name="filename">保存的文件路径</param>
        public static void Savefile(byte[] data, string order, string filename)
        {
            // The per-order folder under the application base directory is created on first use.
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order))
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order);
            }

            // FileMode.Create replaces any existing file of the same name, and the name is used as
            // given, with no extension added.
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "\\burningkey\\" + order + "\\" + filename, FileMode.Create);
            fs.Write(data, 0, data.Length);
            fs.Close();
        }
    }
}
