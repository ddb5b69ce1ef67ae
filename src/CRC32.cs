/*
 * Computes the standard reflected CRC-32 checksum of a byte array through a 256-entry lookup
 * table; GetCRC32 rebuilds the shared static table on every call before its byte loop reads it.
 */
namespace LorviNo
{
    internal class CRC32
    {
        private static uint[] Crc32Table;

        public static void GetCRC32Table()
        {
            uint crc;
            Crc32Table = new uint[0x100];
            int index = 0;
            while (index < 0x100)
            {
                crc = (uint) index;
                for (int i = 8; i > 0; i--)
                {
                    if ((crc & 1) == 1)
                    {
                        // Reflected form of the CRC-32 polynomial; the eight shifts process each
                        // bit of the entry's byte.
                        crc = (crc >> 1) ^ 0xedb88320;
                    }
                    else
                    {
                        crc = crc >> 1;
                    }
                }
                Crc32Table[index] = crc;
                index++;
            }
        }

        public static uint GetCRC32(byte[] bytes)
        {
            GetCRC32Table();
            // The checksum starts at all ones and is inverted at the end, so an empty array
            // returns 0.
            uint crc = uint.MaxValue;
            int length = bytes.Length;
            for (int i = 0; i < length; i++)
            {
                // The running CRC's low byte, XORed with the input byte, selects the table entry.
                crc = (crc >> 8) ^ Crc32Table[(crc & 0xff) ^ bytes[i]];
            }
            return (crc ^ uint.MaxValue);
        }
    }
}
