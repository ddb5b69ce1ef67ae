namespace LorviNo
{
    internal class CRC32
    {
        private static uint[] Crc32Table;

        public static void GetCRC32Table()
        {
            uint num;
            Crc32Table = new uint[0x100];
            int num2 = 0;
            while (num2 < 0x100)
            {
                num = (uint) num2;
                for (int i = 8; i > 0; i--)
                {
                    if ((num & 1) == 1)
                    {
                        // Reflected form of the CRC-32 polynomial, so bits are processed least
                        // significant first.
                        num = (num >> 1) ^ 0xedb88320;
                    }
                    else
                    {
                        num = num >> 1;
                    }
                }
                Crc32Table[num2] = num;
                num2++;
            }
        }

        public static uint GetCRC32(byte[] bytes)
        {
            GetCRC32Table();
            // Starts at all ones and is inverted on return, so an empty array yields 0.
            uint num = uint.MaxValue;
            int length = bytes.Length;
            for (int i = 0; i < length; i++)
            {
                // The running value's low byte XOR the input byte selects the table entry.
                num = (num >> 8) ^ Crc32Table[((int) (num & 0xff)) ^ bytes[i]];
            }
            return (num ^ uint.MaxValue);
        }
    }
}
