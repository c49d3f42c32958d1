/*
 * Drives a device through ConnectionManager in two ways. The first is single I/O control calls:
 * reset, trigger, boot mode, serial speed, touch calibration, and read-modify-write of bits in a
 * TFT register. The second is 32-character hex packets written with WriteFile and exchanged for
 * replies with ReadFile. Each byte placed in a packet is printed as two hex digits with its
 * nibbles swapped. PrepararComando and PrepararComando_V2 both lay out command, 12 data slots,
 * count, 0x20 and destination, while PrepararEvento uses a variant without a command byte. All
 * callers share the static state: locker guards writes, locker_polling guards polling reads,
 * bModoPrueba short-circuits the packet methods that check it, ERROR_MESSAGE and ID_ERROR hold the
 * last boot or calibration failure, and Lectura_de_datos_IRQ leaves the decoded packet type and
 * source for devolver_TipoPaquete and devolver_Target_Origen. Many failures come back as false, -1
 * or an "ERROR" string rather than as exceptions.
 */
using System;
using System.Text;
using Microsoft.Win32.SafeHandles;


namespace CyreTo
{
    public class LibDevice
    {
        /// <summary>
        /// Taken by Escribir_Comando_SELLEZO1, Escribir_Evento_SELLEZO1, Enviar_Paquetes and
        /// Enviar_Paquetes_multiples so packet writes do not interleave. Escribir_Comando_SELLEZO1
        /// takes it and then Enviar_Paquetes takes it again, which a C# lock allows on the same
        /// thread.
        /// </summary>
        static object locker = new object();
        /// <summary>
        /// When true, the packet build, send and read methods that test it return an empty string
        /// without touching the device. The I/O control, calibration and TFT register methods do
        /// not test it.
        /// </summary>
        static public bool bModoPrueba = false;
        const int IRQ = 0;
        const int POLLING = 1;
        public const int MODO_DIFERIDO = 1;
        public const int MODO_INMEDIATO = 0;
        const byte NULO = 0x00;  //Cadena nula
        const byte TIPO_EVT = 0x10;     //Tipo de cadena, Eventos
        const byte TIPO_CMD = 0x20;     //Tipo de cadena, Comandos
        const byte TIPO_GENERICA1 = 0x30;  //Tipo de cadena generica 1
        const byte TIPO_GENERICA2 = 0x40;  //Tipo de cadena generica 2
        const byte TIPO_GENERICA3 = 0x50;  //Tipo de cadena generica 3
        const byte TIPO_GENERICA4 = 0x60;  //Tipo de cadena generica 4
        const byte TIPO_GENERICA5 = 0x70;  //Tipo de cadena generica 5
        const byte SELLEZO_TOUCH_CAL = 0x09;  //SELLEZO I/O Control Touch calibration code

        /// <summary>
        /// Used throughout as the radix in Convert.ToString, ToInt32 and ToByte, so every byte
        /// travels as lowercase hex text. PrepararComando (request mode 1) and PrepararEvento also
        /// OR its value 0x10 into the count byte.
        /// </summary>
        private const int IOCTRLBUF_SIZE = 16;
        const int ENCODER_IRQ = 4;   //IRQ Encoder 

        const string ERROR_IRQ = "ERROR IRQ";

        /// <summary>
        /// Length in characters of one packet (16 bytes as 32 hex digits), and the only length
        /// multiple Enviar_Paquetes will write. Its value 0x20 is also written as a field inside
        /// command and polling packets.
        /// </summary>
        public const int IOCTRLBUF_SIZE2 = 32;
        public const int TAM_COMANDO = 13;
        /// <summary>
        /// Number of data slots in a command packet; unused slots are sent as "00".
        /// </summary>
        public const int MAX_NUM_DATOS_SIN_COMANDO = 12;
        public const int MAX_NUM_DATOS_MAS_COMANDO = 12 + 1;
        /// <summary>
        /// Polling requests start with this many zero bytes, i.e. 28 '0' characters, before the
        /// 0x20 pair and the target pair.
        /// </summary>
        public const int TAMAÑO_DATOS_MAS_COMANDO_POLLING = 14;
        public const int LECTURA_DATO_IRQ = 2;
        public const int IRQ_CODE_REQ = 1;
        /// <summary>
        /// I/O control code that Lectura_de_datos_IRQ uses to fetch a pending 32-character packet.
        /// </summary>
        public const int IRQ_PACK_REQ = 5;

        /// <summary>
        /// Packet type and source decoded by the latest Lectura_de_datos_IRQ. Both are reset to 0
        /// at the start of each call, so they stay 0 after a failed read.
        /// </summary>
        private static byte TipoPaquete = 0;
        private static byte Origen = 0;

        public static int iTiempo_TIMEOUT = 1;
        public static int iBaseTiempo = 10000;

        /// <summary>
        /// Shared by all callers and cleared only by methods that call BorrarVariblesError first.
        /// ID_ERROR becomes -3 for boot-mode and serial-speed failures and -4 for a failed
        /// calibration call.
        /// </summary>
        public static string ERROR_MESSAGE = string.Empty;
        public static int ID_ERROR = 0;

        #region Errores
        /// <summary>
        /// Called first by the boot-mode, serial-speed and calibration methods, so a success there
        /// does not leave a stale message from an earlier call.
        /// </summary>
        private static void BorrarVariblesError()
        {
            ERROR_MESSAGE = string.Empty;
            ID_ERROR = 0;
        }
        #endregion

