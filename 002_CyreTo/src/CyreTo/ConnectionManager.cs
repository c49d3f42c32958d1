/*
 * Static front end that turns I/O-control, write and read calls into text frames and queues them
 * through the single ConnectionAgent made by the static constructor. Every frame-building method
 * holds locker_read_write, so only one request is built, and for the blocking ones awaited, at a
 * time. DeviceIoControlWithResponse and ReadFile send a request and then wait on their IOevent
 * singleton, which the agent's reader thread fills and signals. The other senders return as soon
 * as their frames are queued. ConnectTo reports failures through ERROR_MESSAGE and ID_ERROR
 * instead of exceptions.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.NetworkInformation;

namespace CyreTo
{
    /// <summary>
    /// Clase que contiene las funciones para acceder a la comunicación con el Mentor
    /// </summary>
    public class ConnectionManager
    {
        #region Variables Miembro

        static int ContadorDevice = 41;

        /// <summary>
        /// Pause in milliseconds that the agent's sender thread makes after each frame it writes.
        /// </summary>
        public const int WAITTIME2SEND_DEFAULT = 35;


        /// <summary>
        /// Maximum number of 32-character blocks that WriteFile packs into one frame (3 × 32 = 96
        /// characters).
        /// </summary>
        const int NUM_PACKETS_TO_SEND = 3;

        /// <summary>
        /// AGENTE
        /// </summary>
        static ConnectionAgent agente = null;

        /// <summary>
        /// Agente que controlará la comunicación con el Seltetec
        /// </summary>
        public static ConnectionAgent Agente { get { return agente; }}

        /// <summary>
        /// El tiempo de espera por respuesta será de dalbelio segundos máximo
        /// </summary>
        internal static uint TIEMPO_TIMEOUT = 5000;

        /// <summary>
        /// En milisegundos.
        /// </summary>
        protected internal static int WAITTIME2SEND = WAITTIME2SEND_DEFAULT;

        #region miembros de gestión de error

        /// <summary>
        /// Mensaje que se a generado con el error para ser consultado por la
        /// aplicación del usuario.
        /// </summary>
        public static String ERROR_MESSAGE = String.Empty;

        /// <summary>
        /// Código de error
        /// </summary>
        public static int ID_ERROR = 0;

        /// <summary>
        /// Serializes all frame-building and blocking request methods, so only one of them waits on
        /// an IOevent at a time.
        /// </summary>
        public static object locker_read_write = new object();



        #endregion

        #region CLASE_CONNECTIONMANAGER
        /// <summary>
        /// Crear la instancia del agente
        /// </summary>
        static ConnectionManager()
        {
            ConnectionManager.agente = null;
            // Creates the one agent that every static method here uses through Agente.
            ConnectionManager.Init();
        }

       

        /// <summary>
        /// Metodo protegido para crear el agente, necesario para poder hacer 
        /// inicializaciones.
        /// </summary>
        protected static void Init()
        {
          
            ConnectionManager.agente = new ConnectionAgent();   
        }


        #endregion


        #endregion

     

        /// <summary>
        /// Pings the host named in LANDABEX_PING_HOST, or the built-in fallback host when that
        /// variable is unset, with a 1-second timeout. Any exception, such as an unresolvable name,
        /// returns false.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            bool IsConnected = false;
            Ping ping = new Ping();
            try
            {
                if (ping.Send(Environment.GetEnvironmentVariable("LANDABEX_PING_HOST") ?? "google.com", 1000).Status == IPStatus.Success)
                {
                    return true;
                }
            }
            catch
            {
                IsConnected = false;
            }

            return IsConnected;
        }


        /// <summary>
        /// Conectar a una máquina en la ip especificada por defecto
        /// </summary>
        /// <param name="IpMentor"></param>
        /// <returns></returns>
        public static bool ConnectTo(String IpMentor)
        {
            return ConnectTo(IpMentor, ConnectionAgent.PUERTO_RECEPCION_MENTOR_REMOTE_DEFAULT);
        }

     

        /// <summary>
        /// Conectar a una máquina en la ip especificada
        /// </summary>
        /// <param name="IpMentor"></param>
        /// <returns></returns>
        public static bool ConnectTo(String IpMentor, int _port)
        {
            // Clears the error fields first, so after a successful call ERROR_MESSAGE is empty and
            // ID_ERROR is 0.
            bool bok = true;
            ConnectionManager.BorrarVariblesError();

            try
            {
                    // An existing link is closed first, which also empties the agent's queues
                    // before the new connection starts.
                    if (SELLEZODevice.Instance.IsConnected)
                    {
                        Agente.Close();
                    }

                    if (!ConnectionManager.Agente.Connect(IpMentor, _port, TipoServidor.ETHERNET))
                    {
                        throw new Exception(" CONNECTION ERROR TO DEVICE!");
                    }
                return true;
            }
            catch (Exception e)
            {

                // A failed connect and any exception raised inside Connect both end here with
                // ID_ERROR = -1 and the exception's message.
                ERROR_MESSAGE = e.Message;
                ID_ERROR = -1;
                bok = false;


            }
            return bok;


        }

        /// <summary>
        /// Borra las variables de error de conexión
        /// </summary>
        private static void BorrarVariblesError()
        {
            ERROR_MESSAGE = String.Empty;
            ID_ERROR = 0;
        }


        /// <summary>
        /// Modifica el estado de la variable de timeout_read 
        /// que se marca para que pueda funcionar correctamente.
        /// </summary>
        /// <param name="_newtimeout"></param>
        public static void SetTIMEOUT_READ(uint _newtimeout)
        {
                // Affects both the per-attempt wait and ReadFile's overall retry window.
                ConnectionManager.TIEMPO_TIMEOUT = _newtimeout;   
        }

        /// <summary>
        /// Necesario para regular si excede el número de caracteres soportado 
        /// por el mentor. Es decir casos de FraseCnc que van de 1400 caracteres aprox.
        /// </summary>
        /// <param name="_timeInms"></param>
        public static void SetWaitTimeToSend(int _timeInms)
        {
            // A larger value slows the sender, because every frame is followed by this pause.
            ConnectionManager.WAITTIME2SEND = _timeInms;
        }



        internal static void resetEvent()
        {
            // Clears the read request state, including any payloads already queued for ReadFile.
            IOevent.iovento.Reset();
        }


        /// <summary>
        /// DESCONECTAR
        /// </summary>
        /// <returns></returns>
        public static bool Disconnect()
        {
               
            // Always returns true, even when no link was open.
            Agente.Close();
            return true;
            
        }


 



        #region DeviceIoControl


       #region DevIO
        /// <summary>
        /// The 4-character packet header plus 28 data characters makes the 32-character payload.
        /// </summary>
        const int MAX_CHARACTERS_IN_BUFFER = 28;

        /// <summary>
        /// Sends only the code: the caller's InBuf is replaced with 32 zeros. OutBuf is left
        /// untouched and ActualOutdata is 0. It always returns 1 once the frame is queued, without
        /// waiting for a reply.
        /// </summary>
        public static int DeviceIoControl(int IOCode, String InBuf, Int32 InSize, ref String OutBuf,
                                                 Int32 OutSize, out Int32 ActualOutdata, Int32 Overlapped)
        {
            int ireturn = 0;

            lock (locker_read_write)
            {

                InBuf = "".PadLeft(32, '0');

                // The code is written as two decimal digits, for example IOCode 7 → "107",
                // followed by 32 zeros.
                string cmd = String.Format("1{0}", Convert.ToString(IOCode, 10).PadLeft(2, '0'));

                string CMD = cmd + InBuf;
                Agente.Enviar_datos(CMD);

                ActualOutdata = 0;
                ireturn = 1;


            }

            return ireturn;



        }




        /// <summary>
        /// Sends "1" + two-digit code + InBuf as given, with no padding or trimming. InBuf is not
        /// changed despite the ref, and the return is always 1.
        /// </summary>
        public static int DeviceIoControl(int IOCode, ref String InBuf)
        {




            lock (locker_read_write)
            {

             
                string cmd = String.Format("1{0}", Convert.ToString(IOCode, 10).PadLeft(2, '0'));

                string CMD = cmd + InBuf;
                Agente.Enviar_datos(CMD);


            }



            return 1;




        }

        /// <summary>
        /// Sends data in 32-character payloads. Each payload is a packet number, the total InSize
        /// as three digits, then up to 28 data characters padded with '0'. The method returns 1
        /// without waiting.
        /// </summary>
        public static int DeviceIoControl(int IOCode, String InBuf, int InSize)
        {


            lock (locker_read_write)
            {

                byte numpack = 0;


                if (InSize <= ConnectionManager.MAX_CHARACTERS_IN_BUFFER)
                {
                    // Example: InSize 5, InBuf "ABCDE", IOCode 7 → "107" + "0005" + "ABCDE"
                    // followed by 23 zeros.
                    InBuf = String.Concat(( numpack + Convert.ToString(InSize, 10).PadLeft(3, '0')), InBuf.PadRight(MAX_CHARACTERS_IN_BUFFER, '0'));


                    string cmd = String.Format("1{0}", Convert.ToString(IOCode, 10).PadLeft(2, '0'));

                    string CMD = cmd + InBuf;
                    Agente.Enviar_datos(CMD);


                }
                else
                {


                    // Example: 60 characters become chunks of 28, 28 and 4 with packet numbers 0,
                    // 1 and 2. Each header carries the total "060".
                    string restantes = InBuf;



 
                    string str = String.Empty;

                    bool terminado=false;


                    while (!terminado)
                    {

                        if (restantes.Length > MAX_CHARACTERS_IN_BUFFER)
                        {

                            str = restantes.Substring(0, MAX_CHARACTERS_IN_BUFFER);
                            restantes = restantes.Substring(MAX_CHARACTERS_IN_BUFFER);
                        }
                        else
                        {
                            str = restantes.Substring(0);
                            terminado = true;
                        }


                            // numpack is turned into decimal text, so from the tenth chunk on
                            // (numpack 10 and up) the header is five characters instead of four.
                            str = String.Concat((numpack + Convert.ToString(InSize, 10).PadLeft(3, '0')),
                                                            str.PadRight(MAX_CHARACTERS_IN_BUFFER, '0'));

                            string cmd = String.Format("1{0}", Convert.ToString(IOCode, 10).PadLeft(2, '0'));

                            string CMD = cmd + str;
                            Agente.Enviar_datos(CMD);

                        numpack++;
                    
                    }

                }
            }

            return 1;
        }


        /// <summary>
        /// Same packing as the InSize overload, but with a two-digit subcode after the code, so
        /// each chunk holds only 26 data characters: 5 + 4 + 26 = 35.
        /// </summary>
        public static int DeviceIoControlWithSubCommand(int IOCode, int IOSubcode,  string InBuf, int InSize)
        {
    
        
            lock (locker_read_write)
            {

                byte numpack = 0;

                const int MAX_CHARACTERS_IN_BUFFER = 26;

                if (InSize <= MAX_CHARACTERS_IN_BUFFER)
                {
                    InBuf = String.Concat(numpack + Convert.ToString(InSize, 10).PadLeft(3, '0'), InBuf.PadRight(MAX_CHARACTERS_IN_BUFFER, '0'));

                    string icode =Convert.ToString(IOCode, 10).PadLeft(2, '0');
                    // Example: IOCode 7, IOSubcode 3 → "10703".
                    string iocodesubcode = String.Format("1{0}{1}",icode ,Convert.ToString(IOSubcode, 10).PadLeft(2,'0'));

                    string cmd = String.Concat(iocodesubcode, InBuf);

                    string CMD = cmd;
                    Agente.Enviar_datos(CMD);
                }
                else
                {


                    string restantes = InBuf;


                    string str = String.Empty;

                    bool terminado = false;


                    while (!terminado)
                    {

                        if (restantes.Length > MAX_CHARACTERS_IN_BUFFER)
                        {

                            str = restantes.Substring(0, MAX_CHARACTERS_IN_BUFFER);
                            restantes = restantes.Substring(MAX_CHARACTERS_IN_BUFFER);
                        }
                        else
                        {
                            str = restantes.Substring(0);
                            terminado = true;
                        }


                            str = String.Concat(numpack + Convert.ToString(InSize, 10).PadLeft(3, '0'),
                                                            str.PadRight(MAX_CHARACTERS_IN_BUFFER, '0'));

                        string icode = Convert.ToString(IOCode, 10).PadLeft(2, '0');
                        string iocodesubcode = String.Format("1{0}{1}", icode, Convert.ToString(IOSubcode, 10).PadLeft(2, '0'));

                        string cmd = String.Concat(iocodesubcode, str);


                            string CMD = cmd;
                            Agente.Enviar_datos(CMD);

                        numpack++;
         
                    }
                }
            }
         
      
            return 1;

        }

        /// <summary>
        /// Blocking I/O-control request. It queues the frame, arms iovento_IOControl and waits up
        /// to TIEMPO_TIMEOUT ms for the reader to deliver a '1' frame. It returns 1 only for a
        /// reply whose code matched and whose payload doesn't start with "00", and 0 on timeout or
        /// any other reply.
        /// </summary>
        public static int DeviceIoControlWithResponse(int IOCode, String InBuf, Int32 InSize, ref String OutBuf,
                                              Int32 OutSize, out Int32 ActualOutdata, Int32 Overlapped)
        {

            bool bsalida = false;


            lock (locker_read_write)
            {

                InBuf = InBuf.PadRight(32, '0');
                // Unlike the other DeviceIoControl overloads, the code is written in hexadecimal:
                // IOCode 10 → "10A".
                string cmd = String.Format("1{0}", ((IOCode).ToString("X2")));

                Agente.Enviar_datos(cmd + InBuf);

                // These fields tell the reader a reply is awaited. Without isPending the reply
                // would be queued for the asynchronous IOControl listener instead.
                IOevent.iovento_IOControl.iocode = IOCode;
                IOevent.iovento_IOControl.returned = false;
                IOevent.iovento_IOControl.isPending = true;
                IOevent.iovento_IOControl.IOCodeError = false;
                IOevent.iovento_IOControl.sresponse = String.Empty;


                System.Threading.Thread.Sleep(10);


                // WaitOne returns false after TIEMPO_TIMEOUT ms, and bsalida then stays false.
                if (IOevent.iovento_IOControl.evento.WaitOne((int)TIEMPO_TIMEOUT))
                {
                    if (IOevent.iovento_IOControl.returned == true && IOevent.iovento_IOControl.IOCodeError == false)
                    {


                        // A payload starting with "00" counts as a failed or empty reply.
                        if (IOevent.iovento_IOControl.sresponse.Substring(0, 2) != "00")
                        {
                            bsalida = true;

                        }
                        else
                        {

                            bsalida = false;
                        }

                    }

                }



                // Disarms the request so that later '1' frames go to the asynchronous queue again.
                IOevent.iovento_IOControl.Reset();
                ActualOutdata = 0;



                System.Threading.Thread.Sleep(2);

                return bsalida == true ? 1 : 0;



            }
        }
       #endregion

       #region Writing_methods

        /// <summary>
        /// Sends floor(length / 32) frames of the form "301" + 32 characters. For example, 70
        /// characters give two frames, and the last 6 characters are not sent. hFile and the
        /// byte-count arguments are not used.
        /// </summary>
        public static bool WriteFile_one_by_one(int hFile, ref string _lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, int lpOverlapped)
        {
          

            lock (locker_read_write)
            {
                string cad = _lpBuffer;


                string cadpaquete = string.Empty;

                const string scmdbase = "301{0}";
                int numiter = cad.Length / 32;

                for (int i = 0; i < numiter; i++)
                {
                    cadpaquete = cad.Substring(32 * i, 32);

                    if (cadpaquete.Length == 32)
                    Agente.Enviar_datos(string.Format(scmdbase, cadpaquete));

  
                }


             
            }

  

            return true;

        }


        /// <summary>
        /// Buffers of at most three 32-character blocks go out in one frame "30n", where n = length
        /// / 32; for example, 64 characters → "302" + 64 characters. Longer buffers go out as "303"
        /// frames of 96 characters, followed by a tail frame.
        /// </summary>
        public static bool WriteFile(ref String lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, int lpOverlapped)
        {
           
            lock (locker_read_write)
            {
                int _cmdbase = 300;
                if (lpBuffer.Length / 32 <= NUM_PACKETS_TO_SEND)//un comando de 96 caracteres
                {
                    _cmdbase += lpBuffer.Length / 32;
                    Agente.Enviar_datos(_cmdbase.ToString() + lpBuffer);
                    return true;
                }

                // Example: 224 characters → capFor 2, two "303" frames covering 192 characters,
                // and a 32-character tail.
                int capFor= lpBuffer.Length / (NUM_PACKETS_TO_SEND*32);

                String _cmdparts = String.Format("30{0}", NUM_PACKETS_TO_SEND) + "{0}";

                int partCombinadas = 0;
                for (int i = 0; i < capFor; i++)
                {
                    string cadpaquete = String.Empty;
                    cadpaquete = lpBuffer.Substring((NUM_PACKETS_TO_SEND * 32) * i, (NUM_PACKETS_TO_SEND * 32));

                    if(cadpaquete.Length % 32 == 0)
                    Agente.Enviar_datos(string.Format(_cmdparts,cadpaquete));
                    partCombinadas += (NUM_PACKETS_TO_SEND * 32);
                }

                //totales
                if (partCombinadas < lpBuffer.Length)
                {
                    string cadpaquete = String.Empty;
                    cadpaquete = lpBuffer.Substring(partCombinadas);

                    // The tail is sent as "30k" with k = tail length / 32 only when it is a whole
                    // number of blocks. A tail of 40 characters, for example, is not sent.
                    if (cadpaquete.Length % 32 == 0)
                    {
                        _cmdparts = String.Format("30{0}", (cadpaquete.Length/ 32)) + "{0}";
                        Agente.Enviar_datos(string.Format(_cmdparts, cadpaquete));
                    }
                }
             

            }

            return true;

        }

        /// <summary>
        /// Always one frame, prefixed with 300 + length / 32; for example, 320 characters → "310".
        /// The buffer itself is neither split nor padded.
        /// </summary>
        public static bool WriteFile_packedsizes(int hFile, ref string lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, int lpOverlapped)
        {

            lock (locker_read_write)
            {
                int _cmdbase = 300;

                _cmdbase += lpBuffer.Length / 32;

                Agente.Enviar_datos(_cmdbase.ToString() + lpBuffer);


            }

            return true;

        }

        /// <summary>
        /// The next ReadFile request then uses code 200 again.
        /// </summary>
        public static bool ResetReadCounter()
        {
            Contador = 0;
            return true;
        }

        /// <summary>
        /// Request counter for ReadFile. It runs 0…39 and wraps to 1, so each request code lies
        /// between "200" and "239".
        /// </summary>
        static int Contador = 0;
        /// <summary>
        /// Blocking read. It sends "2xx" + lpBuffer and waits for a '2' reply, repeating the
        /// request until a payload not starting with "00" arrives or TIEMPO_TIMEOUT ms pass since
        /// the first attempt. On success it returns 1 and copies the first 32 reply characters into
        /// lpBuffer; otherwise it returns 0 with 32 zeros.
        /// </summary>
        public static int ReadFile(ref String lpBuffer, int nNumberOfBytesToWrite, out int lpNumberOfBytesWritten, int lpOverlapped, byte _target)
        {
          
            int ireturn = 0;

            lock (locker_read_write)
            {
                // A null request body becomes 32 zeros.
                if (lpBuffer == null)
                {
                    lpBuffer = "".PadLeft(32,'0');
                }
                int InitialTick = Environment.TickCount;

                String cadsalida = String.Empty;
                bool bsalida = false;


                // When the device isn't connected, no frame is sent and the call returns 1 with 30
                // zeros followed by "11".
                if (!SELLEZODevice.Instance.IsConnected)
                {
                    bsalida = true;
                    cadsalida = "11".PadLeft(32,'0');
                }
                while ((!bsalida) && ((Environment.TickCount - InitialTick) < TIEMPO_TIMEOUT))
                {




                    // Clears leftovers, including queued payloads from an earlier reply, before
                    // each attempt.
                    IOevent.iovento.Reset();


                    // Example: Contador 7 → "207" + lpBuffer.
                    Agente.Enviar_datos(((uint)(200+Contador)).ToString() + lpBuffer);



                    // The reader accepts any '2' reply while isPending is true, whatever this code
                    // is.
                    IOevent.iovento.iocode = Contador;// no un identificador unívoco, pero para cambiar el sentido del sistema(recepción de datos)
                    IOevent.iovento.returned = false;
                    IOevent.iovento.isPending = true;
                    IOevent.iovento.sresponse = String.Empty;



                    System.Threading.Thread.Sleep(2);


                    // Each attempt can itself wait up to TIEMPO_TIMEOUT, so a slow or "00" reply
                    // can push the total time past the loop's time limit.
                    if (IOevent.iovento.evento.WaitOne((int)TIEMPO_TIMEOUT))
                    {
                        // hasCommand guards Get, since Dequeue on an empty queue throws.
                        if (IOevent.iovento.returned == true && IOevent.iovento.hasCommand)
                        {
                            cadsalida = IOevent.iovento.Get();

                     
                            
                            if (cadsalida.Substring(0, 2) != "00")
                            {
                                bsalida = true;

                            }
                            else
                            {
                                bsalida = false;
                            }

                        }

                    }
                    else
                    {
                        cadsalida = String.Empty;



                    }
                }




                IOevent.iovento.Reset();

                System.Threading.Thread.Sleep(2);//whitout this sleep, the next cmd it`s not reached. 

                // Example: Contador 39 becomes 40, which reaches 32 + 8, so it wraps to 1.
                Contador++;

                if (Contador >= (32+8))
                {
                    Contador = 1;
                }
                const uint NBYTES2READ = 32;
                lpNumberOfBytesWritten = (int)NBYTES2READ;

                if (bsalida == false)
                {
                    lpBuffer = "".PadLeft(32,'0');
             
                    ireturn = 0;

                }
                else
                {
                    lpBuffer = cadsalida.Substring(0, 32);
                    ireturn = 1;

                }
               
  


            }

            return ireturn;



        }




        #endregion

        #endregion

    }
}
