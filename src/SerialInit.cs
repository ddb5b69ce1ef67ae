/*
 * Static, stateless helpers that turn byte arrays into space-separated uppercase hex text and
 * back, and compare two byte arrays by content.
 */
using SXLibrary;
using System;

namespace LorviNo
{
    class SerialInit
    {
        /// <summary>
        /// 先把原始数组转换成一个十六进制的字符窜，然后把该字符窜原样输出，最后转换大写返回
        /// </summary>
        /// <param name="comByte"></param>
        /// <returns></returns>
        public static string ByteToHex(byte[] comByte)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(comByte.Length * 3);
            foreach (byte data in comByte)
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));
            return builder.ToString().ToUpper();
        }

        /// <summary>
        /// 16进制string转byte
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static byte[] HexToByte(string msg)
        {
            msg = msg.Replace(" ", "");//移除空格
            // With spaces removed, "0A FF" yields {0x0A, 0xFF}. An odd number of remaining
            // characters makes the last Substring throw, and a non-hex pair makes Convert.ToByte
            // throw.
            byte[] buffer = new byte[msg.Length / 2];
            for (int i = 0; i < msg.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            return buffer;
        }

        public static bool BytesCompare_Base64(byte[] b1, byte[] b2)
        {
            if (b1 == null || b2 == null) return false;
            if (b1.Length != b2.Length) return false;
            // For arrays of equal length, the Base64 strings match exactly when every byte
            // matches.
            if (string.Compare(Convert.ToBase64String(b1), Convert.ToBase64String(b2)) != 0) return false;

            return true;
        }
    }
}
