/*
 * Decodes command frames received from the test system. Get(ref) stores the buffer and reads a
 * header: byte 0 is the command, bytes 1–2 a big-endian variable id, byte 3 a type code and byte 4
 * a size. Get() or GetValue then turn the payload starting at byte 5 into a string, byte, float,
 * Int16 or Int32 by type code, recording exceptions in error. DecodeAsNFE reads bytes 1–5 of the
 * same buffer as a different layout. Get(ref) must run first, or dataRecv is still null.
 */
using System;
using System.Text;
using Seltetec.clases;

namespace Seltetec.Libreria
{
    /// <summary>
    /// Extraer Comandos que llegan desde el sistema de testeo a
    /// partir de un buffer de datos entregado.
    /// </summary>
    public class CMDRecvFromIRQ
    {
        public const byte NONE_DATA_TYPE = 0;
        /// <summary>
        /// Offsets into the received buffer: type code at 3, size at 4, payload from 5.
        /// </summary>
        public const byte INDEX_DATA_TYPE = 3;
        public const byte INDEX_DATA_SIZE = 4;
        public const byte INDEX_DATA_START = 5;

       
        public ushort variable_Id;
        public byte type_data;
        public byte size_data;
        public object data;
        public Error error;
        public byte cmdRecv;
        public byte [] dataRecv;

        public CMDRecvFromIRQ()
        {
            error = new  Error();
        }
        
        /// <summary>
        /// Inclusive bounds: 24 and 32 return true, 33 returns false.
        /// </summary>
        public static bool IsMeasureValue(ushort val)
        {
            return ((val >= 24) && (val <= 32));
        }

        public static bool IsCalibrationConstValue(ushort val)
        {
            // Two disjoint inclusive ranges, 51–54 and 61–64.
            return ((val >= 51) && (val <= 54))
                    || (val >= 61 && val <= 64);
        }

        public static bool IsAdjustReadConstValue(ushort val)
        {
            return ((val >= 1) && (val <= 6));
        }

        public static bool IsTCEValue(ushort val)
        {
            return ((val >= 44) && (val <= 50));
        }

        public void Get(ref byte [] datos_)
        {
            // el primer byte es el comando.
            this.cmdRecv = datos_[0];
            // Arrays are reference types, so later changes to the caller's buffer show through
            // dataRecv; the buffer needs at least five bytes or GetHeader throws
            // IndexOutOfRangeException.
            this.dataRecv = datos_;
            GetHeader();
        }

        public object GetValue()
        {
            object valor;
            valor = Get();
            return valor;
        }


        protected internal void GetHeader()
        {
            // se recibe siempre ID del dato y variable.
            variable_Id = (ushort)((dataRecv[1] << 8) & 0xFF00);
            variable_Id = (ushort)(variable_Id | ((byte)(dataRecv[2] & 0xFF)));
            this.type_data = dataRecv[INDEX_DATA_TYPE];
            this.size_data = dataRecv[INDEX_DATA_SIZE];
        }


        public DecodeNFECommand DecodeAsNFE()
        {
            // Does not call GetHeader and reuses bytes 1–5 as NFE fields, so the buffer must hold
            // at least six bytes.
            return new DecodeNFECommand{
                valordelNFE = this.dataRecv[1],
                codigodelNFE = this.dataRecv[2],
                cmdEnviodelNFE = this.dataRecv[3],
                subcmdEnviodelNFE = this.dataRecv[4],
                DatNFE = this.dataRecv[5]
            };
        }

        public object Get()
        {
            // Clears the previous result and error so a failed decode does not return stale data.
            data = null;
            error.Reset();

            // se recibe siempre ID del dato y variable.
            GetHeader();

            byte[] bytearrStr = null;
            switch (type_data)
            {
                // Type 4 is a UTF-8 string of size_data bytes; a buffer too short for the copy
                // throws, leaving data null and the exception in error.
                case 4:
                    bytearrStr = new byte[size_data];
                    try {
                        System.Array.Copy(dataRecv, INDEX_DATA_START, bytearrStr, 0, size_data);
                        data = System.Text.Encoding.UTF8.GetString(bytearrStr);
                    }
                    catch (Exception ex) {
                        data = null;
                        error.setError(ex);
                    }
                    break;
                case 1:
                    // Type 1 returns the single payload byte, boxed as a byte.
                    data = dataRecv[CMDRecvFromIRQ.INDEX_DATA_START];
                    break;
                case 3:
                    bytearrStr = new byte[size_data];
                    try
                    {
                        // Type 3 is a float read by UtilsLibrary.BytesToSingle; on an exception
                        // the result is -1f.
                        data = UtilsLibrary.BytesToSingle(ref dataRecv, CMDRecvFromIRQ.INDEX_DATA_START);
                    }
                    catch (Exception ex) {
                        data = -1f;
                        error.setError(ex);
                    }
                    break;
                case 2:
                    Int16 valor16;
                    // Type 2 is a big-endian signed 16-bit value: bytes 0xFF, 0xFE give 65534,
                    // which the cast wraps to -2.
                    valor16 = (Int16)(dataRecv[CMDRecvFromIRQ.INDEX_DATA_START] * 256 + dataRecv[CMDRecvFromIRQ.INDEX_DATA_START + 1]);
                    data = valor16;
                    break;
                case 5:
                    Int32 valor32;
                    Int32 temp;
                    // Type 5 is big-endian 32-bit: bytes 0x00, 0x00, 0x01, 0x02 give 258.
                    temp = (Int32)((dataRecv[CMDRecvFromIRQ.INDEX_DATA_START] << 24) & 0xFF000000);
                    valor32 = temp + ((int)dataRecv[CMDRecvFromIRQ.INDEX_DATA_START + 1] << 16 & 0x00FF0000) + ((int)dataRecv[CMDRecvFromIRQ.INDEX_DATA_START + 2] << 8 & 0XFF00) + (dataRecv[CMDRecvFromIRQ.INDEX_DATA_START + 3] & 0xFF);
                    data = valor32;
                    break;
                case 0:
                    // Type 0 yields 0 with error code -100; type codes not listed here leave data
                    // null with no error set.
                    data = 0;
                    error.setErrorCode(-100);
                    break;

            }
            return data;
        }
    }

    /// <summary>
    /// Plain holder that DecodeAsNFE fills from bytes 1–5 of the received buffer.
    /// </summary>
    public class DecodeNFECommand
    {
        public byte valordelNFE;
        public byte codigodelNFE;
        public byte cmdEnviodelNFE;
        public byte subcmdEnviodelNFE;
        public byte DatNFE;
    }
}
