/*
 * Tests the key-burning code, checking its results against bytes, files and log text each test
 * builds or reads itself. CreateEEPROMKey turns a JSON key record into one EEPROM image under
 * burningkey/<folder>, and the first test rebuilds that image byte by byte, with its header, CRCs
 * and packed payloads. It must also refuse HDCP22 given together with WiDi, and it must log
 * malformed input. Countfile checks every file in a folder against the size for a key type.
 * CreateFireTVKeys writes each key to its own file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace LorviNo.Tests
{
    public class BurningKeyTests
    {
        /// <summary>
        /// The directory the tests run from; the images, logs and folders checked here are all
        /// under it.
        /// </summary>
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Takes the low length bytes of value, most significant first. On a little-endian host,
        /// 0x0102 with length 2 gives [02 01 00 00], then [00 00 01 02] reversed, then [01 02]
        /// after skipping 2.
        /// </summary>
        private static byte[] BigEndian(int value, int length)
        {
            return BitConverter.GetBytes(value).Reverse().Skip(4 - length).ToArray();
        }

        [Fact]
        public void EepromImageHoldsHeaderEntriesAndKeysInOrder()
        {
            // The standard CRC-32 check value for "123456789", so the expected image below uses
            // the same CRC as the program.
            Assert.Equal(0xCBF43926u, CRC32.GetCRC32(Encoding.ASCII.GetBytes("123456789")));
            string keys = "{\"did\":\"DID0001\",\"mac\":\"00-11-22-33-44-55\",\"esn\":\"0102\",\"hdcp\":\"A1B2C3\",\"hdcp22\":\"\",\"widi\":\"\",\"widevine\":\"\",\"cikey\":\"0C\",\"attestation\":\"\",\"mgk\":\"FF\"}";
            string keyinfo, error;
            // Empty keys (hdcp22, widi, widevine, attestation) are left out, and keyinfo names
            // only the filled ones, in image order, each ending in ';'.
            Assert.True(Countkey.CreateEEPROMKey(keys, "EEPROM1", out keyinfo, out error));
            Assert.Equal("MAC;DID;HDCP;ESN;CI_plus;MGK;", keyinfo);

            // Each entry is a tag byte and its payload. The MAC loses its dashes and is
            // hex-decoded, the DID stays ASCII text, and the other keys are hex-decoded.
            var entries = new List<Tuple<byte, byte[]>>
            {
                Tuple.Create((byte)0x00, new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 }),
                Tuple.Create((byte)0x01, Encoding.ASCII.GetBytes("DID0001")),
                Tuple.Create((byte)0x04, new byte[] { 0xA1, 0xB2, 0xC3 }),
                Tuple.Create((byte)0x07, new byte[] { 0x01, 0x02 }),
                Tuple.Create((byte)0x09, new byte[] { 0x0C }),
                Tuple.Create((byte)0x0F, new byte[] { 0xFF }),
            };
            // The header starts with the entry count.
            List<byte> expected = new List<byte> { (byte)entries.Count };
            // Each entry record is 11 bytes: a 1-byte tag, a 4-byte address, a 2-byte length and a
            // 4-byte CRC. A 4-byte header CRC follows the records, so the first payload starts at
            // 1 + 11n + 4; for 6 entries that is 71.
            int address = 5 + 11 * entries.Count;
            foreach (var entry in entries)
            {
                expected.Add(entry.Item1);
                expected.AddRange(BigEndian(address, 4));
                expected.AddRange(BigEndian(entry.Item2.Length, 2));
                expected.AddRange(BigEndian((int)CRC32.GetCRC32(entry.Item2), 4));
                // Payloads are packed back to back: the MAC sits at 71 with length 6, so the DID
                // starts at 77.
                address += entry.Item2.Length;
            }
            // The header CRC covers the count byte and all the entry records, but not itself.
            expected.AddRange(BigEndian((int)CRC32.GetCRC32(expected.ToArray()), 4));
            expected.AddRange(entries.SelectMany(e => e.Item2));

            // The file name is the MAC without dashes followed by the DID.
            Assert.Equal(expected.ToArray(), File.ReadAllBytes(Path.Combine(Base, "burningkey", "EEPROM1", "001122334455DID0001")));
        }

        [Fact]
        public void EepromImageRefusesHdcp22WithWidiAndMalformedPackages()
        {
            string keyinfo, error;
            string both = "{\"did\":\"\",\"mac\":\"\",\"esn\":\"\",\"hdcp\":\"\",\"hdcp22\":\"AA\",\"widi\":\"BB\",\"widevine\":\"\",\"cikey\":\"\",\"attestation\":\"\",\"mgk\":\"\"}";
            // A record with both HDCP22 and WiDi fails, names HDCP22 in the error and creates no
            // folder.
            Assert.False(Countkey.CreateEEPROMKey(both, "EEPROM2", out keyinfo, out error));
            Assert.Contains("HDCP22", error);
            Assert.False(Directory.Exists(Path.Combine(Base, "burningkey", "EEPROM2")));

            // The error log has one file per day.
            string log = Path.Combine(Base, "Log", "Error_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            // The log's length before the call, or 0 when the file does not exist yet, so only
            // text appended by this call is checked.
            long logged = File.Exists(log) ? new FileInfo(log).Length : 0;
            // A record holding only "did" is malformed and must fail.
            Assert.False(Countkey.CreateEEPROMKey("{\"did\":\"X\"}", "EEPROM3", out keyinfo, out error));
            Assert.Contains("EEPROM KEY", Encoding.UTF8.GetString(File.ReadAllBytes(log).Skip((int)logged).ToArray()));
        }

        [Fact]
        public void CountfileChecksSizesByTypeAndCountsFiles()
        {
            string folder = Path.Combine(Base, "countfile");
            // The folder is recreated empty so that only the files written here are counted.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "a"), new byte[6]);
            File.WriteAllBytes(Path.Combine(folder, "b"), new byte[6]);
            string result;
            int num;
            // Two 6-byte files pass the MAC check; num counts the files, and result stays null on
            // success.
            Assert.True(Countkey.Countfile(folder, "MAC", out result, out num));
            Assert.Equal(2, num);
            Assert.Null(result);

            // The same files fail the DID check, whose message gives the 40-byte size expected.
            Assert.False(Countkey.Countfile(folder, "DID", out result, out num));
            Assert.Contains("DID 40 byte", result);

            Assert.False(Countkey.Countfile(folder, "Other", out result, out num));
            Assert.Equal("Can find the key type", result);

            // A single 5-byte file makes the whole folder fail the MAC check.
            File.WriteAllBytes(Path.Combine(folder, "c"), new byte[5]);
            Assert.False(Countkey.Countfile(folder, "MAC", out result, out num));
            Assert.Contains("MAC 6 byte", result);
        }

        [Fact]
        public void FireTvKeysAreSavedAsFilesNamedByMd5()
        {
            string keys = "{\"mac\":\"AA-BB-CC-DD-EE-FF\",\"hdcp\":\"0102\",\"hdcp22\":\"030405\",\"widevine\":\"06\"}";
            string error;
            string folder = Path.Combine(Base, "burningkey", "FIRETV1");
            // The folder is removed first so the files read below can only come from this call.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Assert.True(FireTVkey.CreateFireTVKeys(keys, "FIRETV1", out error));
            // The MAC is saved as text, without dashes.
            Assert.Equal("AABBCCDDEEFF", File.ReadAllText(Path.Combine(folder, "MAC", "MAC.txt")));
            // The other keys are hex-decoded into files named by the MD5 of the hex string as it
            // was given.
            Assert.Equal(new byte[] { 0x01, 0x02 }, File.ReadAllBytes(Path.Combine(folder, "HDCP", GetMD5.GetStrMd5("0102"))));
            Assert.Equal(new byte[] { 0x03, 0x04, 0x05 }, File.ReadAllBytes(Path.Combine(folder, "HDCP22", GetMD5.GetStrMd5("030405"))));
            Assert.Equal(new byte[] { 0x06 }, File.ReadAllBytes(Path.Combine(folder, "Widevine", GetMD5.GetStrMd5("06"))));
        }
    }
}
