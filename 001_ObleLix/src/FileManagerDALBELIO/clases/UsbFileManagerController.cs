using static Seltetec.Componentes.CYMEVIA700Core;
using CoreNETStandard.Targets;
using CyreTo;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace FileManagerDALBELIO.clases
{
    //********************************************************************************************************************
    #region UsbFileManagerController

    /// <summary>
    /// Controlador de archivos USB para el acceso al USB del dispositivo
    /// </summary>
    public class UsbFileManagerController
    {
        /// <summary>
        /// Receives the controller's callbacks. Some are raised on the receive threads, and only
        /// setContentFile and the list entries are posted to the main thread.
        /// </summary>
        public IUSBListener listener;
        GestorCommandosDeConexion cmds;

        /// <summary>
        /// Referencia a gestor de comandos para enviar.
        /// </summary>
        /// <returns></returns>
        internal GestorCommandosDeConexion Cmds { get { return cmds; } }

        /// <summary>
        /// Envía comando IOControl al dispositivo para informar del estado USB.
        /// </summary>
        internal void checkUsbPlugged()
        {
            cmds.checkUSBPlugged();
        }

        /// <summary>
        /// Establece la ruta actual del directorio.
        /// </summary>
        /// <param name="bufferFile">Contenido de los datos recibidos para ser mostrados en un texto.</param>
        internal void setCurrentDirectory(List<byte> bufferFile)
        {
            string strbufferFile = "";
            // A null buffer means the device reported a zero-length path, and the listener still
            // receives "" so the view updates.
            if (bufferFile != null)
            {
                byte[] contentOfFile = bufferFile.ToArray();
                // ASCII decoding turns any byte above 0x7F into '?'.
                strbufferFile = Encoding.ASCII.GetString(contentOfFile);
            }
            listener.setUSBPath(strbufferFile, true);
        }

        /// <summary>
        /// Crea un objeto gestor de ficheros controlador.
        /// </summary>
        /// <param name="_listener">Interface del objeto que se suscribe a los eventos de operaciones de datos</param>
        public UsbFileManagerController(IUSBListener _listener)
        {
            cmds = new GestorCommandosDeConexion(this);
            listener = _listener;

            // The handler is attached only while none is assigned, so creating a second controller
            // adds no duplicate subscription.
            if (CYMEVIADevice.Targets.IOControl.IsFireFuncionIOControlAssigned == false)
                CYMEVIADevice.Targets.IOControl.FireFuncionIOControl += this.MentorWMListener_FireFuncionIOControl;
        }

        /// <summary>
        /// Libera aquellos recursos que se precisan. Estos pueden ser, eventos, tocados, etc. ...
        /// </summary>
        public void Deinitialize()
        {
            if (CYMEVIADevice.Targets.IOControl.IsFireFuncionIOControlAssigned)
                CYMEVIADevice.Targets.IOControl.FireFuncionIOControl -= this.MentorWMListener_FireFuncionIOControl;
        }
        #region IOControl

        void MentorWMListener_FireFuncionIOControl(byte iocode)
        {
            // Code 128 shows the USB view and 129 hides it. Every other code is ignored here.
            switch (iocode)
            {
                case 128:
                    this.listener.SetUSBVisible(true);
                    break;
                case 129:
                    this.listener.SetUSBVisible(false);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// iControlador de gestor de ficheros al iniciarse
        /// </summary>
        /// <returns></returns>
        public bool start()
        {
            // Enabled must be true before OpenComm so that it opens the port. A port that does not
            // open (or throws) turns the result false, and by then the loops started by cmds.Start
            // are already running.
            statusConexion.Enabled = true;

            cmds.Start();

            try
            {
                statusConexion.Enabled = cmds.OpenComm(statusConexion.Enabled);
            }
            catch
            {
                statusConexion.Enabled = false;
            }
            return statusConexion.Enabled;
        }

        /// <summary>
        /// Detiene controlador de gestor de ficheros
        /// </summary>
        /// <returns></returns>
        public bool stop()
        {
            // Stop sends the end command and clears the shared started flag. Both loops leave at
            // their next pass, then the port is closed.
            statusConexion.Enabled = false;

            cmds.Stop();

            cmds.OpenComm(statusConexion.Enabled);
            return true;
        }

        /// <summary>
        /// Establece el estado del controlador de gestor de ficheros
        /// </summary>
        /// <returns></returns>
        public bool setEnabled()
        {
            // Toggles the state, starts or stops the loops to match, and opens or closes the port
            // accordingly.
            statusConexion.Enabled = !statusConexion.Enabled;

            if (statusConexion.Enabled)
            {
                cmds.Start();
            }
            else 
            {
                cmds.Stop();
            }

            cmds.OpenComm(statusConexion.Enabled);
            return statusConexion.Enabled;
        }

        /// <summary>
        /// Actualiza la representación de los elementos del listado actual de elementos visibles en USB.
        /// </summary>
        internal void actualizarListado()
        {
            listener.actualizarListado();
        }

        /// <summary>
        /// Envío de petición de listado de ficheros
        /// </summary>
        internal void EnviarPeticionListadoFicheros()
        {
			
            // The lists are emptied first so the type-1 entries that follow build a fresh listing.
            FilesManager.Clear();

			// With this set, the next type-255 reply refreshes the view instead of sending yet
			// another list request.
			cmds.RequiredFiles = true;

            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_GET_FILES);

		}

        /// <summary>
        /// Envío de petición de cambio de directorio
        /// </summary>
        /// <param name="_dir"></param>
        internal void EnviarPeticionCambioDirectorio(string _dir)
        {
            FilesManager.Clear();
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_DOWN_DIRECTORY, _dir);
        }

        /// <summary>
        /// Envío de petición para solicitar el contenido de un fichero determinado.
        /// </summary>
        /// <param name="_file"></param>
        internal void EnviarPeticionVerFichero(string _file)
        {
            FilesManager.Clear();

            // Resets the transfer counters before a new file is requested.
            cmds.contador = 0;
            cmds.contadorSize = 0;
            // A current-directory request leaves its own mode set: the size reply must be read as file content.
            Cmds.setModeWork(GestorCommandosDeConexion.MODE_WORK_SENDCONTENT_FILE);

            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_FILENAME_TO_SEND, _file);
        }

        //----
        /// <summary>
        /// Envío de petición para solicitar el la ruta actual del directorio actual de USB
        /// </summary>
        internal void EnviarPeticionDirectorioActual()
        {
            // The mode must be set before the request, because the type-2 size reply is routed by
            // it. It stays set until something changes it.
            Cmds.setModeWork(GestorCommandosDeConexion.MODE_WORK_GET_DIRECTORY_CWD);
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_GET_SIZE_OF_CURRENT_DIRECTORY);
        }
        //----

        /// <summary>
        /// Envía petición de exportar un fichero al dispostivo
        /// </summary>
        /// <param name="name"></param>
        /// <param name="size_"></param>
        internal void EnviarPeticionExportarFichero(string name, uint size_)
        {
            FilesManager.Clear();
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_NAME_COPY_FILE, name);
            // The size goes as 8 lowercase hex digits with zero padding, e.g. 1000 becomes
            // "000003e8". Any uint fits in 8 digits.
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_SIZE_COPY_FILE, Convert.ToString(size_, 16).PadLeft(8, '0'));
        }

        /// <summary>
        /// Envía petición de subir al directorio anterior
        /// </summary>
        internal void EnviarPeticionSubirDirectorio()
        {

            FilesManager.Clear();
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_UP_DIRECTORY);
        }

        /// <summary>
        /// Envía petición de creación de un directorio
        /// </summary>
        /// <param name="_dir"></param>
        internal void EnviarPeticionCrearDirectorio(string _dir)
        {

            FilesManager.Clear();
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_CREATE_DIRECTORY, _dir);
        }

        /// <summary>
        /// Envía petición de borrado de un fichero o de un directorio
        /// </summary>
        /// <param name="_fileodir"></param>
        internal void EnviarPeticionBorrarFileDirectorio(string _fileodir)
        {

            FilesManager.Clear();
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_DELETE_FILE, _fileodir);
        }


        /// <summary>
        /// Entrega el contenido del fichero recibido al suscriptor.
        /// </summary>
        /// <param name="bufferFile"></param>
        internal void setfileContent(List<byte> bufferFile)
        {
            // Copy before posting, because the receive thread clears and reuses bufferFile for the
            // next transfer.
            byte[] contentOfFile = bufferFile.ToArray();

            Device.BeginInvokeOnMainThread(() =>
            {
                listener.setContentFile(contentOfFile);
            }
            );
        }

        /// <summary>
        /// Escribe los datos indicados por byte[] con sus tamanyos.
        /// </summary>
        /// <param name="datos_"></param>
        /// <returns></returns>
        internal int Write(byte[] datos_)
        {
            // Sends the first chunk and returns the bytes sent so far. Keep calling UpdateWrite
            // until the result equals the data length.
            return cmds.Write(datos_);
        }

        /// <summary>
        /// Actualiza la escritura de los datos indicados para ser escrito.
        /// </summary>
        /// <returns></returns>
        internal int UpdateWrite()
        {
            return cmds.UpdateWrite();
        }

        #endregion //IOControl
    }
    #endregion

    //********************************************************************************************************************
    #region GestorComandos

    /// <summary>
    /// Gestor de comandos de conexión para enviar y recibir datos del USB Subsistema.
    /// </summary>
    class GestorCommandosDeConexion
    {
        private Virtual_SerialPort port_comm;
        internal PilaCmd pilaComandos;
        private byte[] data_received;
        private UsbFileManagerController filemanager;
        internal bool RequiredFiles;

        private List<byte> bufferFile;
        internal bool modoBufferFile;
        internal byte modoBufferFile_ModeWork;
        private uint _sizeBufferFile;

        /// <summary>
        /// Establece el modo en el que se trabajará.
        /// </summary>
        /// <param name="_modeWork"></param>
        internal void setModeWork(byte _modeWork)
        {
            modoBufferFile_ModeWork = _modeWork;
        }

        internal string Buffer = string.Empty;

        /// <summary>
        /// Byte de modo de recepción para un determinado envío dependiendo del comando.
        /// </summary>
        internal const byte MODE_WORK_SENDCONTENT_FILE = 0x00;

        /// <summary>
        /// Byte de modo de recepción para un determinado envío dependiendo del comando.
        /// </summary>
        internal const byte MODE_WORK_GET_DIRECTORY_CWD = 0x01;

        /// <summary>
        /// Largest chunk written per Write or UpdateWrite call.
        /// </summary>
        internal int TAM2SEND = 1024;
        /// <summary>
        /// Construye el objeto gestor de comandos para enviar y recibir administrando el USB-Subsistema.
        /// </summary>
        /// <param name="_filemanager"></param>
        internal GestorCommandosDeConexion(UsbFileManagerController _filemanager)
        {
            port_comm = new Virtual_SerialPort();
            pilaComandos = new PilaCmd();
            this.filemanager = _filemanager;
            bufferFile = new List<byte>();
        }

        public List<string> sdbg = new List<string>();

        /// <summary>
        /// Abre la comunicación.
        /// </summary>
        /// <param name="_open"></param>
        /// <returns></returns>
        internal bool OpenComm(bool _open)
        {
            bool flag = true;

            //Si se pide abrir entonces detectamos que el puerto USB_Communication del canal 1 esté cerrado
            if (_open)
            {
                if (!port_comm.IsOpen)
                {
                    //Abrimos el puerto USB_Communication
                    flag = port_comm.Open();


                }
            }
            else
            {
                //Si está abierto entonces lo cerramos
                if (port_comm.IsOpen)
                {
                    //Cerramos el puerto USB_Communication
                    port_comm.Close();
                }
            }

            return flag;
        }

        int counter = 0, tam2write = 0;
        byte[] localdata = null;

        /// <summary>
        /// Envía los datos por el USB-Subsistema
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal int Write(byte[] data)
        {
            // The clone lets the caller reuse its array while later chunks are still pending.
            localdata = (byte[])data.Clone();

            counter = 0;
            tam2write = 0;

            return this.writeUnique();
        }

        protected int writeUnique()
        {
            if (counter < localdata.Length)
            {
                // Chunks are at most TAM2SEND bytes. For 2500 bytes the calls return 1024, 2048
                // and 2500, and once everything is sent they keep returning 2500 without writing.
                tam2write = (localdata.Length - counter >= this.TAM2SEND) ? this.TAM2SEND : (localdata.Length - counter);

                port_comm.SELLEZOWrite(localdata, counter,tam2write);
                counter += tam2write;
            }
            return counter;
        }

        /// <summary>
        /// Actualiza la escritura de datos del buffer.
        /// </summary>
        /// <returns></returns>
        internal int UpdateWrite()
        {
            return this.writeUnique();
        }

        /// <summary>
        /// Starts the loop that consumes queued commands, separate from the loop that reads the
        /// port.
        /// </summary>
        protected void StartCicle()
        {
            Task.Factory.StartNew(funcGetCmds);
        }

        /// <summary>
        /// Función que recibe datos por el USB y actualiza los controles convenientemente.
        /// </summary>
        protected void funcGetCmds()
        {
            // Polls the command queue every 3 ms for as long as the shared started flag stays set.
            while (statusConexion.started)
            {
                if (pilaComandos.Count > 0)
                {
                    String scmd = pilaComandos.GetCmd();
                    try
                    {
                        // The type is the two hex digits after the first character. A malformed
                        // command throws, the catch below drops it, and the loop goes on.
                        byte icmd = Convert.ToByte(scmd.Substring(1, 2), 16);

                        switch (icmd)
                        {
                            case 1:
                                añadirFichero(scmd);
                                break;
                            case 2:
                                // A type-2 reply announces a length. The current work mode decides
                                // whether the bytes that follow are file content or the current
                                // path.
                                if (modoBufferFile_ModeWork == MODE_WORK_SENDCONTENT_FILE)
                                    CrearBufferRecepcionFichero(scmd);
                                else
                                    if (modoBufferFile_ModeWork == MODE_WORK_GET_DIRECTORY_CWD)
                                    CrearBufferRecepcionDirectorioActual(scmd);
                                break;
                            case 253:
                                this.filemanager.listener.sendFile(scmd.Split('#'));
                                break;
                            case 254:
                                MostrarMensajeError(scmd);
                                break;
                            case 255:
                                // A 255 with no list request pending triggers one, and the 255
                                // that ends that listing then refreshes the view.
                                if (RequiredFiles)
                                {
                                    RequiredFiles = false;

                                    this.filemanager.actualizarListado();//Actualizamos el gestor de ficheros cuando recibimos los ficheros del dispositivo.
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() => this.filemanager.EnviarPeticionListadoFicheros());//Pedimos el listado de ficheros del dispositivo.
                                }
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                Task.Delay(3).Wait();
            }
        }

        void EnviarFichero2Export()
        {
        }

        /// <summary>
        /// Muestra los mensajes de error producidos por algún comando.
        /// </summary>
        /// <param name="scmd"></param>
        void MostrarMensajeError(string scmd)
        {
            string[] vScmd = scmd.Split('#');

            // Fewer than two '#' fields means nothing is shown.
            if (vScmd.Length >= 2)
            {
                this.filemanager.listener.showErrorMSG(vScmd[1]);
            }
        }

        /// <summary>
        /// Crea el buffer de recepción de contenido de un fichero.
        /// </summary>
        /// <param name="scmd"></param>
        void CrearBufferRecepcionFichero(string scmd)
        {            
            bool fallo = false;
            // Cleared before parsing, so an invalid size still leaves no bytes from an earlier
            // transfer behind.
            bufferFile.Clear();
			
			string[] vScmd = scmd.Split('#');
            try
            {
                // A missing or non-hex size field lands in the catch. Receive mode is then not
                // entered and the device is sent no further request.
                _sizeBufferFile = Convert.ToUInt32(vScmd[1], 16);
			}
			catch
            {
                fallo = true;
            }
            finally
            {
                if (!fallo)
                {
                    // Buffer mode is switched on before the request so the answering bytes are
                    // stored raw instead of being parsed as commands. An empty file has no bytes to
                    // wait for: the request then closes the transfer and the empty content is handed over.
                    modoBufferFile = _sizeBufferFile > 0;
                    //Solicitamos el primer byte, el resto lo esperamos del envío de datos tal cual.
                    CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_SEND_CONTENT_FILE);
                    if (!modoBufferFile) this.filemanager.setfileContent(bufferFile);
                }
            }
        }

        /// <summary>
        /// Crea el buffer de recepción de la ruta del directorio actual.
        /// </summary>
        /// <param name="scmd"></param>
        void CrearBufferRecepcionDirectorioActual(string scmd)
        {
            bool fallo = false;
            bufferFile.Clear();
            string[] vScmd = scmd.Split('#');
            try
            {
                _sizeBufferFile = Convert.ToUInt32(vScmd[1], 16);
            }
            catch
            {
                fallo = true;
            }
            finally
            {
                if (!fallo)
                {
                    // A zero length needs no second request. The listener gets an empty path
                    // straight away.
                    if (_sizeBufferFile > 0)
                    {
                        modoBufferFile = true;
                        CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_GET_CURRENT_DIRECTORY);
                    }
                    else
                    {
                        modoBufferFile = false;
                        this.filemanager.setCurrentDirectory(null);
                    }
                }
            }
        }



        /// <summary>
        /// Añade un fichero al sistema de gestión de ficheros actual
        /// </summary>
        /// <param name="_data"></param>
        internal void añadirFichero(string _data)
        {
            // The fields are attributes, size, date and time (all hex), then the name, starting at
            // index 1. Lines with fewer than 6 fields are ignored.
            String[] data_temp = _data.Split('#');
            if (data_temp.Length >= 6)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // An entry whose date field is blank is skipped.
                    if (data_temp[3].Trim() != "")
                    {
                        byte attrs = Convert.ToByte(data_temp[1], 16);

                        //Si es directorio
                        bool bIsDir = (attrs & 0x10) > 0x00;

                        USBFileInfo file = new USBFileInfo();
                        file.dirOrFile = !bIsDir ? USBFileInfo.FILE : USBFileInfo.DIR;
                        file.size = Convert.ToUInt32(data_temp[2], 16);
                        file.date = Convert.ToUInt16(data_temp[3], 16);
                        file.time = Convert.ToUInt16(data_temp[4], 16);
                        file.name = data_temp[5];

                        // The tag is a running index across both lists, so with 3 files and 2
                        // directories already listed the next entry gets tag 5.
                        file.tag = (uint)(FilesManager.Files.Count + FilesManager.Directories.Count);
                        file.attributes = (byte)((attrs >> 4) & 0x0F);

                        if (file.isFile)
                        {
                            FilesManager.Files.Add(file);
                        }
                        else
                        {
                            FilesManager.Directories.Add(file);
                        }
                    }
                }
                );
            }
        }


        /// <summary>
        /// Inicio de la comunicación.
        /// </summary>
        internal void Start()
        {
            // The flag must be set before the tasks start, because both loops exit as soon as it
            // is false.
            statusConexion.started = true;

            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_INIT_USB_FILEMANAGER);
            // One task reads the port and the other consumes the parsed commands.
            Task.Factory.StartNew(this.GetCmds);
            StartCicle();
        }

        /// <summary>
        /// Fin de la comunicación.
        /// </summary>
        internal void Stop()
        {
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_END_USB_FILEMANAGER);
            statusConexion.started = false;
        }


		protected internal uint contador = 0;
		protected internal uint contadorSize = 0;

		/// <summary>
		/// Función que recibe los bytes del USB_Communication.
		/// </summary>
		internal void GetCmds()
        {
            while (statusConexion.started)
            {
                if (port_comm.GetNumDataReceived() > 0)
                {
                    // Reads everything available in one go.
                    data_received = new byte[port_comm.GetNumDataReceived()];
                    port_comm.Read(data_received, 0, data_received.Length);

                    //Recibo un cmd pero queda en FIFO el resto de ficheros.

                    if (!modoBufferFile)
                    {
                        Buffer += Encoding.ASCII.GetString(data_received);
                        Buffer = this.checkAddCmds(Buffer);
                    }
                    else
                    {
                        bufferFile.AddRange(data_received);
                        // Each arriving chunk tells the listener that data is still flowing.
                        this.filemanager.listener.unsetTimeError();

                        int szbufferFile = bufferFile.Count; //Número total de bytes que se han recibido.

                        if (modoBufferFile_ModeWork == MODE_WORK_SENDCONTENT_FILE)
                        {
							// Once the announced size is reached, the device gets a closing
							// request and the bytes are handed over.
							if (bufferFile.Count >= _sizeBufferFile)
							{
								modoBufferFile = false;
								CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_SEND_CONTENT_FILE);
								this.filemanager.setfileContent(bufferFile);
							}
							else if (szbufferFile % 1000 == 0)
							{
								CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_SEND_CONTENT_FILE);
							}
                        }
                        else
                        {
                            if (modoBufferFile_ModeWork == MODE_WORK_GET_DIRECTORY_CWD)
                            {
                                if (szbufferFile >= _sizeBufferFile)
                                {
                                    modoBufferFile = false;
                                    this.filemanager.setCurrentDirectory(bufferFile);
                                }
                            }
                        }
                    }
                }

                // Polls the port every 4 ms.
                Task.Delay(4).Wait();
            }
        }

        /// <summary>
        /// Añade los comandos al buffer de recepción
        /// </summary>
        /// <param name="_buffer"></param>
        /// <returns></returns>
        string checkAddCmds(string _buffer)
        {
            bool bLastSymbol = false;
            if (_buffer != "") bLastSymbol = (_buffer[_buffer.Length - 1] == '$');

            string[] items = _buffer.Split('$');
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != "")
                {
                    if (i == (items.Length - 1))
                    {
                        if (bLastSymbol)
                        {
                            pilaComandos.PutCmd(items[i]);
                            _buffer = "";
                        }
                        else
                        {
                            _buffer = items[i];
                        }
                    }
                    else 
                    {
                        pilaComandos.PutCmd(items[i]);
                    }
                }
                _buffer = items[i];
            }

            return _buffer;
        }

        /// <summary>
        /// Envía petición de estado de conexión USB.
        /// </summary>
        internal void checkUSBPlugged()
        {
            CyreTo.LibDevice.SELLEZO_SendIOControl((byte)CTES_Communication.SELLEZO_CHECK_USB_PLUGGED);
        }
    }
    #endregion

    //********************************************************************************************************************
    #region Utilidades

    /// <summary>
    /// Estado de la Conexión
    /// </summary>
    class statusConexion
    {
        /// <summary>
        /// Está habilitada el USB-Subsistema
        /// </summary>
        internal static bool Enabled;

        /// <summary>
        /// Envío de peticiones
        /// </summary>
        internal static bool started;

        internal static bool startedTCPWifi = false;
    }

    /// <summary>
    /// Constantes de comunicación al Subsistema USB
    /// </summary>
    class CTES_Communication
    {
        internal const int SELLEZO_INIT_USB_FILEMANAGER = 9;
        internal const int SELLEZO_END_USB_FILEMANAGER = 10;
        internal const int SELLEZO_GET_FILES = 11;
        internal const int SELLEZO_SEND_CONTENT_FILE = 12;
        internal const int SELLEZO_UP_DIRECTORY = 13;
        internal const int SELLEZO_DOWN_DIRECTORY = 14;
        internal const int SELLEZO_FILENAME_TO_SEND = 15;
        internal const int SELLEZO_CREATE_DIRECTORY = 16;
        internal const int SELLEZO_DELETE_FILE = 17;
        internal const int SELLEZO_NAME_COPY_FILE = 18;
        internal const int SELLEZO_SIZE_COPY_FILE = 19;
        internal const int SELLEZO_CHECK_USB_PLUGGED = 22;
        internal const int SELLEZO_GET_CURRENT_DIRECTORY = 23;
        internal const int SELLEZO_GET_SIZE_OF_CURRENT_DIRECTORY = 24;
	}

	/// <summary>
	/// Información de los ficheros de ficheros y directorios.
	/// </summary>
	public class USBFileInfo
    {
        public const byte DIR = 0;
        public const byte FILE = 1;
        public byte dirOrFile;
        public uint size;
        public ushort date;
        public ushort time;
        public uint tag;
        public byte attributes;

        public string name = string.Empty;

        /// <summary>
        /// Obtiene el nombre
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// Obtiene el tamaño formateado.
        /// </summary>
        public string Size { get { return !isDir ? string.Format("{0} bytes.", Convert.ToString(size, 10)) : "<DIR>"; } }

        /// <summary>
        /// Obtiene la hora formateada.
        /// </summary>
        public string Time
        {
            get
            {
                // The text is computed once and cached. Setting Time to "" forces it to be
                // recomputed from time.
                if (stime == string.Empty)
                {
                    ushort localtime = 0;
                    localtime = this.time;

                    // Hours sit in bits 15–11, minutes in bits 10–5 and seconds/2 in bits 4–0. For
                    // example, 0x6A4B gives "13:18:22".
                    short HH = (short)((localtime >> 11) & 0x1F);
                    short MM = (short)((localtime >> 5) & 0x3F);
                    short SS = (short)(localtime & 0x1F);

                    stime = string.Format("{0:00}:{1:00}:{2:00}", HH, MM, SS * 2);
                }

                return stime;
            }
            set { stime = value; }
        }

        string stime = string.Empty;

        /// <summary>
        /// Obtiene la fecha formateada.
        /// </summary>
        public string Date
        {
            get
            {
                // The text is cached like Time. The year is stored as an offset from 1980 in bits
                // 15–9, the month in bits 8–5 and the day in bits 4–0, and it prints as
                // day/month/year without padding.
                if (sdate == string.Empty)
                {
                    ushort localdate = 0;
                    localdate = this.date;

                    short AAAA = (short)((localdate >> 9) & 0x7F);
                    AAAA += 1980;

                    short MM = (short)((localdate >> 5) & 0x0F);
                    short DD = (short)(localdate & 0x1F);

                    sdate = string.Format("{0}/{1}/{2}", DD, MM, AAAA);
                }
                return sdate;
            }
            set { sdate = value; }
        }

        string sdate = string.Empty;

        /// <summary>
        /// Obtiene si es directorio
        /// </summary>
        public bool isDir { get { return dirOrFile == DIR; } }

        /// <summary>
        /// Obtiene si es fichero
        /// </summary>
        public bool isFile { get { return dirOrFile == FILE; } }

        /// <summary>
        /// Obtiene la Imagen correspondiente
        /// </summary>
        public string Imagen { get { return isDir ? "dir" : "file"; } }
    }

    /// <summary>
    /// Clase que contiene las listas de los ficheros y directorios obtenidos.
    /// </summary>
    class FilesManager
    {
        internal static void Clear()
        {
            Files.Clear();
            Directories.Clear();
        }

        /// <summary>
        /// Lista de ficheros que contiene el directorio actual.
        /// </summary>
        internal static List<USBFileInfo> Files = new List<USBFileInfo>();

        /// <summary>
        /// Lista de directorio del directorio actual.
        /// </summary>
        internal static List<USBFileInfo> Directories = new List<USBFileInfo>();
    }
    #endregion
}