        #region ControlDevice
        /// <summary>
        /// Sends I/O control code 8 with no input and a zero-size output. A zero return from
        /// ConnectionManager, or any exception, gives false.
        /// </summary>
        public static bool SELLEZO_Reset()
        {
            Int32 bytesret = 0;
            string buffer = "";
            //Vector de valor IO control como parámetro
            try
            {
                if (ConnectionManager.DeviceIoControl(8, null, 0, ref buffer, 0, out bytesret, 0) == 0) //ESCRITURA QUE RESETS CPU
                {
                    return false;
                }

                return true;

            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Same shape as SELLEZO_SendIOControl(int) with code 6: no input and a one-character
        /// output buffer.
        /// </summary>
        public static bool SELLEZO_Trigger()
        {
            string buffer = "0";
            Int32 bytesret = 0;
            try
            {
                if (ConnectionManager.DeviceIoControl(6, null, 0, ref buffer, 1, out bytesret, 0) == 0) ////GENERACIÓN DE TRIGGER A .ASM
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Passes _data and its length as the input of the given code. A null _data throws at
        /// _data.Length inside the try, so the result is false.
        /// </summary>
        public static bool SELLEZO_SendIOControl(int _iocontrol, string _data)
        {
            try
            {
                if (ConnectionManager.DeviceIoControl(_iocontrol, _data, _data.Length) == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// As SELLEZO_SendIOControl(int, string), with an extra subcommand value handed to
        /// ConnectionManager.
        /// </summary>
        public static bool SELLEZO_SendIOControlWithSubcommand(int _iocontrol, int _subcommand, string _data)
        {
            try
            {
                if (ConnectionManager.DeviceIoControlWithSubCommand(_iocontrol, _subcommand, _data, _data.Length) == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Fires any code with no input, using the same one-character output buffer as
        /// SELLEZO_Trigger.
        /// </summary>
        public static bool SELLEZO_SendIOControl(int _iocontrol)
        {
            string buffer = "0";
            Int32 bytesret = 0;

            try
            {
                if (ConnectionManager.DeviceIoControl(_iocontrol, null, 0, ref buffer, 1, out bytesret, 0) == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sends code 7 with target as input, always declaring 4 bytes whatever target's length. A
        /// zero return sets ERROR_MESSAGE and ID_ERROR -3; an exception returns false with the
        /// error state left cleared.
        /// </summary>
        public static bool SELLEZO_BootModeOn(string target)
        {
            Int32 bytesret = 0;
            int bytes = 4;
            string boot = target;
            //Vector de valor IO control como parámetro

            BorrarVariblesError();
            try
            {
                string buffer = string.Empty;
                if (ConnectionManager.DeviceIoControlWithResponse(7, boot, bytes, ref buffer, 0, out bytesret, 0) == 0)
                {
                    ERROR_MESSAGE = "Error en BOOT MODE";
                    ID_ERROR = -3;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Code 4 with an empty input and zero length; failures are reported the same way as in
        /// SELLEZO_BootModeOn.
        /// </summary>
        public static bool SELLEZO_FinalizarBootMode()
        {
            Int32 bytesret = 0;
            int bytes = 0;
            //Vector de valor IO control como parámetro
            string data = string.Empty;
            BorrarVariblesError();
            try
            {
                string buffer = string.Empty;
                if (ConnectionManager.DeviceIoControlWithResponse(4, data, bytes, ref buffer, 0, out bytesret, 0) == 0)
                {
                    ERROR_MESSAGE = "Error en Finalize BOOT MODE";
                    ID_ERROR = -3;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sends velPC as decimal text (115 becomes "115") under code 5 with a declared length of
        /// 4. On failure it sets the same message and ID as SELLEZO_BootModeOn.
        /// </summary>
        public static bool SELLEZO_SetSerialVelocity(byte velPC)
        {
            Int32 bytesret = 0;
            int bytes = 4;
            //Vector de valor IO control como parámetro
            string boot = string.Format("{0}", velPC);
            BorrarVariblesError();

            try
            {
                string buffer = string.Empty;
                if (ConnectionManager.DeviceIoControlWithResponse(5, boot, bytes, ref buffer, 0, out bytesret, 0) == 0)
                {
                    ERROR_MESSAGE = "Error en BOOT MODE";
                    ID_ERROR = -3;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region TJ
        /// <summary>
        /// Builds a command with PrepararComando and writes it under locker, returning the packet
        /// text. The text is returned even when Enviar_Paquetes skipped the write because of its
        /// length.
        /// </summary>
        public static string Escribir_Comando_SELLEZO1(byte comando, byte Tamaño_Buffer, byte target_destino, byte[] m_dato, int modo_request, int modo_ejecucion)
        {
            lock (locker)
            {
                if (bModoPrueba) return "";
                string Buffer = PrepararComando(comando, Tamaño_Buffer, target_destino, m_dato, modo_request, modo_ejecucion);
                Enviar_Paquetes(Buffer);
                return Buffer;
            }
        }
        /// <summary>
        /// Wraps one event code in a one-byte payload. For example, 0x07 becomes "70", 26 zeros,
        /// "11", "10".
        /// </summary>
        public static void Enviar_Evento(byte CODE_evento)
        {
            byte[] boot = new byte[1];
            boot[0] = CODE_evento;
            Escribir_Evento_SELLEZO1(1, boot);
        }
        /// <summary>
        /// Test mode is checked before the lock is taken here.
        /// </summary>
        private static string Escribir_Evento_SELLEZO1(byte Tamaño_Buffer, byte[] m_dato)
        {
            if (bModoPrueba) return "";
            lock (locker)
            {
                string Buffer = PrepararEvento(Tamaño_Buffer, m_dato);
                Enviar_Paquetes(Buffer);
                return Buffer;
            }
        }
        /// <summary>
        /// Builds the same text as Escribir_Comando_SELLEZO1 without sending it or locking. Results
        /// can be concatenated and sent together through Enviar_Paquetes_multiples.
        /// </summary>
        public static string Obtener_Comando_SELLEZO1(byte comando, byte Tamaño_Buffer, byte target_destino, byte[] m_dato, int modo_request, int modo_ejecucion)
        {
            if (bModoPrueba) return "";
            string Buffer = PrepararComando(comando, Tamaño_Buffer, target_destino, m_dato, modo_request, modo_ejecucion);
            return Buffer;
        }
        /// <summary>
        /// Writes only when the length is a whole number of 32-character packets. Otherwise nothing
        /// is sent and 0 is returned, because bytesret keeps its initial value.
        /// </summary>
        private static int Enviar_Paquetes(string Buffer)
        {
            lock (locker)
            {
                Int32 bytesret = 0;
                if ((Buffer.Length % IOCTRLBUF_SIZE2) == 0)
                {
                    ConnectionManager.WriteFile(ref Buffer, Buffer.Length, ref bytesret, 0);
                }
                return bytesret;
            }
        }
        /// <summary>
        /// Writes the whole string in one WriteFile call whatever its length, then returns the
        /// leftover length modulo 32. For example, 96 characters give 0 and 70 give 6.
        /// </summary>
        public static int Enviar_Paquetes_multiples(string scommandsBuffer)
        {
            lock (locker)
            {

                Int32 bytesret = 0;
                int remainder = scommandsBuffer.Length % IOCTRLBUF_SIZE2;
                ConnectionManager.WriteFile(ref scommandsBuffer, scommandsBuffer.Length, ref bytesret, 0);

                return remainder;
            }
        }
        /// <summary>
        /// Produces one 32-character packet: command pair, 12 data pairs, count pair, the 0x20 pair
        /// and the destination pair, each byte nibble-swapped by ConvertShortToPair.
        /// </summary>
        public static string PrepararComando(byte Comando, byte NumDatos, byte Destino, byte[] datos, int modo_request, int modo_ejecucion)
        {
            string Buffer = "";
            // The loop uses the count before the deferred flag is added, so that flag never
            // changes how many bytes are copied. Only the first 12 are read, and datos must hold
            // at least min(NumDatos, 12) elements.
            int numDatosReales = NumDatos;
            // Deferred mode adds 0x40 to the count sent to the device; for example, 2 becomes
            // 0x42, written "24".
            if (modo_ejecucion == MODO_DIFERIDO)
                NumDatos += 0x40;
            Buffer = ConvertShortToPair(Comando);
            int i = 0;
            do
            {
                if (i < numDatosReales)
                    Buffer += ConvertShortToPair(datos[i]);
                else
                    Buffer += "00";
                i++;
            } while (i < MAX_NUM_DATOS_SIN_COMANDO);

            // Request modes -1 and 0 send the count as is, while mode 1 ORs in 0x10 (2 becomes
            // 0x12, written "21"). Any other mode adds no trailer, leaving 26 characters that
            // Enviar_Paquetes will not send.
            if (modo_request == -1 || modo_request == 0)
            {
                // Example: command 0x12, bytes {0xA5, 0x01}, destination 0x03, immediate, mode 0
                // gives "21", "5a", "10", ten "00" pairs, then "20", "02", "30".
                Buffer = Buffer + ConvertShortToPair(NumDatos) + ConvertShortToPair(IOCTRLBUF_SIZE2) + ConvertShortToPair(Destino);
            }
            else if (modo_request == 1)
            {
                byte tamaño = (byte)(IOCTRLBUF_SIZE | NumDatos);
                Buffer = Buffer + ConvertShortToPair(tamaño) + ConvertShortToPair(IOCTRLBUF_SIZE2) + ConvertShortToPair(Destino);
            }
            return Buffer;
        }
        /// <summary>
        /// Builds the same layout as PrepararComando by packing bytes into numbers, printing them
        /// in hex and swapping each digit pair, which equals nibble-swapping every byte. All 12
        /// bytes of DatosIn are read whatever NumDatos is, so DatosIn needs at least 12 elements.
        /// </summary>
        public static string PrepararComando_V2(byte Comando, byte NumDatos, byte Destino, byte[] DatosIn, int modo_request, int modo_ejecucion)
        {
            string cadenaDatos = "";
            string cadenaCabecera = "";
            if (modo_ejecucion == MODO_DIFERIDO)
                NumDatos += 0x40;
            char[] datos = new char[24];
            char[] cabecera = new char[6];
            // Nibble swap of the command (0x12 becomes "21"); PadLeft keeps two digits for results
            // below 0x10.
            string comando = Convert.ToString(((Comando >> 4) & 0xFF) | ((Comando << 4) & 0xFF), IOCTRLBUF_SIZE).PadLeft(2, '0');
            // Header as one number: count byte, 0x20, destination byte. With count 2 and
            // destination 3 this is 0x022003, printed "22003", padded to "022003" and pair-swapped
            // below to "200230", the same trailer PrepararComando writes.
            cadenaCabecera = Convert.ToString(0x10000 * (NumDatos & 0xFF) + 0x2000 + (Destino & 0xFF), IOCTRLBUF_SIZE);
            if (cadenaCabecera.Length < 6)
                cadenaCabecera = cadenaCabecera.PadLeft(6, '0');
            for (int i = 0; i <= 2; i++)
            {
                cabecera[i * 2] = cadenaCabecera[i * 2 + 1];
                cabecera[i * 2 + 1] = cadenaCabecera[i * 2];
            }
            // Each block packs six bytes big-endian into a 48-bit long, pads its hex form to 12
            // digits and swaps each pair. For example, {0xA5, 0x01, 0, 0, 0, 0} prints
            // "a50100000000" and becomes "5a1000000000".
            for (int bloque = 0; bloque <= 1; bloque++)
            {
                int inicio = bloque * 6;
                long valor = (DatosIn[inicio + 5] & 0xFF)
                    + 0x100L * (DatosIn[inicio + 4] & 0xFF)
                    + 0x10000L * (DatosIn[inicio + 3] & 0xFF)
                    + 0x1000000L * (DatosIn[inicio + 2] & 0xFF)
                    + 0x100000000L * (DatosIn[inicio + 1] & 0xFF)
                    + 0x10000000000L * (DatosIn[inicio] & 0xFF);
                cadenaDatos = Convert.ToString(valor, IOCTRLBUF_SIZE);
                if (cadenaDatos.Length < MAX_NUM_DATOS_SIN_COMANDO)
                    cadenaDatos = cadenaDatos.PadLeft(MAX_NUM_DATOS_SIN_COMANDO, '0');
                for (int j = 0; j <= 5; j++)
                {
                    datos[bloque * MAX_NUM_DATOS_SIN_COMANDO + j * 2] = cadenaDatos[j * 2 + 1];
                    datos[bloque * MAX_NUM_DATOS_SIN_COMANDO + j * 2 + 1] = cadenaDatos[j * 2];
                }
            }
            cadenaDatos = new string(datos);
            return comando + cadenaDatos + new string(cabecera);
        }
        /// <summary>
        /// Event packets carry no command byte. The payload pairs are right-padded with '0' to 28
        /// characters, followed by the count ORed with 0x10 and the fixed pair "10". More than 14
        /// payload bytes make the text longer than 32, and Enviar_Paquetes then skips it.
        /// </summary>
        public static string PrepararEvento(byte NumDatos, byte[] datos)
        {
            string cadenaDatos = "";
            string Buffer = "";
            string destino = "10";
            byte tamaño;
            for (int i = 0; i < NumDatos; i++)
            {
                cadenaDatos += ConvertShortToPair(datos[i]);
            }
            cadenaDatos = cadenaDatos.PadRight(28, '0');
            Buffer += cadenaDatos;
            tamaño = (byte)(NumDatos | IOCTRLBUF_SIZE);
            Buffer = Buffer + ConvertShortToPair(tamaño) + destino;
            return Buffer;
        }
        /// <summary>
        /// Entry point used for every byte placed into a packet.
        /// </summary>
        private static string ConvertShortToPair(byte valor)
        {
            return SwapNibbleToString(valor);
        }
        /// <summary>
        /// Swaps the two nibbles and prints two lowercase hex digits, so the byte's digits appear
        /// reversed: 0xA5 gives "5a", 0x20 gives "02", 0x07 gives "70".
        /// </summary>
        private static string SwapNibbleToString(byte valor)
        {
            return Convert.ToString((byte)((valor >> 4) & 0x0F) | ((valor << 4) & 0xF0), IOCTRLBUF_SIZE).PadLeft(2, '0');
        }
        /// <summary>
        /// Serializes Lectura_de_datos_Polling and its _faketest variant. It is separate from
        /// locker, so a polling read does not wait for a packet write.
        /// </summary>
        static object locker_polling = new object();
        /// <summary>
        /// Sends a 32-character request (28 '0', "02", target pair) through ReadFile, which fills
        /// CadenaRecibida with the reply. A reply whose first pair is "00" becomes "ERROR TIME
        /// OUT"; anything else is returned unchanged.
        /// </summary>
        public static string Lectura_de_datos_Polling(byte Target)
        {
            string CadenaRecibida = "";
            lock (locker_polling)
            {
                if (bModoPrueba) return "";
                Int32 bytesret = 0;
                CadenaRecibida = "".PadLeft((TAMAÑO_DATOS_MAS_COMANDO_POLLING * 2), '0');

                CadenaRecibida = CadenaRecibida + ConvertShortToPair(IOCTRLBUF_SIZE2) + ConvertShortToPair(Target);

                if ((CadenaRecibida.Length % IOCTRLBUF_SIZE2) == 0)
                {
                    int iActualMS = Environment.TickCount;
                    ConnectionManager.ReadFile(ref CadenaRecibida, CadenaRecibida.Length, out bytesret, 0, Target);
                    if (CadenaRecibida.Substring(0, 2) == "00")
                        CadenaRecibida = "ERROR TIME OUT";
                }
                else
                    CadenaRecibida = "ERROR";
            }
            return CadenaRecibida;
        }
        /// <summary>
        /// Same exchange as Lectura_de_datos_Polling, but the request begins with 26 'E' characters
        /// and a "00" pair, and the reply is returned with no timeout check.
        /// </summary>
        public static string Lectura_de_datos_Polling_faketest(byte Target)
        {
            string CadenaRecibida = "";
            lock (locker_polling)
            {
                if (bModoPrueba) return "";
                Int32 bytesret = 0;
                CadenaRecibida = "".PadLeft(((TAMAÑO_DATOS_MAS_COMANDO_POLLING * 2) - 2), 'E');

                CadenaRecibida = CadenaRecibida + ConvertShortToPair(0) + ConvertShortToPair(IOCTRLBUF_SIZE2) + ConvertShortToPair(Target);

                if ((CadenaRecibida.Length % IOCTRLBUF_SIZE2) == 0)
                {
                    int iActualMS = Environment.TickCount;
                    ConnectionManager.ReadFile(ref CadenaRecibida, CadenaRecibida.Length, out bytesret, 0, Target);
                    string code = CadenaRecibida.Substring(0, 2);
                }
            }
            return CadenaRecibida;
        }
        /// <summary>
        /// Accepts a reply only if its first pair equals the nibble-swapped _cmd_devolucion and its
        /// last pair equals the target. Any mismatch, or a "00" code, returns "ERROR TIME OUT".
        /// </summary>
        public static string Lectura_de_datos_Polling_V2(byte Target, byte _cmd_devolucion)
        {
            if (bModoPrueba) return "";
            string CadenaRecibida = "";
            Int32 bytesret = 0;
            string cod = ConvertShortToPair(_cmd_devolucion);
            string destino = ConvertShortToPair(Target);
            if (SELLEZODevice.Instance.IsConnected)
            {
                CadenaRecibida = "".PadLeft(28, '0');

                CadenaRecibida = CadenaRecibida + ConvertShortToPair(IOCTRLBUF_SIZE2) + destino;

                if ((CadenaRecibida.Length % IOCTRLBUF_SIZE2) == 0)
                {
                    string code = "00";
                    string destino_recibido = "00";
                    int iActualMS = Environment.TickCount;
                    ConnectionManager.ReadFile(ref CadenaRecibida, CadenaRecibida.Length, out bytesret, 0, Target);
                    code = CadenaRecibida.Substring(0, 2);
                    // Characters 30–31 (8*3+6) are the last pair, where the destination sits in
                    // the 32-character layout.
                    destino_recibido = CadenaRecibida.Substring(8 * 3 + 6, 2);
                    // Comparison ignores case because ConvertShortToPair yields lowercase digits,
                    // so replies in either case match.
                    if (code.ToLower() != cod.ToLower() || destino_recibido.ToLower() != destino.ToLower())
                        code = "00";
                    if (code != "00")
                        return CadenaRecibida;
                    else
                        return "ERROR TIME OUT";
                }
            }
            else
            {
                // When not connected, the unsent request itself is returned (28 zeros, "02",
                // target), whose first pair is "00", rather than an error string.
                CadenaRecibida = "".PadLeft(28, '0');

                CadenaRecibida = CadenaRecibida + ConvertShortToPair(IOCTRLBUF_SIZE2) + destino;

                return CadenaRecibida;
            }
            return "ERROR";
        }

        /// <summary>
        /// One polling exchange with no lock and no test-mode check. Returns 1 if the reply's first
        /// pair is not "00", else 0.
        /// </summary>
        public static int Lectura_de_datos_Polling_dummy(byte _Target)
        {
            int err = 0;
            string buffer = "".PadRight(28, '0');
            Int32 bytesret = 0;
            buffer = buffer + ConvertShortToPair(IOCTRLBUF_SIZE2) + ConvertShortToPair(_Target);
            ConnectionManager.ReadFile(ref buffer, buffer.Length, out bytesret, 0, _Target);
            if (buffer.Substring(0, 2) != "00") err++;
            return err;

        }
        public static bool Estables_Valores_Calibracion(int Offset_x, int Offset_y, int Gain_x, int Gain_y)
        {
            string buffer = "";
            Int32 bytesret = 0;
            BorrarVariblesError();
            // The "{0:0000}" format does not pad a string argument, so PadLeft supplies the four
            // digits. Reversing all four then puts the low byte first, each nibble-swapped: 0x1A3
            // becomes "01a3" and then "3a10". Longer hex text keeps only its first four
            // characters.
            string offx = string.Format("{0:0000}", Convert.ToString(Offset_x, IOCTRLBUF_SIZE));
            offx = offx.PadLeft(4, '0');
            string offset_x = offx[3].ToString() + offx[2].ToString() + offx[1].ToString() + offx[0].ToString();
            string offy = string.Format("{0:0000}", Convert.ToString(Offset_y, IOCTRLBUF_SIZE));
            offy = offy.PadLeft(4, '0');
            string offset_y = offy[3].ToString() + offy[2].ToString() + offy[1].ToString() + offy[0].ToString();
            buffer = offset_x + offset_y;

            // Only the low 16 bits of each gain are sent, low byte first, through
            // RotarByte2String; for example, gain 0x0150 gives "05" then "10".
            byte gain_x_l = Convert.ToByte(Gain_x & 0xFF);
            byte gain_x_h = Convert.ToByte((Gain_x & 0xFF00) >> 8);
            byte gain_y_l = Convert.ToByte(Gain_y & 0xFF);
            byte gain_y_h = Convert.ToByte((Gain_y & 0xFF00) >> 8);

            buffer = buffer + RotarByte2String(gain_x_l);
            buffer = buffer + RotarByte2String(gain_x_h);
            buffer = buffer + RotarByte2String(gain_y_l);
            buffer = buffer + RotarByte2String(gain_y_h);

            string buffer2 = "";
            // The 16-character buffer goes out under SELLEZO_TOUCH_CAL. Exceptions from this call
            // are not caught in this method.
            if (ConnectionManager.DeviceIoControl(SELLEZO_TOUCH_CAL, buffer, buffer.Length, ref buffer2, 0, out bytesret, 0) == 0)
            {
                ERROR_MESSAGE = "Error";
                ID_ERROR = -4;
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Changes bits of a register read with code 3 and written with code 4, both as a
        /// 32-character buffer whose first pair holds the byte nibble-swapped. Returns true when no
        /// step flagged an error.
        /// </summary>
        public static bool ControlTFT(byte control, byte direccion)
        {
            bool error = false;
            const int TFT_CTRL_WR = 4;
            const int TFT_CTRL_RD = 3;
            int valor = 0;
            string buffer = "";
            string cadena_rec_cpr = "";
            Int32 bytesret = 0;
            int bytes = 0;
            bytes = IOCTRLBUF_SIZE2;
            if (control == 0) // Luminosidad
            {

                cadena_rec_cpr = cadena_rec_cpr.PadLeft(IOCTRLBUF_SIZE2, '0');
                // Here a zero return is treated as failure, as in the other calls.
                if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref cadena_rec_cpr, bytes, out bytesret, 0) == 0)
                {
                    error = true;
                }
                else
                {
                    try
                    {
                        // Characters 1 and 0 are joined in that order to undo the swap before
                        // parsing, so "14" reads as 0x41.
                        valor = Convert.ToInt32(cadena_rec_cpr[1].ToString() + cadena_rec_cpr[0].ToString(), IOCTRLBUF_SIZE);
                    }
                    catch
                    {
                        error = true;
                    }
                    finally
                    {
                        if (!error)
                        {
                            // Direction 0 clears 0x40 and sets 0x04; any other direction sets
                            // both. From 0x41 this gives 0x05 (written "50") or 0x45 (written
                            // "54").
                            if (direccion == 0) valor = (valor & 0xBF) | 0x04;
                            else valor = (valor | 0x44);
                        }
                        string subcadena = Convert.ToString(valor, IOCTRLBUF_SIZE).PadLeft(2, '0');
                        buffer = subcadena[1].ToString() + subcadena[0].ToString();
                        buffer = buffer.PadRight(IOCTRLBUF_SIZE2, '0');

                        string buffer2 = string.Empty;
                        // After the first write succeeds, 0x04 is cleared and written again, so
                        // that bit goes high then low while 0x40 holds the direction; 0x05 then
                        // becomes 0x01 ("10"). Either write returning zero sets error.
                        if (ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer, bytes, ref buffer2, 0, out bytesret, 0) != 0)
                        {
                            if (direccion == 0) valor = valor & 0xFB;
                            else valor = valor & 0xFB;
                            subcadena = Convert.ToString(valor, IOCTRLBUF_SIZE).PadLeft(2, '0');
                            buffer = subcadena[1].ToString() + subcadena[0].ToString();
                            buffer = buffer.PadRight(IOCTRLBUF_SIZE2, '0');
                            if (ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer, bytes, ref buffer2, 0, out bytesret, 0) == 0)
                                error = true;
                        }
                        else error = true;
                    }
                }



            }
            else if (control == 1) // Backlight
            {
                // Backlight clears (direction 0) or sets bit 0x01 and writes the byte back once.
                // Here only a parse failure makes the method return false.
                cadena_rec_cpr = cadena_rec_cpr.PadLeft(IOCTRLBUF_SIZE2, '0');
                if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref cadena_rec_cpr, bytes, out bytesret, 0) != 0)
                {
                    try
                    {
                        valor = Convert.ToInt32(cadena_rec_cpr[1].ToString() + cadena_rec_cpr[0].ToString(), IOCTRLBUF_SIZE);
                    }
                    catch
                    {
                        error = true;
                    }
                    if (direccion == 0) valor = valor & 0xFE;
                    else valor = valor | 0x01;
                    string subcadena = Convert.ToString(valor, IOCTRLBUF_SIZE).PadLeft(2, '0');
                    buffer = subcadena[1].ToString() + subcadena[0].ToString();
                    buffer = buffer.PadRight(IOCTRLBUF_SIZE2, '0');
                    string buffer2 = string.Empty;
                    ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer, bytes, ref buffer2, 0, out bytesret, 0);
                }

            }
            // Control values other than 0 and 1 touch nothing and return true.
            return !error;
        }
        /// <summary>
        /// Returns bit 0x01 of the register as 0 or 1, or -1 when the read returns zero or the
        /// first pair is not hex.
        /// </summary>
        public static int Devolverdato_SELLEZORstStatF_N()
        {
            const Int32 TFT_CTRL_RD = 3;
            string buffer = "";
            Int32 bytesret = 0;
            Int32 bytes = 0x33;
            buffer = buffer.PadLeft(IOCTRLBUF_SIZE2, '0');
            int salida;
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref buffer, bytes, out bytesret, 0) != 0)
            {
                try
                {
                    salida = Convert.ToInt32(buffer[1].ToString() + buffer[0].ToString(), IOCTRLBUF_SIZE) & 0x0001;
                }
                catch
                {
                    salida = -1;
                }

            }
            else
            {
                return -1;
            }
            return salida;
        }
        /// <summary>
        /// Read-modify-write of bit 0x08: valor 0 clears it, any other value sets it. Returns false
        /// on a zero read, a non-hex pair or a zero write.
        /// </summary>
        public static bool Activar_reset_registro(int valor)
        {
            const Int32 TFT_CTRL_WR = 4;
            const int TFT_CTRL_RD = 3;
            int valor_leido = 0;
            string buffer = "";
            string buffer_wr = "";
            Int32 bytesret = 0;
            int bytes = 0;
            bytes = 0x30;
            buffer = buffer.PadLeft(IOCTRLBUF_SIZE2, '0');
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref buffer, bytes, out bytesret, 0) == 0) return false;
            try
            {
                valor_leido = Convert.ToInt32(buffer[1].ToString() + buffer[0].ToString(), IOCTRLBUF_SIZE);
            }
            catch
            {
                return false;
            }
            if (valor == 0)
                valor_leido = valor_leido & 0xF7;
            else
                valor_leido = valor_leido | 0x08;

            string subcadena = Convert.ToString(valor_leido, IOCTRLBUF_SIZE).PadLeft(2, '0');
            buffer_wr = subcadena[1].ToString() + subcadena[0].ToString();
            buffer_wr = buffer_wr.PadRight(IOCTRLBUF_SIZE2, '0');
            string buffer2 = "";
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer_wr, bytes, ref buffer2, 0, out bytesret, 0) == 0) return false;
            return true;
        }
        /// <summary>
        /// Drives bit 0x08 low, high, then low with three writes, reading the register again before
        /// the third write and once more at the end. Returns true only if every read, parse and
        /// write succeeds.
        /// </summary>
        public static bool Almacenar_Brillo_TFT()
        {

            const Int32 TFT_CTRL_RD = 3;
            const Int32 TFT_CTRL_WR = 4;
            int valor = 0;
            string buffer = "";
            string buffer_wr = "";
            Int32 bytesret = 0;
            int bytes = 0;
            bytes = 0x20;
            buffer = buffer.PadLeft(IOCTRLBUF_SIZE2, '0');
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref buffer, bytes, out bytesret, 0) == 0) return false;
            try
            {
                valor = Convert.ToInt32(buffer[1].ToString() + buffer[0].ToString(), IOCTRLBUF_SIZE);
            }
            catch
            {
                return false;
            }
            valor = valor & 0xF7;
            string subcadena = Convert.ToString(valor, IOCTRLBUF_SIZE).PadLeft(2, '0');
            buffer_wr = subcadena[1].ToString() + subcadena[0].ToString();
            buffer_wr = buffer_wr.PadRight(IOCTRLBUF_SIZE2, '0');
            string buffer2 = "";
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer_wr, bytes, ref buffer2, 0, out bytesret, 0) == 0) return false;

            // The second write reuses the value from the first read with 0x08 now set, without
            // reading again.
            valor = valor | 0x08;
            subcadena = Convert.ToString(valor, IOCTRLBUF_SIZE).PadLeft(2, '0');
            buffer_wr = subcadena[1].ToString() + subcadena[0].ToString();
            buffer_wr = buffer_wr.PadRight(IOCTRLBUF_SIZE2, '0');
            buffer2 = "";
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer_wr, bytes, ref buffer2, 0, out bytesret, 0) == 0) return false;

            buffer = buffer.PadLeft(IOCTRLBUF_SIZE2, '0');
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref buffer, bytes, out bytesret, 0) == 0) return false;
            try
            {
                valor = Convert.ToInt32(buffer[1].ToString() + buffer[0].ToString(), IOCTRLBUF_SIZE);
            }
            catch
            {
                return false;
            }
            valor = valor & 0xF7;
            subcadena = Convert.ToString(valor, IOCTRLBUF_SIZE).PadLeft(2, '0');
            buffer_wr = subcadena[1].ToString() + subcadena[0].ToString();
            buffer_wr = buffer_wr.PadRight(IOCTRLBUF_SIZE2, '0');
            buffer2 = "";
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer_wr, bytes, ref buffer2, 0, out bytesret, 0) == 0) return false;

            buffer = buffer.PadLeft(IOCTRLBUF_SIZE2, '0');
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref buffer, bytes, out bytesret, 0) == 0) return false;
            try
            {
                valor = Convert.ToInt32(buffer[1].ToString() + buffer[0].ToString(), IOCTRLBUF_SIZE);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sets bit 0x01, the bit Devolverdato_SELLEZORstStatF_N reports, and writes the byte back.
        /// Returns false on a read, parse or write failure.
        /// </summary>
        public static bool Borrar_SELLEZORstStatF_N()
        {
            const Int32 TFT_CTRL_WR = 4;
            const int TFT_CTRL_RD = 3;
            int valor_leido = 0;
            string buffer = "";
            string buffer_wr = "";
            Int32 bytesret = 0;
            int bytes = 0;
            bytes = 0x33;
            buffer = buffer.PadLeft(IOCTRLBUF_SIZE2, '0');
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_RD, null, 0, ref buffer, bytes, out bytesret, 0) == 0) return false;
            try
            {
                valor_leido = Convert.ToInt32(buffer[1].ToString() + buffer[0].ToString(), IOCTRLBUF_SIZE);
            }
            catch
            {
                return false;
            }
            valor_leido |= 0x01;

