using System;
using System.Collections.Generic;

namespace CyreTo
{
    class CustomAscii
    {
        // Tabla de códigos
        //          ASCII       BYTE
        // [0]	48	<0>	0   	{0x30, 0x00}
        // [1]	49	<1>	1   	{0x31, 0x01}
        // [2]	50	<2>	2   	{0x32, 0x02}
        // [3]	51	<3>	3   	{0x33, 0x03}
        // [4]	52	<4>	4   	{0x34, 0x04}
        // [5]	53	<5>	5   	{0x35, 0x05}
        // [6]	54	<6>	6   	{0x36, 0x06}
        // [7]	55	<7>	7   	{0x37, 0x07}
        // [8]	56	<8>	8   	{0x38, 0x08}
        // [9]	57	<9>	9   	{0x39, 0x09}
        // [A]	65	<A>	10	{0x41, 0x0A}
        // [B]	66	<B>	11	{0x42, 0x0B}
        // [C]	67	<C>	12	{0x43, 0x0C}
        // [D]	68	<D>	13	{0x44, 0x0D}
        // [E]	69	<E>	14	{0x45, 0x0E}
        // [F]	70	<F>	15	{0x46, 0x0F}
        // [a]	97	<a>	10	{0x61, 0x0A}
        // [b]	98	<b>	11	{0x62, 0x0B}
        // [c]	99	<c>	12	{0x63, 0x0C}
        // [d]	100	<d>	13	{0x64, 0x0D}
        // [e]	101	<e>	14	{0x65, 0x0E}
        // [f]	102	<f>	15	{0x66, 0x0F}

        static Dictionary<byte, byte> dictionary;

        /// <summary>
        /// Maps each hex-digit character to its 4-bit value, both upper and lower case, e.g. 'b' to
        /// 11.
        /// </summary>
        static CustomAscii()
        {
            byte customasc = 0;
            byte customascAxys1 = 0xA;
            byte customascAxys2 = customascAxys1;
            string asc = "0123456789";
            string ascA1 = "ABCDEF";
            string ascA2 = "abcdef";
            dictionary = new Dictionary<byte, byte>();

            foreach (var item in asc)
            {
                dictionary.Add((byte)item, customasc++);
            }

            foreach (var item in ascA1)
            {
                dictionary.Add((byte)item, customascAxys1++);
            }

            foreach (var item in ascA2)
            {
                dictionary.Add((byte)item, customascAxys2++);
            }
        }

        //----------------------------------------------------------------------
        public static byte[] getCustomBytes(int start_byte, ref byte[] b, ref byte[] t_ascii)
        {
            int i = start_byte;
            int j = 0;
            while (i < t_ascii.Length)
            {
                // Stops when the target buffer is full, so extra characters are ignored.
                if (j >= b.Length)
                {
                    break;
                }
                // Reads two characters per byte, the second as the high nibble; an odd tail length
                // reads past the end and throws, and a non-hex character throws
                // KeyNotFoundException.
                b[j] = (byte)((dictionary[t_ascii[i + 1]] << 4) + dictionary[t_ascii[i]]);
                i += 2;
                j++;
            }
            return b;
        }

        //----------------------------------------------------------------------
        public static byte[] getCustomBytes<T>(int start_byte, ref byte[] b, IList<T> t_ascii)
        {
            int i = start_byte;
            int j = 0;
            while (i < t_ascii.Count)
            {
                if (j >= b.Length)
                {
                    break;
                }
                // Same decoding for any list whose items convert to a byte.
                b[j] = (byte)((dictionary[Convert.ToByte(t_ascii[i + 1])] << 4) + dictionary[Convert.ToByte(t_ascii[i])]);
                i += 2;
                j++;
            }
            return b;
        }
    }
}
