/*
 * Builds, sends and reads back fixed 16-byte command frames for a device reached through
 * ConnectionManager. A command is filled through its properties or a static factory. Encode then
 * writes the command, control, type and target bytes into bufferCommand and turns all 16 bytes
 * into 32 hex characters with each byte's nibbles swapped, and SendPacket hands that text to
 * ConnectionManager.WriteFile. Replies are polled by sending a 35-character request and waiting on
 * IOevent.iovento, and Decode runs the reply text back through CustomAscii.getCustomBytes, which
 * undoes the swap. All instances share the static locker, locker_polling, Contador and
 * bModoPrueba, so sends and polls are serialized across the whole process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VBDataStruct;
using System.Threading;

namespace CyreTo
{
    /// <summary>
    /// Frame layout in bufferCommand: byte 0 holds the command and bytes 1 to 12 the data. Byte 13
    /// is the control register, with the data count in its low nibble plus flag bits. Byte 14 holds
    /// the command or event type and byte 15 the target.
    /// </summary>
    public class SELLEZOCommand
    {
        /// <summary>
        /// Used as error code -1 for a wrong-length frame or a failed read; Decode and DecodeBytes
        /// store twice this, -2, when parsing throws.
        /// </summary>
        private const int NONE = -1;

        // Código de la causa/origen de la petición de comunicación
        public const byte IRQ = 0;
        public const byte POLLING = 1;
        /// <summary>
        /// Static, so Write, WriteEvent, SendPacket and SendJoinedPackets of every instance share
        /// one lock. Write takes it and SendPacket takes it again on the same thread, which a C#
        /// lock allows.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Held by ReadPolling and ReadPollingMultiple around a whole request and wait cycle; it is
        /// separate from locker, so a poll in progress does not block Write.
        /// </summary>
        private static object locker_polling = new object();
        /// <summary>
        /// Request counter shared by ReadFile and ReadFileMultiple. It is sent as 200 plus its
        /// value and stored in IOevent.iovento.iocode; after each poll it advances and wraps from
        /// 40 back to 1, so the prefix always has three digits (200 to 239).
        /// </summary>
        private static int Contador = 0;
        /// <summary>
        /// When true, Write, WriteEvent and Encode do nothing (Encode returns an empty string), and
        /// ReadPolling() returns an empty generic command without touching the device.
        /// </summary>
        public static bool bModoPrueba = false;
        // Códigos de destino del dispositivo
        public const byte TARGET_DEV_IO = 0;
        public const byte TARGET_MAINDEVICE = 7;

        // validación valor de retorno
        public const int INCORRECT_VALUE = -100;
        public const int CORRECT_VALUE = 100;

        // Modos de solicitud del envío de un comando: IRQ ó Polling
        public enum REQUEST_MODE : int
        {
            NONE = -1,
            IRQ = 0,
            POLLING = 1
        };

        // Modos de ejecución del envío de un comando: Inmediato o diferido, que añade a los datos
        // del comando el dato guardado en la variable modoDeValidacion
        public enum EXECUTE_MODE : int
        {
            MODO_INMEDIATO = 0,
            MODO_DIFERIDO = 1
        }

        /// <summary>
        /// Byte forms of EXECUTE_MODE; Encode and PrepararComando_V2 compare the execution mode
        /// against MODO_DIFERIDO.
        /// </summary>
        public const byte MODO_DIFERIDO = 1;
        public const byte MODO_INMEDIATO = 0;

        // Códigos valores de retorno 
        private const byte NULO = 0x00;
        /// <summary>
        /// Bit flags for byte 14 of the frame: IsEvent tests 0x10 and IsCommand tests 0x20, so a
        /// value such as TIPO_GENERICA1 (0x30) answers true to both.
        /// </summary>
        private const byte TIPO_EVT = 0x10;
        private const byte TIPO_CMD = 0x20;
        private const byte TIPO_GENERICA1 = 0x30;
        private const byte TIPO_GENERICA2 = 0x40;
        private const byte TIPO_GENERICA3 = 0x50;
        private const byte TIPO_GENERICA4 = 0x60;
        private const byte TIPO_GENERICA5 = 0x70;

        // Códigos tipo comando
        public const byte TYPE_CMD_NONE = 0x00;
        public const byte TYPE_CMD_DEVICEIOCONTROL = 0x01;
        public const byte TYPE_CMD_READ = 0x02;
        public const byte TYPE_CMD_WRITE = 0x03;
        public const byte TYPE_CMD_IRQ = 0x05;

        //Tamaño en bytes del comando
        public const int SIZE_COMMAND_IN_BYTES = 16;
        //Tamaño en caracteres ASCII del comando
        public const int SIZE_COMMAND_IN_ASCII = 32;
        //Tamaño en caracteres ASCII del comando + cabecera
        public const int SIZE_COMMAND_IN_ASCII_AND_HEADER = SIZE_COMMAND_IN_ASCII + 3;

        //Tamaño de los datos para DeviceIoControl
        public const int IOCTRLBUF_SIZE2 = (SIZE_COMMAND_IN_ASCII * 8) / 8; // 32

        //Número de caracteres a los que equivale un comando
        public const int TAM_COMANDO = 13;
        //Número máximo de datos útiles que pueden formar parte de un comando
        public const int MAX_NUM_DATOS_SIN_COMANDO = 12;
        //Número máximo de datos de un comando incluyendo el número de datos de un comando
        public const int MAX_NUM_DATOS_MAS_COMANDO = 13;
        //Número de caracteres a los que equivale un comando
        public const int TAMAÑO_DATOS_MAS_COMANDO_POLLING = 14;

        //Posición del byte de datos que contiene el valor de retorno de los comandos tipo lectura
        public const int LECTURA_DATO_IRQ = 2;


        // Formato de un comando
        public const int SIZE_OF_COMMAND_TAIL = 3;
        public const int IRQ_CODE_REQ = 1;
        public const int IRQ_PACK_REQ = 5;
        public const uint POS_COMMAND_BYTE = 0;
        public const uint POS_START_DATA = 1;
        public const uint POS_TARGET_BYTE = 15;
        public const uint POS_TYPE_COMMAND_OR_EVENT_BYTE = 14;
        public const uint POS_REGCONTROL_BYTE = 13;


        // buffer del comando
        public byte[] bufferCommand;
        // número de datos del comando
        protected int numDatos;
        // Destino del comando
        protected byte target; // 8 bit
        // comando
        protected byte command;
        // código modo de ejecución del comando
        protected byte mode_execute;
        // petición del comando POLLING ó IRQ
        protected REQUEST_MODE mode_request;
        //Tipo de comando (READ, WRITE, IOCTRL...)
        public byte type_command;
        //Código autoincremental en los comandos sin preguntar que los ha provocado (p.ej. las lecturas generadas en el bucle principal)
        public byte counter_subcommand_READ;

        // Tratamiento de errores
        protected Boolean cmdError;
        /// <summary>
        /// Error state: 0 after construction and 1 after a Decode or DecodeBytes that did not fail.
        /// It is -1 (NONE) for a wrong-length frame or a failed read, and -2 when decoding threw.
        /// Only negative values count as HasError.
        /// </summary>
        protected int iError;

        /// <summary>
        /// Filled only by Decode, with the received text minus any 3-character header, so
        /// StringCommand is empty for commands built locally.
        /// </summary>
        protected StringBuilder stringCommand;
        /// <summary>
        /// Stays 0 until ReadPolling(byte) sets CORRECT_VALUE or INCORRECT_VALUE, so an ungraded
        /// command answers false to both IsCorrectReturnValue and IsIncorrectReturnValue.
        /// </summary>
        protected int iResultReturnValue;

        public string StringCommand
        {
            get { return stringCommand.ToString(); }
        }

        //----------------------------------------------------------------------
        /// <summary>Default constructor: complete de buffer with zeros</summary>
        ///----------------------------------------------------------------------
        public SELLEZOCommand()
        {
            this.stringCommand = new StringBuilder(SIZE_COMMAND_IN_ASCII);

            // Exactly SIZE_COMMAND_IN_BYTES long. Encode writes positions up to 15, and Decode
            // fills this array in place through the ref argument to CustomAscii.getCustomBytes,
            // which stops at b.Length.
            this.bufferCommand = new byte[16] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                                          , 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            this.setError(NULO);
        }

        //----------------------------------------------------------------------
        /// <summary>Establece un código de error</summary>
        ///----------------------------------------------------------------------
        protected void setError(int _ierror)
        {
            this.iError = _ierror;
        }

        public bool IsIncorrectReturnValue
        {
            get
            {
                if (this.iResultReturnValue == SELLEZOCommand.INCORRECT_VALUE) return true;
                return false;
            }
        }

        public bool IsCorrectReturnValue
        {
            get
            {
                if (this.iResultReturnValue == SELLEZOCommand.CORRECT_VALUE) return true;
                return false;
            }
        }

        protected void setResult(int _result)
        {
            this.iResultReturnValue = _result;
        }
        /// <summary>
        /// Indica si el comando se ha creado a través de la recepcin de un comando físico
        /// </summary>
        public bool IsCommand
        {
            get
            {
                // Index 14 is the same position as POS_TYPE_COMMAND_OR_EVENT_BYTE; Encode stores
                // TIPO_CMD there, so any encoded command reports IsCommand.
                return ((this.bufferCommand[SELLEZOCommand.TAMAÑO_DATOS_MAS_COMANDO_POLLING] & TIPO_CMD) > 0) ? true : false;
            }
        }

        /// <summary>
        /// Indica si el comando se ha creado a través de la recepcin de un evento
        /// </summary>
        public bool IsEvent
        {
            get
            {
                // Text built by PrepararEvento carries "11" at byte 14, which Decode turns into
                // 0x11, so its 0x10 bit makes IsEvent true.
                return ((this.bufferCommand[SELLEZOCommand.TAMAÑO_DATOS_MAS_COMANDO_POLLING] & TIPO_EVT) > 0) ? true : false;
            }
        }

        public bool HasError
        {
            // HasError and IsOk are exact opposites: codes 0 and 1 are OK, while -1 and -2 are
            // errors.
            get { return this.iError < 0; }
        }

        public bool IsOk
        {
            get { return this.iError >= NULO; }
        }

        public int ErrorCode
        {
            get { return this.iError; }
        }

        public static SELLEZOCommand FactoryGeneric(byte t_target)
        {
            // Starting state for most builders: IRQ request, immediate execution, an all-zero
            // buffer and error code 0.
            SELLEZOCommand c = new SELLEZOCommand()
            {
                mode_request = REQUEST_MODE.IRQ,
                mode_execute = MODO_INMEDIATO,
                target = t_target
            };

            return c;
        }

        public static SELLEZOCommand FactoryErrorRead(byte t_target)
        {
            SELLEZOCommand cmderr = new SELLEZOCommand()
            {
                mode_request = REQUEST_MODE.IRQ,
                mode_execute = MODO_INMEDIATO,
                target = t_target
            };
            // Same as FactoryGeneric but with error code -1; ReadFile and ReadPolling(byte) return
            // this when no usable reply came back.
            cmderr.setError(NONE);
            return cmderr;
        }
        //----------------------------------------------------------------------
        /// <summary>cmd code accessor</summary>
        ///----------------------------------------------------------------------
        public byte Command
        {
            get { return this.command; }
            set { this.command = value; }
        }

        //----------------------------------------------------------------------
        /// <summary>Name or number of the target to windows device</summary>
        ///----------------------------------------------------------------------
        public byte Target
        {
            get { return this.target; }
            set { this.target = value; }
        }

        //----------------------------------------------------------------------
        /// <summary>mode_execute código del modo de ejecución</summary>
        ///----------------------------------------------------------------------
        public byte Mode_Execute
        {
            set { this.mode_execute = value; }
        }

        //----------------------------------------------------------------------
        /// <summary>mode_request código del modo de la petición</summary>
        ///----------------------------------------------------------------------
        public byte Mode_Request
        {
            // The byte is cast straight to REQUEST_MODE. Encode only checks for POLLING, so any
            // other value encodes without the polling bit.
            set { this.mode_request = (REQUEST_MODE)value; }
        }

        public bool IsIRQRequest
        {
            get { return this.mode_request == REQUEST_MODE.IRQ; }
        }

        //----------------------------------------------------------------------
        /// <summary>Num. Datos</summary>
        ///----------------------------------------------------------------------
        public int NumDatos
        {
            get { return this.numDatos; }
            set {
                this.numDatos = value;
                // Caps the count at 12 data bytes, the room between the command byte and the
                // control byte; for example, 15 becomes 12.
                if (this.numDatos > MAX_NUM_DATOS_SIN_COMANDO)
                {
                    this.numDatos = MAX_NUM_DATOS_SIN_COMANDO;
                }
            }
        }

        //----------------------------------------------------------------------
        /// <summary>Accede al buffer útil de datos en forma de vector de bytes</summary>
        ///----------------------------------------------------------------------
        public byte[] DataBuffer
        {
            get {
                // Returns null rather than an empty array when there is no data.
                if (NumDatos == 0) return null;
                byte[] _buffer = new byte[NumDatos];
                // Data starts at position 1, right after the command byte; for example, NumDatos 3
                // copies bufferCommand[1] to bufferCommand[3].
                Array.Copy(this.bufferCommand, 1, _buffer, 0, this.numDatos);

                return _buffer;
            }
            set {
                if (value == null) {
                    // Null only zeroes the count; bytes already in the buffer stay there and are
                    // still sent by Encode.
                    this.numDatos = 0;
                    return;
                }

                this.numDatos = value.Length;
                // The count follows the array's length, not any count set earlier, and is capped
                // at 12.
                this.numDatos = this.numDatos > MAX_NUM_DATOS_SIN_COMANDO ? MAX_NUM_DATOS_SIN_COMANDO : this.numDatos;

                uint i = 1;
                // Every byte of value is copied, even past the cap. Bytes 13 to 15 of a longer
                // array land in the control, type and target positions, which Encode then
                // rewrites. An array longer than 15 runs past the 16-byte buffer and throws
                // IndexOutOfRangeException.
                foreach (byte _b in value)
                {
                    this.bufferCommand[i] = _b;
                    i += 1;
                }
            }
        }

        //----------------------------------------------------------------------
        /// <summary>Set data info into the buffer</summary>
        ///----------------------------------------------------------------------
        public void Data(int index, int sizeofData, byte _value)
        {
            // Sets the count first (capped at 12), then writes the byte only when index falls
            // inside it; the data byte at index 0 goes to bufferCommand[1].
            this.NumDatos = sizeofData;
            if (index < this.numDatos)
            {
                this.bufferCommand[1 + index] = _value;
            }

        }

        public void Data(int index, byte _value)
        {
            // Relies on a count already set through NumDatos, DataBuffer or the three-argument
            // overload; with count 0 nothing is written.
            if (index < this.numDatos)
            {
                this.bufferCommand[1 + index] = _value;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>Escribe en el device (antiguo Escribir comando)</summary>
        ///----------------------------------------------------------------------
        public void Write(byte comando, byte Tamaño_Buffer, byte target_destino, byte[] m_dato, int modo_request, int modo_ejecucion)
        {
            // Holds locker while the fields are set, encoded and sent, so no other holder of
            // locker can send between these steps; SendPacket re-enters the same lock.
            lock (locker)
            {
                if (bModoPrueba) { return; }

                this.command = comando;
                // The data count comes from the length of m_dato (capped at 12) through the
                // DataBuffer setter.
                this.DataBuffer = m_dato;
                this.target = target_destino;
                this.mode_request = (REQUEST_MODE)modo_request;
                this.mode_execute = (byte)modo_ejecucion;
                // Encode also writes the command, control, type and target bytes into
                // bufferCommand, so the buffer matches what was sent.
                string sOutCommand = this.Encode();
                this.SendPacket(sOutCommand);
            }
        }

        //----------------------------------------------------------------------
        /// <summary>Write the command into the device</summary>
        ///----------------------------------------------------------------------
        public void Write()   {
            // Takes no lock itself; serialization with other senders happens inside SendPacket.
            if (bModoPrueba) { return; }
            this.SendPacket(this.Encode());
        }

        //----------------------------------------------------------------------
        /// <summary>Escribir en el device</summary>
        ///----------------------------------------------------------------------
        public void Write(byte _comando, byte _tamaño_datos, byte[] _buffer_datos)
        {
            this.Command = _comando;
            // Order matters here. NumDatos sets the count, but when data follows, the DataBuffer
            // setter replaces it with the array length; for example, size 2 with a 4-byte array
            // sends 4 data bytes.
            this.NumDatos = _tamaño_datos;
            if (_tamaño_datos > 0 ) this.DataBuffer = _buffer_datos;
            this.Mode_Execute = MODO_INMEDIATO;
            // IRQ is byte 0, so the control register gets no polling bit.
            this.Mode_Request = IRQ;
            this.Write();
        }

        public static void Write(byte _comando, byte _target, byte _tamaño_datos, byte[] _buffer_datos)
        {   
            // Builds a fresh command instead of using an existing instance, so callers never share
            // a buffer; Mode_Request 0 below is IRQ.
            SELLEZOCommand _outCommand = SELLEZOCommand.FactoryGeneric(_target);
            _outCommand.Command = _comando;
            _outCommand.NumDatos = _tamaño_datos;
            if (_tamaño_datos > 0) _outCommand.DataBuffer = _buffer_datos;

            _outCommand.Mode_Execute = SELLEZOCommand.MODO_INMEDIATO;
            _outCommand.Mode_Request = 0;
            _outCommand.Write();
        }


        //----------------------------------------------------------------------
        public void WriteEvent(byte CODE_evento)
        {
            // Wraps a single event code as a one-byte payload.
            byte[] byte_code = new byte[1];
            byte_code[0] = CODE_evento;
            WriteEvent(1, byte_code);
        }

        //----------------------------------------------------------------------
        private void WriteEvent(byte Tamaño_Buffer, byte[] m_dato)
        {
            // Test mode is checked before taking locker, so the call returns without waiting on
            // another sender.
            if (bModoPrueba) { return; }
            lock (locker)
            {
                string valoresSalida = "";
                // The event text is built by PrepararEvento rather than Encode, so bufferCommand
                // and the instance fields are left unchanged.
                valoresSalida = PrepararEvento(Tamaño_Buffer, m_dato);
                this.SendPacket(valoresSalida);
            }
        }

        /// <summary>
        /// Prepara un comando con formato SELLEZO_3 para escribir en el device
        /// </summary>
        public string Encode()
        {
            if (bModoPrueba) { return ""; }

            StringBuilder sOutCommand = new StringBuilder(32);
            int regControl = 0;

            // The control byte keeps the data count in its low nibble, adds 0x40 for deferred
            // execution and 0x10 (SIZE_COMMAND_IN_BYTES) for polling. For example, 3 data bytes,
            // deferred and polling give 0x53. Decode reads back only the low nibble, so these
            // flags do not change NumDatos.
            regControl = this.numDatos;
            if (this.mode_execute == MODO_DIFERIDO) regControl |= 0x40;
            if (this.mode_request == REQUEST_MODE.POLLING) regControl |= SIZE_COMMAND_IN_BYTES;
            bufferCommand[POS_REGCONTROL_BYTE] = (byte)(regControl);
            bufferCommand[POS_COMMAND_BYTE] = this.Command;
            bufferCommand[POS_TARGET_BYTE] = this.target;
            // The type byte is set to TIPO_CMD whatever the command; events are built by
            // PrepararEvento instead.
            bufferCommand[POS_TYPE_COMMAND_OR_EVENT_BYTE] = TIPO_CMD;

            foreach (var item in bufferCommand)
            {
                // Each byte is nibble-swapped and written as two uppercase hex digits, so 0x3A
                // becomes "A3". CustomAscii.getCustomBytes reads the pair as the second digit
                // times 16 plus the first, 0x30 + 0x0A = 0x3A, which restores the byte. Positions
                // 1 to 12 beyond numDatos go out with whatever they hold.
                sOutCommand.AppendFormat("{0:X2}", SwapNibble(item));
            }

            return sOutCommand.ToString();
        }

        //----------------------------------------------------------------------
        public static SELLEZOCommand Decode(byte[] _dataASCII)
        {
            SELLEZOCommand _modelcmd = new SELLEZOCommand();
            byte customAsciiStart = 0;

            try
            {
                // Accepts either a bare 32-character frame or one with a 3-character header in
                // front (35 characters); any other length yields a zeroed command with error -1.
                if (_dataASCII.Length == SIZE_COMMAND_IN_ASCII || _dataASCII.Length == SIZE_COMMAND_IN_ASCII_AND_HEADER)
                {
                    // Se guarda la cabecera
                    if (_dataASCII.Length == SIZE_COMMAND_IN_ASCII_AND_HEADER)
                    {
                        // The header digits are read as decimal ASCII: for "215", type_command
                        // becomes 2 and counter_subcommand_READ becomes 15, and hex parsing starts
                        // after them at index 3.
                        customAsciiStart = 3;
                        _modelcmd.type_command = (byte)(_dataASCII[0] - 48);
                        _modelcmd.counter_subcommand_READ = (byte)((_dataASCII[SELLEZOCommand.POS_COMMAND_BYTE + 1] - 48) * 10 + (_dataASCII[SELLEZOCommand.POS_COMMAND_BYTE + 2] - 48));
                    }

                    // Se parsean los datos recibidos realmente
                    CustomAscii.getCustomBytes(customAsciiStart, ref _modelcmd.bufferCommand, ref _dataASCII);
                    // At this point bufferCommand holds the 16 decoded bytes; command and target
                    // are copied out of positions 0 and 15.
                    _modelcmd.command = _modelcmd.bufferCommand[POS_COMMAND_BYTE];
                    _modelcmd.target = _modelcmd.bufferCommand[SELLEZOCommand.POS_TARGET_BYTE];
                    // Only the low nibble of the control byte is the count, so flag bits 0x40 and
                    // 0x10 are dropped; values 13 to 15 are capped to 12 by NumDatos.
                    _modelcmd.NumDatos = (_modelcmd.bufferCommand[SELLEZOCommand.POS_REGCONTROL_BYTE] & 0x0F);
                    // Keeps the received hex text without its header, exposed through
                    // StringCommand.
                    _modelcmd.stringCommand.Append(Encoding.ASCII.GetString(_dataASCII, customAsciiStart, (_dataASCII.Length - customAsciiStart)));
                }
                else
                {
                    // A wrong-length frame still gives a usable object: command and target 0,
                    // twelve zero data bytes and error -1.
                    _modelcmd.command = NULO;
                    _modelcmd.target = NULO;
                    _modelcmd.DataBuffer = new byte[MAX_NUM_DATOS_SIN_COMANDO];
                    _modelcmd.setError(NONE);
                }
            }
            catch (Exception)
            {
                // Reached, for example, when a character is not one of the 22 hex digits known to
                // CustomAscii (KeyNotFoundException), or when the input is null.
                _modelcmd.setError(NONE * 2);
            }
            finally
            {
                // cmdError is never set in this class; this branch stores 1 only when no error
                // was set above.
                if (!_modelcmd.cmdError && !_modelcmd.HasError)
                {
                    // Decode results that parsed report IsOk; failures keep their error code.
                    _modelcmd.setError(1);
                }
            }
            // Never null: every path returns the new command, with its outcome in ErrorCode.
            return _modelcmd;

        }

        //----------------------------------------------------------------------
        public static SELLEZOCommand DecodeBytes(ref byte[] _dataBYTES)
        {
            SELLEZOCommand _modelcmd = new SELLEZOCommand();
            try
            {
                // Raw variant: the 16 bytes are taken as they are, with no hex parsing and no
                // nibble swap, and StringCommand stays empty.
                if (_dataBYTES.Length == SIZE_COMMAND_IN_BYTES)
                {
                    _dataBYTES.CopyTo(_modelcmd.bufferCommand, 0);
                    _modelcmd.command = _modelcmd.bufferCommand[POS_COMMAND_BYTE];
                    _modelcmd.target = _modelcmd.bufferCommand[SELLEZOCommand.POS_TARGET_BYTE];

                    _modelcmd.NumDatos = (_modelcmd.bufferCommand[SELLEZOCommand.POS_REGCONTROL_BYTE] & 0x0F);
                }
                else
                {
                    _modelcmd.command = NULO;
                    _modelcmd.target = NULO;
                    _modelcmd.setError(NONE);
                }
            }
            catch (Exception)
            {
                // Reached, for example, when _dataBYTES is null; the error code becomes -2.
                _modelcmd.setError(NONE * 2);
            }
            finally
            {
                if (!_modelcmd.cmdError && !_modelcmd.HasError)
                {
                    _modelcmd.setError(1);
                }
            }
            return _modelcmd;

        }

        //----------------------------------------------------------------------
        public static SELLEZOCommand Factory(ref string _dataASCII)
        {
            // Characters outside ASCII become '?' under Encoding.ASCII, and Decode then fails on
            // them with error -2.
            return SELLEZOCommand.Decode(Encoding.ASCII.GetBytes(_dataASCII));
        }

        //----------------------------------------------------------------------
        private int SendPacket(string Buffer)
        {
            lock(locker) {
                int nbBytesSent = 0;
                // Only text whose length is a multiple of 32 is written; other lengths send
                // nothing and return 0. The count sent comes back from ConnectionManager.WriteFile
                // through nbBytesSent.
                if (Buffer.Length % 32 == 0)
                {
                    ConnectionManager.WriteFile(ref Buffer, Buffer.Length, ref nbBytesSent, 0);
                }
                return nbBytesSent;
            }
        }

        //----------------------------------------------------------------------
        public static int SendJoinedPackets(string scommandsBuffer)
        {
            lock (locker)
            {
                int commandLength = 32, bytesSent = 0, nbBytesSent;
                // Sends the whole string in one call whatever its length. The return value is the
                // length modulo 32, not a byte count: 64 characters give 0 and 70 give 6.
                nbBytesSent = scommandsBuffer.Length % commandLength;
                ConnectionManager.WriteFile(ref scommandsBuffer, scommandsBuffer.Length, ref bytesSent, 0);

                return nbBytesSent;
            }
        }

        //----------------------------------------------------------------------
        public static string PrepararComando_V2(byte Comando, byte NumDatos, byte Destino, byte[] DatosIn, int modo_request, int modo_ejecucion)
        {
            string sDatos = "";
            string auxStr = "";

            // Deferred execution adds 0x40 to the count byte, the same flag Encode ORs into the
            // control byte; no polling flag is set here.
            if (modo_ejecucion == MODO_DIFERIDO) NumDatos += 0x40;

            char[] swap06 = new char[24];
            char[] swapRC = new char[6];

            // The result is padded, so a command whose swapped value is below 0x10 still gives
            // two hex digits.
            string sComando = Convert.ToString(((Comando >> 4) & 0xFF) | ((Comando << 4) & 0xFF), 16).PadLeft(2, '0');

            // Packs the count, 0x20 and the target into one number and prints it in hex. For
            // example, count 3 and target 7 give 0x032007, printed as "32007" and padded to
            // "032007".
            auxStr = Convert.ToString((65536 * (NumDatos & 0xFF)) + 0x2000 + (Destino & 0xFF), 16);
            if (auxStr.Length < 6)
            {
                auxStr = auxStr.PadLeft(6, '0');
            }
            // Swapping each digit pair nibble-swaps the three bytes: "032007" becomes "300270",
            // the same text Encode writes for control 0x03, type 0x20 and target 0x07.
            for (int i = 0; i <= 2; i++)
            {
                swapRC[i * 2] = auxStr[i * 2 + 1];
                swapRC[i * 2 + 1] = auxStr[i * 2];
            }

            // Reads DatosIn[0] to DatosIn[11] as two 6-byte big-endian groups, so DatosIn needs at
            // least 12 elements whatever NumDatos says; each group prints as 12 hex digits.
            for (int i = 0; i <= 1; i++)
            {
                sDatos = Convert.ToString(
                    (DatosIn[i * 6 + 5] & 0xFFL) +
                    256 * (DatosIn[i * 6 + 4] & 0xFFL) +
                    65536 * (DatosIn[i * 6 + 3] & 0xFFL) +
                    16777216 * (DatosIn[i * 6 + 2] & 0xFFL) +
                    4294967296 * (DatosIn[i * 6 + 1] & 0xFFL) +
                    1099511627776 * (DatosIn[i * 6] & 0xFFL), 16);
                if (sDatos.Length < 12)
                {
                    sDatos = sDatos.PadLeft(12, '0');
                }
                // Swapping each digit pair nibble-swaps every data byte, matching Encode's
                // per-byte output.
                for (int j = 0; j <= 5; j++)
                {
                    swap06[i * 12 + j * 2] = sDatos[j * 2 + 1];
                    swap06[i * 12 + j * 2 + 1] = sDatos[j * 2];
                }
            }
            sDatos = new string(swap06);

            // The result is 2 + 24 + 6 = 32 lowercase hex characters, one whole frame for
            // SendPacket; unlike Encode, it does not touch bufferCommand.
            return sComando + sDatos + new string(swapRC);
        }

        //----------------------------------------------------------------------
        public static string PrepararEvento(byte NumDatos, byte[] datos)
        {
            string sDatos = "";
            string valoresSalida = "";
            // Event layout: up to 14 data bytes from position 0, then the count with 0x10 set,
            // then the fixed "10"; there is no command byte.
            string sEvento = "10";
            byte swapAux;

            for (int i = 0; i < NumDatos; i++)
            {
                // datos needs at least NumDatos elements.
                sDatos += (ConvertShortToPair(datos[i]));
            }
            // Zero-padding to 28 characters makes room for 14 data bytes; a longer payload makes
            // the text longer, and SendPacket drops any text whose length is not a multiple of 32.
            sDatos = sDatos.PadRight(14 * 2, '0');
            valoresSalida += sDatos;

            // For example, PrepararEvento(1, {0x3A}) gives "a3", then 26 zeros, then "11" (0x11
            // swapped), then "10", for 32 characters in all.
            swapAux = (byte)(NumDatos | 0x10);
            valoresSalida +=  ConvertShortToPair(swapAux) + sEvento;

            return valoresSalida;
        }

        //----------------------------------------------------------------------
        private static string ConvertShortToPair(byte valor)
        {
            return SwapNibbleToString(valor);
        }

        //----------------------------------------------------------------------
        private static byte SwapNibble(byte valor)
        {
            // Exchanges the two 4-bit halves, so 0x3A becomes 0xA3; applying it twice gives back
            // the original byte.
            return (byte)(((valor >> 4) & 0xF) | ((valor << 4) & 0xF0));
        }

        //----------------------------------------------------------------------
        private static string SwapNibbleToString(byte valor)
        {
            // Same swap as SwapNibble, but returns lowercase text padded to two digits; for
            // example, 0x02 becomes "20".
            return Convert.ToString(((valor >> 4) & 0xF) | ((valor << 4) & 0xF0), 16).PadLeft(2, '0');
        }


        //------------------------ Recepción de datos -------------------------------

        public SELLEZOCommand ReadPolling()
        {
            SELLEZOCommand cmd_res = null;
            lock (locker_polling)
            {
                // In test mode the call answers at once with an error-free empty command for this
                // target.
                if (SELLEZOCommand.bModoPrueba)
                {
                    return SELLEZOCommand.FactoryGeneric(this.Target);
                }
                // Inside this lock and the one in ReadPollingMultiple, only one poll at a time
                // uses the shared IOevent.iovento and Contador.
                cmd_res = this.ReadFile();
            }
            return cmd_res;
        }

        public List<SELLEZOCommand> ReadPollingMultiple(uint num_answer)
        {
            List<SELLEZOCommand> lres = null;
            lock (locker_polling)
            {
                lres = this.ReadFileMultiple(num_answer);
            }
            return lres;
        }
        /// <summary>
        /// Sends polling requests until a reply arrives or ConnectionManager.TIEMPO_TIMEOUT
        /// milliseconds have passed, measured with Environment.TickCount.
        /// </summary>
        protected SELLEZOCommand ReadFile()
        {
            int tick_time = Environment.TickCount;
            string slect = String.Empty;
            bool tryAgain = false;

            #region Control de dispositivo
            // When disconnected, tryAgain is set, so the loop is skipped; cmd_response stays null
            // and the method returns null, which ReadPolling(byte) turns into FactoryErrorRead.
            if (!SELLEZODevice.Instance.IsConnected)
            {
                tryAgain = true;
                string sSimuladoResult = "11".PadLeft(32, '0');
                IOevent.iovento.Cmd = SELLEZOCommand.FactoryGeneric(this.Target);
            }
            #endregion

            SELLEZOCommand cmd_response = null;
            // Request body: 28 zeros, then SIZE_COMMAND_IN_ASCII (32, which is 0x20) swapped to
            // "02", then the swapped target, for example 7 as "70". With Contador 5 the full text
            // is "205" plus these 32 characters, 35 in all, the same shape Decode accepts with a
            // header.
            string str = new string('0',28) + ConvertShortToPair(SIZE_COMMAND_IN_ASCII) + ConvertShortToPair(this.Target);

            // tryAgain turns true only once a reply with a non-zero command has been decoded,
            // which ends the loop; until then, requests repeat until the timeout.
            while (Environment.TickCount - tick_time < ConnectionManager.TIEMPO_TIMEOUT && !tryAgain)
            {
                // Each round resets the shared event, sends a new request, and records its code, a
                // cleared returned flag and isPending before waiting.
                IOevent.iovento.Reset();

                // Petición TARGET
                ConnectionManager.Agente.Enviar_datos((200 + Contador).ToString() + str);

                IOevent.iovento.iocode = Contador;
                IOevent.iovento.returned = false;
                IOevent.iovento.isPending = true;
                Thread.Sleep(2);


                // Waits up to the full timeout; a wait that times out uses up the whole time
                // budget, so the loop then ends.
                if (IOevent.iovento.evento.WaitOne((int)ConnectionManager.TIEMPO_TIMEOUT))
                {
                    if ((IOevent.iovento.returned == true) && (IOevent.iovento.hasCommand == true))
                    {
                        // saco directamente el command.
                        cmd_response = SELLEZOCommand.Decode(Encoding.ASCII.GetBytes(IOevent.iovento.Get()));
                        // A reply whose decoded command byte is 0 counts as empty: its error
                        // becomes -1 and polling continues.
                        if (cmd_response != null && cmd_response.command != NULO)
                        {
                            tryAgain = true;
                            cmd_response?.setError(NULO);
                        }
                        else
                        {
                            tryAgain = false;
                            cmd_response?.setError(NONE);
                            Thread.Sleep(1);
                        }
                    }
                    else
                    {
                        tryAgain = false;
                    }
                }
                else
                {
                    slect = String.Empty;
                }
                Thread.Sleep(10);
            }
            // Whatever the outcome, the request is then marked as no longer pending and Contador
            // moves on.
            IOevent.iovento.isPending = false;
            Thread.Sleep(2);
            Contador++;
            if (Contador >= 40) Contador = 1;

            // If no usable reply arrived before the timeout, the caller gets an error command (-1)
            // for this target instead of null.
            if (!tryAgain)
            {
                return SELLEZOCommand.FactoryErrorRead(target);
            }

            return cmd_response;
        }

        /// <summary>
        /// Esta versión del Read permite esperar la presencia de n respuestas -en principio, una por cada
        /// device con el que se lídia.-
        /// </summary>
        /// <param name="num_answer">Número de Answer que el programa debería estar esperando del
        /// usuario.
        /// Pese a que el Read puede ser leído en el momento de aparecer algo en el stream, es preferible 
        /// que implicitamente se tenga en cuenta todo lo que se tiene que leer.</param>
        /// <returns>Una lista de elementos Cmd</returns>
        public List<SELLEZOCommand> ReadFileMultiple(uint num_answer)
        {
            
            #region Gestión del tiempo de polling.
            int tick_time = Environment.TickCount;
            string slect = String.Empty;
            bool tryAgain = false;
            #endregion

            #region Check device
            // When disconnected, the loop is skipped and an empty list is returned.
            if (!SELLEZODevice.Instance.IsConnected)
            {
                tryAgain = true;

                string sSimuladoResult = "11".PadLeft(SIZE_COMMAND_IN_ASCII,'0');
                IOevent.iovento.Cmd = SELLEZOCommand.FactoryGeneric(this.Target);
            }
            #endregion

            List<SELLEZOCommand> ResultadosDevueltos = new List<SELLEZOCommand>();
            SELLEZOCommand cmd_response = null;

            string str = new string('0',28) + ConvertShortToPair(SIZE_COMMAND_IN_ASCII) + ConvertShortToPair(this.Target);

            while (Environment.TickCount - tick_time < ConnectionManager.TIEMPO_TIMEOUT && !tryAgain)
            {
                IOevent.iovento.ResetForNewAnswer();

                // Petición TARGET
                ConnectionManager.Agente.Enviar_datos((200 + Contador).ToString() + str);

                IOevent.iovento.iocode = Contador;
                IOevent.iovento.isPending = true;
                // num_answer is handed to the shared event together with the request code.
                IOevent.iovento.num_answer = num_answer;
                Thread.Sleep(2);


                if (IOevent.iovento.evento.WaitOne((int)ConnectionManager.TIEMPO_TIMEOUT))
                {
                    // A round is used only once at least num_answer replies have collected in
                    // sList; with fewer, polling goes on.
                    if ((IOevent.iovento.returned == true) && (IOevent.iovento.sList.Count >= num_answer))
                    {
                        // Only the answers of the last round are returned.
                        ResultadosDevueltos.Clear();
                        foreach (var item_sFromList in IOevent.iovento.sList)
                        {
                            cmd_response = SELLEZOCommand.Decode(Encoding.ASCII.GetBytes(item_sFromList));
                            // tryAgain reflects only the last answer in the list, so one empty
                            // answer at the end keeps polling.
                            if (cmd_response != null && cmd_response.command != NULO)
                            {
                                tryAgain = true;
                                cmd_response?.setError(NULO);
                            }
                            else
                            {
                                tryAgain = false;
                                cmd_response?.setError(NONE);
                                Thread.Sleep(2);
                            }

                            // Empty answers are left out.
                            if (tryAgain) ResultadosDevueltos.Add(cmd_response);
                        }
                    }
                    else
                    {
                        tryAgain = false;
                    }
                }
                else
                {
                    slect = String.Empty;
                }
                Thread.Sleep(2);
            }
            IOevent.iovento.isPending = false;
            Thread.Sleep(2);
            Contador++;
            if (Contador >= 40) Contador = 1;

            // On timeout, the list holds the non-empty replies of the last round that was decoded,
            // or is empty; it is never null.
            return ResultadosDevueltos;
        
        }

        //----------------------------------------------------------------------
        public SELLEZOCommand ReadPolling(byte _cmd_devolucion)
        {
            SELLEZOCommand cmd_res = ReadPolling();
            if (cmd_res != null)
            {
                if (!cmd_res.HasError && SELLEZODevice.Instance.IsConnected)
                {
                    // When connected and error-free, the result is CORRECT_VALUE only if the
                    // reply's command equals _cmd_devolucion.
                    cmd_res.setResult(cmd_res.command != _cmd_devolucion ? INCORRECT_VALUE : CORRECT_VALUE);
                }
                else if (!cmd_res.HasError && !SELLEZODevice.Instance.IsConnected)
                {
                    // When disconnected with no error, the reply counts as correct without
                    // comparing. An error leaves the result at 0, so neither IsCorrectReturnValue
                    // nor IsIncorrectReturnValue holds.
                    cmd_res.setResult(CORRECT_VALUE);
                }
            }
            else
            {
                // Null comes from ReadFile when the device is not connected.
                return SELLEZOCommand.FactoryErrorRead(target);
            }
            return cmd_res;
        }

        //----------------------------------------------------------------------
        public static SELLEZOCommand Funcion_envio_recepcion_polling(byte _comando, byte _target, byte _tamaño_datos, byte[] _buffer_datos, byte _comando_devolucion)
        {
            SELLEZOCommand cmd = SELLEZOCommand.FactoryGeneric(_target);
            cmd.Command = _comando;
            cmd.NumDatos = _tamaño_datos;
            if (_tamaño_datos > 0) cmd.DataBuffer = _buffer_datos;
            cmd.Mode_Execute = MODO_INMEDIATO;
            // POLLING sets bit 0x10 in the encoded control byte; the reply is then read for the
            // same target and compared with _comando_devolucion.
            cmd.Mode_Request = POLLING;

            // write cmd
            cmd.Write();

            return cmd.ReadPolling(_comando_devolucion);
        }

        public static string Write_ReadpollingToString(byte _comando, byte _target, byte _tamaño_datos, byte[] _buffer_datos, byte _comando_devolucion)
        {
            SELLEZOCommand cmd = SELLEZOCommand.FactoryGeneric(_target);
            cmd.Command = _comando;
            cmd.NumDatos = _tamaño_datos;
            // Unlike the other helpers, DataBuffer is set even for size 0, so the data count ends
            // up as the array length, or 0 for null.
            cmd.DataBuffer = _buffer_datos;
            cmd.Mode_Execute = MODO_INMEDIATO;
            cmd.Mode_Request = POLLING;

            // write cmd
            cmd.Write();
             SELLEZOCommand sellezo_cmd = cmd.ReadPolling(_comando_devolucion);
            // StringCommand is the reply's hex text without its header; any error code gives the
            // literal "ERROR" instead.
            if (!sellezo_cmd.HasError)  return sellezo_cmd.StringCommand;

            return "ERROR";
        }

        //----------------------------------------------------------------------
        public static bool DeviceIoControl(int IOCode)
        {
            // Encodes an all-zero IRQ command for target 0 and passes the text by ref to
            // ConnectionManager.DeviceIoControl with the given code; the method returns true once
            // that call returns.
            SELLEZOCommand cmd = SELLEZOCommand.FactoryGeneric(0);
            cmd.Command = 0;
            cmd.numDatos = 0;

            string strCommand = cmd.Encode();
            ConnectionManager.DeviceIoControl(IOCode, ref strCommand);
            return true;
        }

        //----------------------------------------------------------------------
        internal static SELLEZOCommand FactoryGeneric(byte _comando, int _tamaño_datos,
            byte _target, byte[] m_datos, byte _mode_request, byte _mode_execute)
        {
            // Builds a fully set command without sending it. Because DataBuffer is assigned after
            // NumDatos, the data count ends up as the length of m_datos, or 0 when m_datos is
            // null.
            SELLEZOCommand cmd = SELLEZOCommand.FactoryGeneric(_target);
            cmd.Command = _comando;
            cmd.NumDatos = _tamaño_datos;
            cmd.DataBuffer = m_datos;
            cmd.Mode_Execute = _mode_execute;
            cmd.Mode_Request = _mode_request;
            return cmd;
        }

        //----------------------------------------------------------------------
        internal static bool WriteFactoryGeneric(byte _comando, int _tamaño_datos,byte _target, 
            byte[] m_datos, byte _mode_request, byte _mode_execute)
        {
            SELLEZOCommand cmd = SELLEZOCommand.FactoryGeneric(_target);
            cmd.Command = _comando;
            cmd.NumDatos = _tamaño_datos;
            cmd.DataBuffer = m_datos;
            cmd.Mode_Execute = _mode_execute;
            cmd.Mode_Request = _mode_request;
            // Same build as the FactoryGeneric overload above, then the command is sent; true is
            // returned once Write returns.
            cmd.Write();
            return true;
        }

        //----------------------------------------------------------------------
        internal byte[] subBufferCommand(int _index, int _length)
        {
            // Copies _length bytes starting at _index; a range beyond the 16-byte buffer makes
            // Array.Copy throw ArgumentException.
            byte[] _subBuffer = new byte[_length];
            Array.Copy(this.bufferCommand, _index, _subBuffer, 0, _length);

            return _subBuffer;
        }

        //----------------------------------------------------------------------
        protected string Print2String()
        {
            StringBuilder sb = new StringBuilder();
            // DataBuffer is null when there is no data, which prints as an empty data line.
            byte[] _data = this.DataBuffer;
            sb.Append(">>> Buffer command: " + BitConverter.ToString(this.bufferCommand) + "\r\n");
            sb.Append(String.Format("> Command: {0}\r\n", this.command));
            sb.Append(String.Format("> Num. data: {0}\r\n", this.NumDatos));
            sb.Append("> data: " + (_data != null ? BitConverter.ToString(_data) : String.Empty) + "\r\n");
            sb.Append(String.Format("> Target: {0}\r\n", this.Target));
            sb.Append(String.Format("> Is Event?: {0}\r\n", this.IsEvent));
            sb.Append(String.Format("> Is received by IRQ?: {0}\r\n", this.IsIRQRequest));
            sb.Append(@"=====================================" + "\r\n");

            return sb.ToString();
        }

        //----------------------------------------------------------------------
        public void Print()
        {
            Console.Write(this.Print2String());
        }

        //----------------------------------------------------------------------
        public void Log(TraceLog.Flag _flag)
        {
            TraceLog.Write(TraceLog.Flag.INFO, this.Print2String());
        }
    }
}
