/*
 * Static helpers that convert between byte arrays, hex text, character strings and floats. The
 * string helpers return null instead of throwing when a conversion fails.
 */
using System;
using System.Linq;

namespace Seltetec
{
    public class UtilsLibrary
    {

        public static byte[] string2byte(string cadena)
        {
            try
            {
                byte[] retorno = new byte[cadena.Length / 2];
                for (int i = 0; i < cadena.Length; i += 2)
                {
                    // Each pair of characters is swapped before parsing, so "1A2B" yields 0xA1,
                    // 0xB2; an odd length fails on the last pair and returns null.
                    string auxStr = cadena[i + 1] + cadena[i].ToString();
                    retorno[i / 2] = Convert.ToByte(auxStr, 16);
                }
                return retorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converteix casques de bytes a un strings (sobretot donaba problemes quan el array era de mes de 9 elements)
        /// </summary>
        /// <param name="datos">Cadena de bytes</param>
        /// <returns>Una cadena per exemple</returns>
        public static string Bytes2String(byte[] datos)
        {
            string cadena = "";
            int size_data = datos.Length - 1;

            try
            {
                for (int i = 0; i < datos.Length; i++)
                {
                    // Bytes are read from last to first, so {0x41,0x42,0x43} gives "CBA"; each
                    // byte becomes the char with the same code.
                    cadena += (Convert.ToChar(datos[size_data - i])).ToString();
                }
                return cadena;
            }
            catch
            {
                return null;
            }
        }

        public static string Bytes2String_V2(ref byte [] datos)
        {
            string cadena = "";

            try
            {
                for (int i = 0; i < datos.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits in array order, so {0x0A,0xFF}
                    // gives "0aff".
                    string cHex = Convert.ToString(datos[i], 16);
                    cHex=cHex.PadLeft(2,'0');
                    cadena +=cHex;
                }
                return cadena;
            }
            catch
            {
                return null;
            }
        }
        public static float BytesToSingle(ref byte[] buffer_temp, int start_pos)
        {
            float _myfloat;
            // BitConverter follows the machine's byte order, so the four bytes are read as
            // little-endian on either kind of machine; on a big-endian host they are copied and
            // reversed first.
            if (BitConverter.IsLittleEndian == true)
            {
                _myfloat = BitConverter.ToSingle(buffer_temp, start_pos);
            }
            else
            {
                byte[] subarray = new byte[4];
                System.Array.Copy(buffer_temp, start_pos, subarray, 0, 4);
                subarray = subarray.Reverse().ToArray();
                _myfloat = System.BitConverter.ToSingle(subarray, 0);
            }
            return _myfloat;
        }
    }
}
