/*
 * Converts between hex strings, byte arrays, character strings and floats for frame decoding.
 */
using System;
using System.Linq;

namespace CyreTo
{
    public class UtilsLibrary
    {
        /// <summary>
        /// Each two-character pair is read second digit first: "1A2B" gives {0xA1, 0xB2}. Null,
        /// odd-length or non-hex input returns null.
        /// </summary>
        public static byte[] string2byte(string cadena)
        {
            try
            {
                byte[] buffer = new byte[cadena.Length / 2];
                int k = 0;
                for (int pos = 0; pos < cadena.Length; pos += 2)
                {
                    string str_temporal = Convert.ToString(cadena[pos + 1]) + Convert.ToString(cadena[pos]);
                    buffer[k] = Convert.ToByte(str_temporal, 16);
                    k++;
                }
                return buffer;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each byte to a char in reverse order: {0x41, 0x42} gives "BA".
        /// </summary>
        public static string Bytes2String(byte[] datos)
        {
            string resultado = "";
            int long_buffer = datos.Length - 1;
            try
            {
                for (int i = 0; i < datos.Length; i++)
                {
                    resultado += Convert.ToChar(datos[long_buffer - i]);
                }
                return resultado;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the bytes in order as lowercase two-digit hex without swapping digits, so {0x0A,
        /// 0xFF} gives "0aff"; this is not the inverse of string2byte, which swaps each pair.
        /// </summary>
        public static string Bytes2String_V2(ref byte[] datos)
        {
            string resultado = "";
            int long_buffer = datos.Length - 1;
            try
            {
                for (int i = 0; i < datos.Length; i++)
                {
                    string cadena = Convert.ToString(datos[i], 16);
                    cadena = cadena.PadLeft(2, '0');
                    resultado += cadena;
                }
                return resultado;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Needs four bytes from start_pos onward; fewer throws.
        /// </summary>
        public static float BytesToSingle(ref byte[] buffer_temp, int start_pos)
        {
            //Este método sirve para convertir un array de 4 bytes lowendian a float
            float valor;
            if (BitConverter.IsLittleEndian)
                valor = BitConverter.ToSingle(buffer_temp, start_pos);
            else
            {
                byte[] temp = new byte[4];
                Array.Copy(buffer_temp, start_pos, temp, 0, 4);
                // Reversing lets a big-endian host's BitConverter read the little-endian bytes
                // correctly.
                temp = temp.Reverse().ToArray();
                valor = BitConverter.ToSingle(temp, 0);
            }
            return valor;
        }

    }
}
