/*
 * Builds command frames for a device on a serial port, writes them, and parses the device's
 * acknowledgement and, when asked, a reply frame. Each public method only picks a head, command id
 * and parameter bytes and passes them to Sendcmd, which adds a length and a CRC16, writes the
 * frame, searches the input for a five-byte ACK and then optionally reads a reply whose payload
 * comes back in data. Reading wrappers then check and strip the first payload byte, and checking
 * wrappers compare the payload with a fixed status. The static SerialTimeout sets how long delay
 * polls for input. Every call reports through a bool plus error text, with the raw received bytes
 * in result.
 */
using System;
using System.IO.Ports;
using System.Threading;
using SXLibrary;
using System.Collections;
using System.Linq;
using System.Text;

namespace LorviNo
{
    /// <summary>
    /// Everything is static, so SerialTimeout and the port settings changed here, such as
    /// ReadTimeout, are shared by all callers; the port is passed in already open and these methods
    /// neither open nor close it.
    /// </summary>
    class SerialCMD
    {
        /// <summary>
        /// Read by delay as a number of seconds: Max = SerialTimeout * 20 polls of 50 ms, so 3
        /// gives 60 polls, about 3 s. Left at its default of 0, delay does not wait at all except
        /// for command id 0x10.
        /// </summary>
        public static int SerialTimeout { get; set; }

