/*
 * Runs a USB file-manager link as two polling loops that share the modePIPE flag. GetReceivedData
 * reads the virtual serial port: in command mode it decodes ASCII, splits the text into
 * '$'-terminated commands and queues them in pilaComandos; in buffer mode it appends raw bytes to
 * bufferFile until the announced size has arrived. ProcessBufferedData pops queued commands, reads
 * a code byte from each and dispatches it. Listing entries go to FilesManager, a FILE_CONTENT
 * command records a size and switches to buffer mode, and the finished bytes are handed to the
 * controller. setModeWork must be called first to say whether incoming content is file data or the
 * current directory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using DALBELIO.clases;
using CyreTo;
using Command = CyreTo.Command;
using ObleLix.clases.Conexiones;


namespace FileManagerDALBELIO.clases
{

    class USBFilePIPE : PIPEConnection
    {

        /// <summary>
        /// Values written to modePIPE: true sends raw bytes into bufferFile, false parses incoming
        /// text as commands.
        /// </summary>
        protected const bool MODE_WORK_AS_FILE_BUFFER = true;
        protected const bool MODE_WORK_AS_CMD_BUFFER = false;

        /// <summary>
        /// Values for bufferFile_ModeWork, set through setModeWork, that decide how FILE_CONTENT
        /// and the raw bytes after it are handled; with any other value FILE_CONTENT does nothing.
        /// </summary>
        internal const byte MODE_WORK_SENDCONTENT_FILE = 0;
        internal const byte MODE_WORK_GET_DIRECTORY_CWD = 1;

        byte[] data_received;
        UsbFileManagerController usbcontroller;

       

        /// <summary>
        /// When set, the next RESET command clears it and refreshes the listing; otherwise RESET is
        /// ignored.
        /// </summary>
        internal bool RequiredFiles;

        // esto significa que puede estar recibiendo algun directorio o algun fichero, pero cuando vuelve a modo comando termina, y no tiene más operaciones con modepipe
        private List<byte> bufferFile;

        /// <summary>
        /// Starts false, so the pipe begins in command mode; both loops read it and both content
        /// handlers write it.
        /// </summary>
        internal bool modePIPE; // false: cmds  true: buffer

        internal byte bufferFile_ModeWork;

        /// <summary>
        /// Byte count announced by the last FILE_CONTENT command, parsed from hex; GetReceivedData
        /// leaves buffer mode once bufferFile reaches it.
        /// </summary>
        private uint _sizeBufferFile;




        internal void setModeWork(byte _modeWork)
        {
            bufferFile_ModeWork = _modeWork;
        }



        internal USBFilePIPE(UsbFileManagerController _usbcontroller) : base()
        {
            port_comm = new Virtual_SerialPort();
            pilaComandos = new PilaCmd();
            usbcontroller = _usbcontroller;
            bufferFile = new List<byte>();
        }

        protected bool IsModePipeFileBuffer
        {
            get
            {
                return modePIPE;
            }
        }

        protected bool IsModePipeCMDBuffer
        {
            get
            {
                return !modePIPE;
            }
        }



        /// <summary>
        /// Loops while the pipe is started and polls every 3 ms for a queued command. The code byte
        /// is read as hex from the two characters after the first one, so a command whose
        /// characters 1 and 2 are "FE" dispatches as 0xFE. A command shorter than three characters,
        /// or with non-hex characters there, throws; the catch drops that command and the loop goes
        /// on.
        /// </summary>
        protected override void ProcessBufferedData()
        {
            while (IsStarted)
            {
                if (pilaComandos.Count > 0)
                {
                    string sCmd = pilaComandos.GetCmd();

                    try
                    {
                        byte byteData = Convert.ToByte(sCmd.Substring(1, 2), 16);

                        switch (byteData)
                        {

                            // Mensaje recibido, añadir a buffer como fichero al listado
                            case (byte)CODE_USBFILEMANAGER.SEND_FILE:
                                añadirFichero(sCmd);
                                // A received listing entry counts as activity and pushes back the
                                // listener's timeout.
                                usbcontroller.listener.unsetTimeError();
                                break;

                            // Mensaje recibido, serán datos en cuyo caso solo se descargan 
                            // en un buffer. El envío del buffer al controlador se hace al terminar la descarga
                            case (byte)CODE_USBFILEMANAGER.FILE_CONTENT:

                                if (bufferFile_ModeWork == MODE_WORK_SENDCONTENT_FILE)
                                {
                                    CrearBufferRecepcionFichero(sCmd);
                                }
                                else if (bufferFile_ModeWork == MODE_WORK_GET_DIRECTORY_CWD)
                                {
                                    CrearBufferRecepcionDirectorioActual(sCmd);
                                }
                                break;

                            //----------------------------------------------------------------------
                            // Control 
                            //----------------------------------------------------------------------

                            // Se ha terminado la descarga del buffer (fichero/directorio)
                            case (byte)CODE_USBFILEMANAGER.TRANSFER_COMPLETE:
                                // The listener receives every '#'-separated field of the
                                // completion command, including the leading field that holds the
                                // code.
                                usbcontroller.listener.sendFile(sCmd.Split('#'));
                                break;

                            // Mensaje de respuesta a error
                            case (byte)CODE_USBFILEMANAGER.ERRORMSG_FILE_TRANSFER: // 0xFE
                                MostrarMensajeError(sCmd);
                                break;

                            case (byte)CODE_USBFILEMANAGER.RESET: // 0xFF

                                if (RequiredFiles)
                                {
                                    RequiredFiles = false;
                                    usbcontroller.actualizarListado();
                                }
                                break;

                            case (byte)CODE_USBFILEMANAGER.F_COMMANDER_INIT: // 0xFC
                                usbcontroller.EnviarPeticionListadoFicheros();
                                break;

                        }
                    }
                    catch (Exception e)
                    {
                        string st = e.Message;
                    }
                }
                Task.Delay(3).Wait();

            }
        }

        /// <summary>
        /// Shows the second '#'-separated field as the error text; a command without a '#' shows
        /// nothing.
        /// </summary>
        private void MostrarMensajeError(string scmd)
        {

            bool res = false;

            string[] words = scmd.Split('#');

            if (words.Length >= 2)
            {
                usbcontroller.listener.showErrorMSG(words[1]);
            }

        }


        /// <summary>
        /// Starts a file download. It clears the shared buffer, then reads the size as hex from the
        /// second '#' field, so "3E8" gives 1000 bytes. If the field is missing or not hex, _error
        /// is set: no request is sent and the mode stays as it was.
        /// </summary>
        private void CrearBufferRecepcionFichero(String scmd)
        {
            bool _error = false;

            bufferFile.Clear();

            string[] words = scmd.Split('#');

            try
            {
                _sizeBufferFile = Convert.ToUInt32(words[1], 16);
            }
            catch
            {
                _error = true;
            }
            finally
            {
                if (!_error)
                {
                    // The pipe switches to byte mode before asking for the content, so the reply
                    // is not parsed as text. An empty file has no bytes to wait for: the request
                    // closes the transfer and the empty content is handed over.
                    modePIPE = _sizeBufferFile > 0;
                    LibDevice.SELLEZO_SendIOControl(Command.USBFILEMANAGER_PUSHMESSAGE);
                    if (!modePIPE) usbcontroller.setfileContent(bufferFile);
                }
            }

        }


        /// <summary>
        /// Parses the size the same way as for files. A nonzero size switches to buffer mode and
        /// asks the device for the current directory; a zero size stays in command mode and reports
        /// no directory by passing null.
        /// </summary>
        private void CrearBufferRecepcionDirectorioActual(String scmd)
        {
            bool _error = false;

            bufferFile.Clear();

            string[] words = scmd.Split('#');

            try
            {
                _sizeBufferFile = Convert.ToUInt32(words[1], 16);
            }
            catch
            {
                _error = true;
            }
            finally
            {
                if (!_error)
                {
                    if (_sizeBufferFile > 0)
                    {
                        modePIPE = MODE_WORK_AS_FILE_BUFFER;
                        LibDevice.SELLEZO_SendIOControl(Command.USBFILEMANAGER_GET_CWD);
                    }
                    else
                    {
                        modePIPE = MODE_WORK_AS_CMD_BUFFER;
                        usbcontroller.setCurrentDirectory(null);
                    }
                }

            }

        }



        /// <summary>
        /// Parses a listing entry of at least six '#' fields: [1] the attribute byte, [2] size, [3]
        /// date and [4] time, all in hex, and [5] the name. Shorter entries are dropped. The
        /// parsing is queued on the main thread, so the FilesManager lists are changed there, and a
        /// parse error is raised there instead of reaching ProcessBufferedData's catch.
        /// </summary>
        internal void añadirFichero(string _data)
        {
            string[] data_temp = _data.Split('#');

            if (data_temp.Length >= 6)
            {
                Device.BeginInvokeOnMainThread(() =>
                {

                    // An entry whose date field is blank is skipped.
                    if (data_temp[3].Trim() != "")
                    {
                        byte attrib = Convert.ToByte(data_temp[1], 16);

                        // Bit 0x10 marks a directory. For example, attribute "30" is 0x30: a
                        // directory whose attributes value, the upper nibble, becomes 3.
                        bool isDir = (attrib & 0x10) > 0;

                        USBFileInfo newFile = new USBFileInfo();

                        newFile.dirOrFile = (byte)(isDir == true ? 0 : 1);

                        newFile.size = Convert.ToUInt32(data_temp[2], 16);
                        newFile.date = Convert.ToUInt16(data_temp[3], 16);
                        newFile.time = Convert.ToUInt16(data_temp[4], 16);

                        // de momento no contemplamos subdirectorios, por lo que el path es directamente el nombre del fichero
                        // no obstante este parámetro viene y lo añadimos en previsión en un futuro abrir subdirectorios
                        newFile.name = data_temp[5];

                        newFile.attributes = (byte)((attrib >> 4) & 0xF);

                        if (newFile.isFile)
                        {
                            FilesManager.Files.Add(newFile);
                        }
                        else
                        {
                            FilesManager.Directories.Add(newFile);
                        }
                    }
                }
                );

            }

        }



        /// <summary>
        /// Polls the port every 4 ms. _leido carries an unfinished command across reads, so text
        /// split over two reads is joined before it is parsed.
        /// </summary>
        internal override void GetReceivedData()
        {
            string _leido = string.Empty;

            while (IsStarted)
            {
                if (port_comm.GetNumDataReceived() > 0)
                {
                    data_received = port_comm.ReadAllBytes();

                    if (IsModePipeCMDBuffer)
                    {
                        _leido += System.Text.Encoding.ASCII.GetString(data_received);
                        _leido = checkAddCmds(_leido);
                    }

                    else
                    {
                        // Raw bytes also count as activity for the listener's timeout.
                        bufferFile.AddRange(data_received);
                        usbcontroller.listener.unsetTimeError();

                        int _count = bufferFile.Count;

                        if (bufferFile_ModeWork == MODE_WORK_SENDCONTENT_FILE)
                        {
                            // For a file, reaching the announced size returns the pipe to command
                            // mode, sends PUSHMESSAGE and hands over bufferFile itself, the same
                            // list that the next FILE_CONTENT clears.
                            if (_count >= _sizeBufferFile)
                            {
                                modePIPE = MODE_WORK_AS_CMD_BUFFER;
                                LibDevice.SELLEZO_SendIOControl(Command.USBFILEMANAGER_PUSHMESSAGE);
                                usbcontroller.setfileContent(bufferFile);
                            }
                            else if (_count % 1000 == 0)
                            {
                                LibDevice.SELLEZO_SendIOControl(Command.USBFILEMANAGER_PUSHMESSAGE);
                            }

                        }
                        else if (bufferFile_ModeWork == MODE_WORK_GET_DIRECTORY_CWD)
                        {
                            // Directory content sends no further requests; it ends as soon as the
                            // announced size is reached.
                            if (_count >= _sizeBufferFile)
                            {
                                modePIPE = MODE_WORK_AS_CMD_BUFFER;
                                usbcontroller.setCurrentDirectory(bufferFile);
                            }
                        }
                    }


                }
                Task.Delay(4).Wait();
            }


        }

        /// <summary>
        /// Splits the accumulated text at '$', queues each complete command and returns the
        /// trailing piece for the next read. For example, "A$B$C" queues A and B and returns "C",
        /// while "A$B$" queues both and returns an empty string. Empty input is returned unchanged.
        /// </summary>
        string checkAddCmds(string _buffer)
        {
            bool isLastCmd = false;

            if (_buffer != "")
            {
                // no se si es la más efectiva digo yo....
                isLastCmd = _buffer[_buffer.Length - 1] == '$'; // hay comando entero

                string[] cmds = _buffer.Split('$');
                for (int i = 0; i < cmds.Length; i++)
                {
                    if (cmds[i] != "")
                    {
                        if (i == cmds.Length - 1)
                        {
                            if (isLastCmd)
                            {
                                pilaComandos.PutCmd(cmds[i]);
                                _buffer = "";
                            }
                            else
                            {
                                _buffer = cmds[i];
                            }

                        }
                        else
                        {
                            pilaComandos.PutCmd(cmds[i]);
                        }

                    }

                    _buffer = cmds[i];
                }
            }

            return _buffer;
        }


        // cuando esta abierta la aplicación si se desenchufa el cable la aplicación 
        // no tiene constancia, a diferencia de windows, así que tenemos que comprobar 
        // periodicamente como texto binario que el dispositivo sigue conectado
        internal void checkUSBPlugged()
        {
            CyreTo.LibDevice.SELLEZO_SendIOControl(CyreTo.Command.USBFILEMANAGER_CHECK_USB);
        }

    }
}
