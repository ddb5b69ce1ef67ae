/*
 * Computes MD5 digests as hexadecimal text, one from a file's contents read as a stream and one
 * from a string's bytes. The two methods build the hex differently and so return different letter
 * case for the same bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace LorviNo
{
    class GetMD5
    {
        /// <summary>
        /// 获取文件MD5码(32位小写)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                byte[] retVal;
                // FileShare.ReadWrite lets the file be opened even while another process holds it
                // open for reading or writing.
                using (FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    MD5 md5 = new MD5CryptoServiceProvider();
                    retVal = md5.ComputeHash(file);
                }

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // "x2" writes each byte as two lowercase digits, so byte 0x0A becomes "0a" and
                    // the 16-byte digest becomes 32 characters.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing or locked file, is rethrown as a plain Exception
                // that carries only the original message text.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }


        /// <summary>
        /// 获取字符串MD5(32位，大写)
        /// </summary>
        /// <param name="ConvertString"></param>
        /// <returns></returns>
        public static string GetStrMd5(string ConvertString)
        {
            MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
            // BitConverter.ToString yields uppercase pairs joined by dashes, like "0A-1B-…"; the
            // input bytes come from Encoding.Default, so non-ASCII text hashes according to that
            // encoding.
            string t2 = BitConverter.ToString(md.ComputeHash(System.Text.Encoding.Default.GetBytes(ConvertString)));
            // Removing the dashes leaves 32 uppercase hex characters.
            t2 = t2.Replace("-", "");
            return t2;
        }
    }
}