            string subcadena = Convert.ToString(valor_leido, IOCTRLBUF_SIZE).PadLeft(2, '0');
            buffer_wr = subcadena[1].ToString() + subcadena[0].ToString();
            buffer_wr = buffer_wr.PadRight(IOCTRLBUF_SIZE2, '0');
            string buffer2 = "";
            if (ConnectionManager.DeviceIoControl(TFT_CTRL_WR, buffer_wr, bytes, ref buffer2, 0, out bytesret, 0) == 0) return false;
            return true;
        }


        /// <summary>
        /// Return the values stored by the latest Lectura_de_datos_IRQ call.
        /// </summary>
        public static byte devolver_TipoPaquete()
        {
            return TipoPaquete;
        }
        public static byte devolver_Target_Origen()
        {
            return Origen;
        }
        /// <summary>
        /// Packs local time as BCD bytes: year modulo 100, month, day, day of week (Sunday 0 to
        /// Saturday 6), hour, minute, second, then 0. The tens go in the high nibble, so minute 37
        /// becomes 0x37. On an exception the error is logged and all eight bytes are zeroed.
        /// </summary>
        public static byte[] GetDateTimeAsByteArray()
        {
            byte[] time_data = new byte[8];
            DateTime time = DateTime.Now;
            byte year = (byte)(time.Year % 100);
            try
            {
                time_data[(0)] = (byte)(((year / 10) << 4) + (year % 10));
                time_data[(1)] = (byte)(((time.Month / 10) << 4) + (time.Month % 10));
                time_data[(2)] = (byte)(((time.Day / 10) << 4) + (time.Day % 10));
                time_data[(3)] = (byte)((((byte)time.DayOfWeek / 10) << 4) + ((byte)time.DayOfWeek % 10));
                time_data[(4)] = (byte)(((time.Hour / 10) << 4) + (time.Hour % 10));
                time_data[(5)] = (byte)(((time.Minute / 10) << 4) + (time.Minute % 10));
                time_data[(6)] = (byte)(((time.Second / 10) << 4) + (time.Second % 10));
                time_data[(7)] = (byte)(0);
            }
            catch (Exception ex)
            {
                TraceLog.Write(ex);
                Array.Clear(time_data, 0, time_data.Length);
            }
            return time_data;
        }
        /// <summary>
        /// Fetches a packet with code 5 and returns it untouched, or "ERROR" when the call returns
        /// zero. Along the way it decodes the type and source fields that the devolver_ methods
        /// report.
        /// </summary>
        public static string Lectura_de_datos_IRQ()
        {
            if (bModoPrueba) return "";
            string buffer = "";
            Int32 bytesret = 0;
            TipoPaquete = 0;
            Origen = 0;
            // buffer is empty, so this makes it 32 '0' characters, matching the output size passed
            // to the call.
            buffer += buffer.PadLeft(IOCTRLBUF_SIZE2, '0');
            if (ConnectionManager.DeviceIoControl(IRQ_PACK_REQ, null, 0, ref buffer, IOCTRLBUF_SIZE2, out bytesret, 0) != 0)
            {
                // Characters 29 and 28 give the type byte, masked with 0x70, which keeps the bits
                // used by the TIPO_ constants. In PrepararComando packets this pair holds 0x20
                // (TIPO_CMD). In PrepararEvento packets it holds 0x10 ORed with the count, which
                // masks to TIPO_EVT. Non-hex text throws here uncaught.
                TipoPaquete = (byte)(Convert.ToByte((buffer[29].ToString() + buffer[(28)].ToString()), IOCTRLBUF_SIZE) & 0x70);
                // The last pair, the same position where outgoing packets put the destination.
                Origen = Convert.ToByte((buffer[31].ToString() + buffer[(30)].ToString()), IOCTRLBUF_SIZE);

                return Convert.ToString(buffer); //OJO, ESTOY DEVOLIVIENDO EL BUFER SIN TOCAR
            }
            else
            {
                return "ERROR";
            }

        }
        #endregion
        /// <summary>
        /// Gives the same two characters as SwapNibbleToString by printing the byte in hex and
        /// reversing the digits: 0x50 gives "05", 0x01 gives "10".
        /// </summary>
        private static string RotarByte2String(byte valor)
        {
            string cadena = "";
            string subcadena = Convert.ToString(valor, IOCTRLBUF_SIZE);
            subcadena = subcadena.PadLeft(2, '0');
            cadena = cadena + subcadena[1].ToString();
            cadena = cadena + subcadena[0].ToString();
            return cadena;
        }
    }
}
