/*
 * Encodes a RAM variable write as bytes: two id bytes high first, the type code, a one-byte
 * length, then the value. Conversion errors are caught and recorded in the static Error. That
 * Error is reset at the start of each call and shared by all callers, so it only describes the
 * latest call.
 */
using Seltetec.clases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LANDABEX.Targets
{
    class ParserData
    {
        protected const int TAM_ALL_DATA = 6;

        public static Error Error = new Error();

        /// <summary>
        /// For example, id 66, type 2 and value 1000 give [0x00, 0x42, 0x02, 0x02, 0x03, 0xE8]. A
        /// type code not in the switch leaves DataToSend null, so only the three header bytes are
        /// returned, with no length.
        /// </summary>
        internal static byte[] getBytes<T>(ushort _id, byte _type, T _data)
        {
            byte[] DataToSend = null;

            List<byte> TotalDataSend = new List<byte>();

            TotalDataSend.Add((byte)((_id >> 8) & 0xFF));
            TotalDataSend.Add((byte)(_id & 0xFF));

            TotalDataSend.Add(_type);
            Error.Reset();
            try
            {
                switch (_type)
                {
                    case 1:
                        // Convert.ToByte throws OverflowException for values above 255 or below 0,
                        // and the catch turns that into a null result.
                        DataToSend = new byte[1] { Convert.ToByte(_data) };
                        break;
                    case 2:
                        UInt16 Value16 = Convert.ToUInt16(_data);
                        DataToSend = new byte[2] { (byte)((Value16 >> 8) & 0xFF), (byte)(Value16 & 0xFF) };
                        break;
                    case 3:
                        // The float bytes keep the host order given by BitConverter, without the
                        // reversal used for type 5.
                        DataToSend = BitConverter.GetBytes(Convert.ToSingle(_data));
                        break;
                    case 5:
                         // Reversing the BitConverter output puts the high byte first on a
                         // little-endian host.
                         DataToSend = BitConverter.GetBytes(Convert.ToUInt32(_data));
                        Array.Reverse(DataToSend);
                        break;
                    case 4:
                        string _strdata = Convert.ToString(_data);
                        // Esto se hace por si hay que internalizar
                        DataToSend = System.Text.Encoding.UTF8.GetBytes(_strdata);
                        break;
                }

            } catch(Exception ex)
            {
                // Nulling both values makes the finally block skip the length and makes the method
                // return null.
                Error.setError(ex);
                TotalDataSend = null;
                DataToSend = null;
            }
            finally
            {
                // Hay que poner el tamaño
                if (DataToSend != null)
                {
                    // The length is cast to one byte, so only lengths up to 255 are carried as is;
                    // a 300-byte string would be marked as 44.
                    TotalDataSend.Add((byte)DataToSend.Length);  

                    TotalDataSend.AddRange(DataToSend);
                }
            }

            return TotalDataSend?.ToArray();
        }


        private static byte[] Float2Array(float _value)
        {
            return null;
        }
    }
}