        /// <summary>
        /// Command id 0x10 with parameter 0x01, acknowledgement only (receive2 false), so data
        /// stays the zeroed 20480-byte buffer Sendcmd allocates. This single-byte id 0x10 also
        /// makes delay use its fixed 20-poll limit, about 1 s, instead of SerialTimeout.
        /// </summary>
        public static bool EnterFactory(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x10 }, new byte[] { 0x01 }, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Same frame as EnterFactory except for the parameter 0x00; on the wire it is aa, 06, 10,
        /// 00 and the CRC bytes, where 6 counts head and length byte (2), id (1), parameter (1) and
        /// 2 for the CRC.
        /// </summary>
        public static bool LeaveFactory(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x10 }, new byte[] { 0x00 }, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Command 0x16 with parameter 0x02; success only means the positive ACK came back, nothing
        /// else is checked.
        /// </summary>
        public static bool WBInit(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x16 }, new byte[] { 0x02 }, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Sleeps a fixed 3 s before every send, on top of delay's polling, so one call costs at
        /// least 3 s. The reply payload is returned as parsed, with no check of its first byte.
        /// </summary>
        public static bool GetProjectID(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            System.Threading.Thread.Sleep(3000);
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x84 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime));
        }
        /// <summary>
        /// The 0x57 reply payload is returned unchecked and may be empty if the device sends a
        /// frame shorter than five bytes.
        /// </summary>
        public static bool GetSoftVersion(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x57 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// The 0xbe read is shared by many getters: the parameter picks the item and the device
        /// echoes it as the first payload byte. Here 0x01 is sent and expected back; on a match the
        /// echo is dropped, so a payload 01 xx yy becomes xx yy. An empty payload makes data[0]
        /// throw IndexOutOfRangeException, which is outside Sendcmd's try and reaches the caller.
        /// </summary>
        public static bool GetDeviceId(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x01 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x01)
                {
                    // Skip(1).Take(Length - 1) keeps every byte after the echoed item code.
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    // Sendcmd succeeded but the echo differed; result still holds the raw frames
                    // and data keeps the unstripped payload for diagnosis.
                    error = "返回did类型错误，应为01";
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Command 0x8c with parameter 0x00; the payload is returned without checking its first
        /// byte.
        /// </summary>
        public static bool GetClientType(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x8c }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Same 0xbe read as GetDeviceId with item code 0x00, which must come back as the first
        /// payload byte before it is removed.
        /// </summary>
        public static bool GetMAC(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x00)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回MAC类型错误，应为00";
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Passes TwoLengthBit true, so Sendcmd parses the reply with a two-byte head and a 16-bit
        /// length and can take payloads over 255 bytes; the payload is returned without an
        /// item-code check.
        /// </summary>
        public static bool GetHDCPKey(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xee }, new byte[] { 0x00 }, true, true, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Sends 0xe7 with 0x00 in the two-byte-length form; GetWidi builds the identical frame, so
        /// both get the same reply.
        /// </summary>
        public static bool GetHDCPKey22(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xe7 }, new byte[] { 0x00 }, true, true, out result, out data, out error, waitTime));
        }
        /// <summary>
        /// 读WIDI密钥
        /// </summary>
        public static bool GetWidi(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xe7 }, new byte[] { 0x00 }, true, true, out result, out data, out error, waitTime));
        }
        /// <summary>
        /// Item 0x06 of the 0xbe read, parsed with a one-byte length; GetMGKKey sends the same
        /// bytes but parses the reply as a two-byte-length frame.
        /// </summary>
        public static bool GetNetflixESN(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x06 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x06)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回NetflixESN类型错误，应为06";
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// The 0xec read with item 0x00 and a two-byte-length reply; the first payload byte must
        /// echo 0x00 and is removed. GetCiKey uses the same command with 0x01.
        /// </summary>
        public static bool GetWidevine(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xec }, new byte[] { 0x00 }, true, true, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x00)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Widevine类型错误，应为00";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetCiKey(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xec }, new byte[] { 0x01 }, true, true, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x01)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回CiKey类型错误，应为01";
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Same command bytes as GetNetflixESN (0xbe, 0x06) but with TwoLengthBit true, so the
        /// reply is expected with a two-byte head and 16-bit length.
        /// </summary>
        public static bool GetMGKKey(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x06 }, true, true, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x06)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回MGKKey类型错误，应为06";
                    return false;
                }
            }
            else
                return false;
        }


        /// <summary>
        /// The 0x97 read with item 0x00; GetShopLanguage uses 0x01 and GetChannel 0x13 on the same
        /// command.
        /// </summary>
        public static bool GetOSDLanguage(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x97 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x00)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回OSD language类型错误，应为00";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetShopLanguage(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x97 }, new byte[] { 0x01 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x01)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回SHOP language类型错误，应为01";
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Unlike the other two 0x97 reads, the first payload byte is neither checked nor stripped,
        /// so data still starts with whatever the device put first.
        /// </summary>
        public static bool GetChannel(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x97 }, new byte[] { 0x13 }, true, false, out result, out data, out error, waitTime));
        }


        /// <summary>
        /// Setters pass receive2 false, so success is only the positive ACK, and the caller's param
        /// goes into the frame unchanged right after the command id. With a one-byte head the whole
        /// frame must fit in 255 bytes, as Sendcmd's Convert.ToByte throws OverflowException above
        /// that, before its try.
        /// </summary>
        public static bool SetProjectId(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x70 }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool SetDeviceID(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xb2 }, param, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// The MAC bytes are sent exactly as given; no length or format is checked here.
        /// </summary>
        public static bool SetMAC(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xb3 }, param, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// The two-byte head aa fe makes Sendcmd write a 16-bit length, so large key blobs fit: a
        /// 300-byte param gives 2*2 + 300 + 1 + 2 = 307, sent as 0x01, 0x33.
        /// </summary>
        public static bool SetHDCPKey(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa, 0xfe }, new byte[] { 0x86 }, param, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Same head as SetHDCPKey with command id 0xe4; SetWidi sends identical bytes.
        /// </summary>
        public static bool SetHDCPKey22(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa, 0xfe }, new byte[] { 0xe4 }, param, false, false, out result, out data, out error, waitTime));
        }
        /// <summary>
        /// The second id byte 0x00 sits in CMDID rather than param, but Sendcmd writes id and param
        /// back to back, so the device sees 99 00 followed by the caller's bytes. Other setters
        /// below reuse 0x99 with other second bytes.
        /// </summary>
        public static bool SetNetflixESN(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x00 }, param, false, false, out result, out data, out error, waitTime));
        }
        /// <summary>
        /// 写WIDI密钥
        /// </summary>
        public static bool SetWidi(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa,0xfe }, new byte[] { 0xe4 }, param, false, false, out result, out data, out error, waitTime));
        }
        /// <summary>
        /// Two-byte head and two-byte id e9 00; SetCiKey uses e9 01, and SetAttestationKey and
        /// SetFireTVFairplay reuse e9 with 0D and 0E.
        /// </summary>
        public static bool SetWidevine(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa, 0xfe }, new byte[] { 0xe9, 0x00 }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool SetCiKey(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa, 0xfe }, new byte[] { 0xe9, 0x01 }, param, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Command bytes 99 00 as in SetNetflixESN, but with the two-byte head, so the length field
        /// is 16-bit and the frame is two bytes longer for the same param.
        /// </summary>
        public static bool SetMGKKey(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa, 0xfe }, new byte[] { 0x99, 0x00 }, param, false, false, out result, out data, out error, waitTime));
        }



        /// <summary>
        /// Sends the 0xb4 status query and expects one status byte. The accepted values 01, 03, 05,
        /// 07 are exactly those in 0 to 7 with bit 0 set, so 0x03 passes both this and
        /// CheckDeviceId, while 0x09 fails although bit 0 is set.
        /// </summary>
        public static bool CheckMAC(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xb4 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 1)
                {
                    if (data[0] == 0x01 || data[0] == 0x03 || data[0] == 0x05 || data[0] == 0x07)
                    {
                        return true;
                    }
                }
                // Reached both for a payload that is not one byte long and for a status without
                // the bit; this message replaces Sendcmd's empty error.
                error = "Mac haven't been installed";
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Same 0xb4 query as CheckMAC; passes for 02, 03, 06, 07, the values in 0 to 7 with bit 1
        /// set.
        /// </summary>
        public static bool CheckDeviceId(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xb4 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 1)
                {
                    if (data[0] == 0x02 || data[0] == 0x03 || data[0] == 0x06 || data[0] == 0x07)
                    {
                        return true;
                    }
                }
                error = "Diveice ID haven't been installed";
                return false;
            }
            else
                return false;
        }
        /// <summary>
        /// The 0x87 query passes only on a payload of exactly one byte equal to 0x01; a longer
        /// payload fails even if it starts with 0x01.
        /// </summary>
        public static bool CheckHDCP(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x87 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 1)
                {
                    if (data[0] == 0x01)
                    {
                        return true;
                    }
                }
                error = "HDCP KEY check fail,return status shoule be 0x01";
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Expects a two-byte payload: the echoed item 0x00, then status 0x01. CheckMGKkey sends
        /// the same query and applies the same test.
        /// </summary>
        public static bool CheckNetflixESN(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x00 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "ESN return status fail,should be 0x00,0x01";
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Same 0xe5 query and pass rule as CheckHDCP22, so the two cannot give different answers
        /// for one reply.
        /// </summary>
        public static bool CheckWidi(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xe5 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 1)
                {
                    if (data[0] == 0x01)
                    {
                        return true;
                    }
                }
                error = "WiDi KEY check fail,return status shoule be 0x01";
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// The 0xea status query with item 0x00, passing on echo then 0x01; CheckCikey,
        /// CheckAttestationKey and CheckFireTVFairplay use the same command with items 0x01, 0x0D
        /// and 0x0E.
        /// </summary>
        public static bool CheckWidevine(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xea }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x00 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "Widevine return status fail,should be 0x00,0x01";
                return false;
            }
            else
                return false;
        }

        public static bool CheckCikey(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xea }, new byte[] { 0x01 }, true, false, out result, out data, out error, waitTime))

            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x01 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "Ci return status fail,should be 0x01,0x01";
                return false;
            }
            else
                return false;
        }

        public static bool CheckMGKkey(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x00 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "MGK return status fail,should be 0x00,0x01";
                return false;
            }
            else
                return false;
        }

        public static bool CheckHDCP22(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xe5 }, new byte[] { 0x00 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 1)
                {
                    if (data[0] == 0x01)
                    {
                        return true;
                    }
                }
                error = "HDCP22 KEY check fail,return status shoule be 0x01";
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Command 0x13 with 0x01; StopWarmUpMode sends 0x00. Both wait for the ACK only.
        /// </summary>
        public static bool StartWarmUpMode(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x13 }, new byte[] { 0x01 }, false, false, out result, out data, out error, waitTime));
        }
        public static bool StopWarmUpMode(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x13 }, new byte[] { 0x00 }, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Ids 96 00 here and 96 01 in SetShopLanguage carry the item code; the language bytes come
        /// from param.
        /// </summary>
        public static bool SetOSDLanguage(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x96, 0x00 }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool SetShopLanguage(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x96, 0x01 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetChannel(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x15 }, param, false, false, out result, out data, out error, waitTime));
        }
        /// <summary>
        /// Four-byte command id whose third byte picks the mode: 01 here, 02 in SetWBCool, 03 in
        /// SetWBWarm. With the one-byte head the length is 2 + 4 + param + 2, so a 3-byte param
        /// gives 11.
        /// </summary>
        public static bool SetWBNormal(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x4D, 0x04, 0x01, 0x01 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetWBCool(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x4D, 0x04, 0x02, 0x01 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetWBWarm(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x4D, 0x04, 0x03, 0x01 }, param, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// These 0x99 setters differ only in the second id byte (11, 12, 13, 14, 15, 19 in this
        /// group); param goes out as raw bytes, so any text must be encoded by the caller.
        /// </summary>
        public static bool SetROKUBrand(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x11 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetROKURegion(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x12 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetROKUSupportURL(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x13 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetROKUSupportPhone(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x14 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetROKUProductionDate(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x15 }, param, false, false, out result, out data, out error, waitTime));
        }
        public static bool SetROKURemoteType(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x19 }, param, false, false, out result, out data, out error, waitTime));
        }

        /// <summary>
        /// Status checks in this group send 0x9a with an item code and pass only when the payload
        /// is exactly that code followed by 0x01. The code 0x0B here differs from the 0x11 used by
        /// SetROKUBrand and the 0x10 used by GetROKUBrand.
        /// </summary>
        public static bool CheckROKUBrand(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x0B }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x0B && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "ROKU Brand check fail,return status shoule be 0x0B ,0x01";
                return false;
            }
            else
                return false;
        }

        public static bool CheckROKUSupportURL(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x0D }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x0D && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "ROKU Support URL check fail,return status shoule be 0x0D ,0x01";
                return false;
            }
            else
                return false;
        }
        public static bool CheckROKURegion(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x0C }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x0C && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "ROKU Region check fail,return status shoule be 0x0C ,0x01";
                return false;
            }
            else
                return false;
        }
        public static bool CheckROKUSupportPhone(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x0E }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x0E && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "ROKU Support Phone check fail,return status shoule be 0x0E ,0x01";
                return false;
            }
            else
                return false;
        }
        public static bool CheckROKUProductionDate(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x0F }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x0F && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "Production Date check fail,return status shoule be 0x0F ,0x01";
                return false;
            }
            else
                return false;
        }
        /// <summary>
        /// Checks with item 0x13, while GetROKURemoteType reads with 0x18 and SetROKURemoteType
        /// writes with 99 19.
        /// </summary>
        public static bool CheckROKURemoteType(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x13 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x13 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "Remote type check fail,return status shoule be 0x13 ,0x01";
                return false;
            }
            else
                return false;
        }


        /// <summary>
        /// The 0xbe read with item 0x10; the getters below use 0x11 to 0x14 and 0x18, each
        /// requiring its own code echoed before stripping it.
        /// </summary>
        public static bool GetROKUBrand(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x10 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x10)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回brand类型错误，应为10";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetROKURegion(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x11 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x11)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Region类型错误，应为11";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetROKUSupportURL(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x12 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x12)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Support URL类型错误，应为12";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetROKUSupportPhone(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x13 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x13)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Support Phone类型错误，应为13";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetROKUProductionDate(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x14 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x14)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Production Date类型错误，应为14";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetROKURemoteType(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x18 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x18)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Remote Type类型错误，应为0x18";
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Id 99 09; CheckModelName uses item 0x08 and GetModelName reads with 0x0e.
        /// </summary>
        public static bool SetModelName(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x09 }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool CheckModelName(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x08 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x08 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "Model name check fail,return status shoule be 0x08 ,0x01";
                return false;
            }
            else
                return false;
        }

        public static bool GetModelName(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x0e }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x0e)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Model name类型错误，应为0E";
                    return false;
                }
            }
            else
                return false;
        }


        /// <summary>
        /// Two-byte head with id e9 0D; the key blob is param, and the 16-bit length lets it exceed
        /// 255 bytes.
        /// </summary>
        public static bool SetAttestationKey(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa, 0xfe }, new byte[] { 0xe9, 0x0D }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool CheckAttestationKey(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xea }, new byte[] { 0x0D }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x0D && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "Attestation Key return status fail,should be 0x0D,0x01";
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// CMDID carries both bytes ec 0D and param is empty; since Sendcmd writes id and param
        /// back to back, the wire bytes match id ec with param 0D, as GetWidevine builds it. The
        /// reply uses the two-byte length form and must echo 0x0D first.
        /// </summary>
        public static bool GetAttestationKey(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xec, 0x0D }, new byte[] { }, true, true, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x0D)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回AttestationKey类型错误，应为0D";
                    return false;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Setters 99 16, 99 17 and 99 18 for this group; the matching checks below use items 0x10,
        /// 0x11, 0x12 and the getters 0x15, 0x16, 0x17.
        /// </summary>
        public static bool SetFireTVWifiMac(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x16 }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool SetFireTVBTMac(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x17 }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool SetFireTVDSN(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x99, 0x18 }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool CheckFireTVWifiMac(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x10 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x10 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "FireTVWifiMac return status fail,should be 0x10,0x01";
                return false;
            }
            else
                return false;
        }

        public static bool CheckFireTVBTMac(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x11 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x11 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "FireTVBTMac return status fail,should be 0x11,0x01";
                return false;
            }
            else
                return false;
        }
        public static bool CheckFireTVDSN(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0x9a }, new byte[] { 0x12 }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x12 && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "FireTVDSN return status fail,should be 0x12,0x01";
                return false;
            }
            else
                return false;
        }

        public static bool GetFireTVWiFi_Mac(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x15 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x15)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回FireTVWiFi_Mac类型错误，应为15";
                    return false;
                }
            }
            else
                return false;
        }
        public static bool GetFireTVBT_Mac(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x16 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x16)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回FireTVBT_Mac类型错误，应为16";
                    return false;
                }
            }
            else
                return false;
        }

        public static bool GetFireTVDSN(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xbe }, new byte[] { 0x17 }, true, false, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x17)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回FireTVDSN类型错误，应为17";
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Writes with e9 0E in the two-byte-head form; CheckFireTVFairplay queries item 0x0E.
        /// </summary>
        public static bool SetFireTVFairplay(SerialPort Comport, byte[] param, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            return (Sendcmd(Comport, new byte[] { 0xaa, 0xfe }, new byte[] { 0xe9, 0x0E }, param, false, false, out result, out data, out error, waitTime));
        }

        public static bool CheckFireTVFairplay(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xea }, new byte[] { 0x0E }, true, false, out result, out data, out error, waitTime))
            {
                if (data.Length == 2)
                {
                    if (data[0] == 0x0E && data[1] == 0x01)
                    {
                        return true;
                    }
                }
                error = "Fairplay return status fail,should be 0x0E,0x01";
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Reads with ec 0F although the setter and check use 0x0E; the first payload byte must be
        /// 0x0F.
        /// </summary>
        public static bool ReadFireTVFairplay(SerialPort Comport, out byte[] result, out byte[] data, out string error, int waitTime)
        {
            if (Sendcmd(Comport, new byte[] { 0xaa }, new byte[] { 0xec, 0x0F }, new byte[] { }, true, true, out result, out data, out error, waitTime))
            {
                if (data[0] == 0x0F)
                {
                    data = data.Skip(1).Take(data.Length - 1).ToArray();
                    return true;
                }
                else
                {
                    error = "返回Fairplay类型错误，应为0F";
                    return false;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Positive acknowledgement matched byte by byte after each command. The two error frames
        /// below share its first two bytes and differ from the third on, which is how Sendcmd tells
        /// the three apart once it has read the third byte.
        /// </summary>
        static byte[] ACKhead = { 0xab, 0x05, 0x0A, 0xdf, 0x4E };
        static byte[] ACKhead2 = { 0xab , 0x05 , 0x0E, 0x9f, 0xCA };//命令错误or无法识别
        static byte[] ACKhead3 = { 0xab , 0x05 , 0x0F , 0x8F, 0xEB };//CRC校验失败
        /// <summary>
        /// receive2 selects whether a reply frame follows the ACK, TwoLengthBit chooses the
        /// two-byte-head, 16-bit-length form for that reply, and waitTime is milliseconds slept
        /// after success only. Returns false with error set for an unknown head width, an error
        /// ACK, or any exception inside the try, including read timeouts.
        /// </summary>
        private static bool Sendcmd(SerialPort Comport, byte[] CMDHead, byte[] CMDID, byte[] param, bool receive2, bool TwoLengthBit, out byte[] result, out byte[] data, out string error, int waitTime)
        {

            // result keeps the ACK at 0 to 4 and the reply frame from 5 on. Its 20480 bytes cap
            // the reply: a Read past the end throws, and the catch turns that into false.
            result = new byte[20480];
            data = new byte[20480];
            error = "";
            // Drops bytes left from earlier exchanges so the ACK search below cannot match a stale
            // frame.
            Comport.DiscardInBuffer();

            // Parts kept in wire order: head, length, id, param; the CRC is appended later.
            ArrayList templist = new ArrayList();
            templist.Add(CMDHead);
            // Total frame length: the head width counts twice because the length field has the
            // same width, plus 2 for the CRC. For head aa, id be, param 01 it is 2 + 1 + 1 + 2 =
            // 6.
            int Lenght = CMDHead.Length * 2 + param.Length + CMDID.Length + 2;
            if (CMDHead.Length == 1)
            {
                // Convert.ToByte throws OverflowException above 255; this runs before the try, so
                // that exception reaches the caller instead of becoming a false result.
                templist.Add(new byte[] { Convert.ToByte(Lenght) });
            }
            else if (CMDHead.Length == 2)
            {
                // High byte first: 307 becomes 307 / 256 = 1 and 307 % 256 = 51, the bytes 0x01,
                // 0x33.
                templist.Add(new byte[] { Convert.ToByte(Lenght / 256), Convert.ToByte(Lenght % 256) });
            }
            else
            {
                // Any other head width is rejected before anything is written to the port.
                error = "无法识别的命令头";
                return false;
            }

            templist.Add(CMDID);
            templist.Add(param);

            ArrayList templist2 = new ArrayList();
            // Sized to the frame minus the two CRC bytes, which is exactly the head, length, id
            // and param bytes gathered next; Convert.ToUInt16 throws OverflowException above
            // 65535, also outside the try.
            byte[] temparry = new byte[Convert.ToUInt16(param.Length + CMDHead.Length * 2 + CMDID.Length)];
            foreach (object o in templist)
            {
                foreach (byte b in (byte[])o)
                    templist2.Add(b);
            }
            // temparry is the CRC input, so the checksum covers head through param, for example aa
            // 06 be 01.
            templist2.CopyTo(temparry);
            try
            {
                // The checksum comes back as a hex string and is turned into bytes before being
                // appended as the last part of the frame.
                string strcrc16 = CRC16.CalcCRC16(temparry);
                templist.Add(SerialInit.HexToByte(strcrc16));
                byte[] SendValue = new byte[] { };
                foreach (byte[] byarry in templist)
                {
                    SendValue = SendValue.Concat(byarry).ToArray();
                }
                Comport.Write(SendValue,0,SendValue.Length);
                Log.WriteInfoLog("Write:" + SerialInit.ByteToHex(SendValue));
                bool correctflag=false;
                // 500 ms per-byte timeout while searching for the ACK; a ReadByte that gets
                // nothing throws TimeoutException, so the loop below ends by a positive ACK, an
                // error ACK or that exception.
                Comport.ReadTimeout = 500;
                // Waits until at least five bytes, one ACK frame, are buffered or the poll limit
                // runs out; delay never fails by itself.
                delay(Comport, CMDID);
                while (true)
                {              
                    // With &&, the second ReadByte runs only if the first byte matched; a
                    // mismatching byte is consumed and the search moves on, so stray bytes before
                    // the ACK are skipped.
                    if (Comport.ReadByte() == ACKhead[0] && Comport.ReadByte() == ACKhead[1])
                    {
                        // Kept in a variable because this third byte decides among the three ACK
                        // types.
                        int readByte = Comport.ReadByte();
                        if (readByte == ACKhead[2])
                        {
                            // A mismatch in the fourth or fifth byte leaves those bytes consumed
                            // and the search resumes.
                            if (Comport.ReadByte() == ACKhead[3] && Comport.ReadByte() == ACKhead[4])
                            {
                                for (int i = 0; i <= 4; i++)
                                {
                                    // Copies the expected ACK, equal to the bytes just read, into
                                    // result[0] to result[4].
                                    result[i] = ACKhead[i];
                                }
                                correctflag = true;
                                break;
                            }
                        }
                        else if (readByte == ACKhead2[2] && Comport.ReadByte() == ACKhead2[3] && Comport.ReadByte() == ACKhead2[4])
                        {
                            for (int i = 0; i <= 4; i++)
                            {
                                // Fills result[0] to result[4] with the third byte of this error
                                // frame rather than the frame itself, so result[0] alone tells the
                                // caller which error arrived.
                                result[i] = ACKhead2[2];
                            }
                            error = "命令错误或无法识别数据返回";
                            Log.WriteInfoLog("Received ErrorACK:" + SerialInit.ByteToHex(ACKhead2) + "\r\n" + error);
                            // An error ACK ends the call at once, even when receive2 asked for a
                            // reply frame.
                            return false;
                        }
                        else if (readByte == ACKhead3[2] && Comport.ReadByte() == ACKhead3[3] && Comport.ReadByte() == ACKhead3[4])
                        {
                            for (int i = 0; i <= 4; i++)
                            {
                                result[i] = ACKhead3[2];
                            }
                            error = "CRC16校验错误返回";
                            Log.WriteInfoLog("Received ErrorACK:" + SerialInit.ByteToHex(ACKhead3) + "\r\n" + error);
                            return false;
                        }
                    }
                    // Before each further pass, waits again for five buffered bytes or the poll
                    // limit.
                    delay(Comport, CMDID);
                }

                // Only commands that expect a reply read a second frame; the others finish right
                // after the ACK.
                if (receive2)
                {
                    // Gives the reply time to arrive; delay returns once five bytes are buffered
                    // or its limit passes.
                    delay(Comport, CMDID);
                    if (correctflag)
                    {
                        Comport.ReadTimeout = 500;
                        // BytesToRead is never negative, so the scan ends only when the start
                        // byte, the same value as ACKhead[0], is read, or when ReadByte times out
                        // after 500 ms and the catch returns false; bytes before it are discarded.
                        while (Comport.BytesToRead >= 0)
                        {
                            if (Comport.ReadByte() == ACKhead[0])
                            {
                                // The reply's start byte sits at result[5], right after the five
                                // ACK bytes.
                                result[5] = ACKhead[0];
                                break;
                            }
                        }
                        #region 判断数据返回长度，按相应的方式定义Data数组的大小

                            if (!TwoLengthBit)
                            {
                                // This length byte counts the whole reply frame, start and length
                                // byte included, so L - 2 bytes remain to read into result from
                                // index 7.
                                int RS232EX_DATA_LENGTH2 = Comport.ReadByte();
                                result[6] = (byte)RS232EX_DATA_LENGTH2;
                                // Polls up to 20 times at 100 ms, about two seconds, for the rest
                                // of the frame. After that it reads on until the frame is in.
                                for (int i = 0; ((Comport.BytesToRead < RS232EX_DATA_LENGTH2 - 2) && i < 20); i++)
                                {
                                    System.Threading.Thread.Sleep(100);
                                }
                                // SerialPort.Read may return fewer bytes than requested, so it is
                                // called until the whole frame is in; a frame that stops coming
                                // times out into the catch.
                                int got = 0;
                                while (got < RS232EX_DATA_LENGTH2 - 2)
                                {
                                    got += Comport.Read(result, 7 + got, RS232EX_DATA_LENGTH2 - 2 - got);
                                }
                                // ReadTimeout stays 200 ms on the port after this; the next
                                // Sendcmd sets 500 before reading, but other code using the port
                                // sees 200.
                                Comport.ReadTimeout = 200;
                                // Skips start, length and the byte at result[7], and leaves off
                                // the last two bytes. With L = 8, six bytes land in result[7] to
                                // result[12], data is result[8] to result[10], three bytes. For L
                                // below 5, Take gets a negative count and data is empty.
                                data = result.Skip(8).Take(RS232EX_DATA_LENGTH2 - 2 - 3).ToArray();
                                // Logs the ACK and the reply together: 5 + L bytes of result.
                                Log.WriteInfoLog("Received:" + SerialInit.ByteToHex(result.Take(5 + RS232EX_DATA_LENGTH2).ToArray()));
                            }
                            else
                            {
                                // Two-byte form: a second head byte, then a 16-bit length sent
                                // high byte first.
                                int Hx3 = Comport.ReadByte();
                                result[6] = (byte)Hx3;
                                int DataLengthX3 = Comport.ReadByte();
                                int DataLengthX4 = Comport.ReadByte();
                                result[7] = (byte)DataLengthX3;
                                result[8] = (byte)DataLengthX4;
                                // For bytes 0x01, 0x05 this gives 261, the length of the whole
                                // reply frame.
                                int totalLength = DataLengthX3 * 256 + DataLengthX4;
                                // Four bytes (start, second head byte, two length bytes) are
                                // already read, so T - 4 remain and go to result from index 9.
                                for (int i = 0; ((Comport.BytesToRead < totalLength - 4) && i < 20); i++)
                                {
                                    System.Threading.Thread.Sleep(100);
                                }
                                int got = 0;
                                while (got < totalLength - 4)
                                {
                                    got += Comport.Read(result, 9 + got, totalLength - 4 - got);
                                }
                                Comport.ReadTimeout = 200;
                                // Skips everything through result[9] and leaves off the last two
                                // bytes. With T = 261, 257 bytes land in result[9] to result[265]
                                // and data is result[10] to result[263], 254 bytes.
                                data = result.Skip(10).Take(totalLength - 4 - 3).ToArray();
                                Log.WriteInfoLog("Received:" + SerialInit.ByteToHex(result.Take(5 + totalLength).ToArray()));
                            }
                        #endregion
                        // The pause happens only on success, after the whole reply is read.
                        if (waitTime > 0)
                            Thread.Sleep(waitTime);
                        return true;
                       
                    }
                    else
                        return false;
                }
                else
                {
                    // Only the ACK is logged; data stays the zeroed buffer allocated at the start.
                    Log.WriteInfoLog("Received ACK:" + SerialInit.ByteToHex(result.Take(5).ToArray()));
                    if (waitTime > 0)
                        Thread.Sleep(waitTime);
                    return true;
                }

            }
            catch (Exception ee)
            {
                // Timeouts, reads past the buffer and failures in the CRC or hex helpers all land
                // here, reported through error and the log instead of being thrown.
                error = ee.Message;
                Log.WriteErrorLog("Serial Error:" + ee.Message);
                return false;
            }


        }

        /// <summary>
        /// Polls BytesToRead every 50 ms until at least five bytes are buffered or Max polls pass,
        /// then returns either way; the reads that follow decide success.
        /// </summary>
        static void delay(SerialPort Comport, byte[] CMDID)
        {
            int i = 0;
            // SerialTimeout 2 gives 40 polls, about 2 s; a negative value gives no wait.
            int Max = SerialTimeout*20;
            // Only the single-byte id 0x10, sent by EnterFactory and LeaveFactory, gets a fixed
            // limit of 20 polls, about 1 s, whatever SerialTimeout is.
            if (CMDID.Length == 1 && CMDID[0] == 0x10)
            {
                Max = 20;
            }
            // Five bytes is the size of an ACK frame, so the wait ends as soon as one could be
            // complete.
            while (Comport.BytesToRead < 5 && i < Max)
            {
                Thread.Sleep(50);
                i++;
            }
        }

    }
}
