/*
 * Keeps one TCP client link to a device and moves '$'-terminated text frames over it. Connect
 * opens the socket with a 3-second timeout and starts three workers that share the
 * Ciclo_Escuchando flag. A select-based reader splits the stream into 35-character frames and
 * routes each one by its first character. A dispatcher drains the IRQ and IOControl queues into
 * callbacks, and a sender writes queued outbound frames with a pause between them. Replies to
 * blocking requests go through the static IOevent objects instead of the queues. Clearing the flag
 * or calling Close stops all three workers, and the reader then asks the device singleton to close
 * the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyreTo
{
    #region
    internal static class SocketExtensions
    {
        /// <summary>
        /// Poll with a 1 µs timeout reports "readable" both when data is waiting and when the peer
        /// has closed, and Available == 0 picks out the closed case. The socket therefore counts as
        /// connected unless it is null, closed by the peer, or Poll throws SocketException.
        /// </summary>
        internal static bool IsConnected(Socket socket)
        {
            try
            {
                return socket != null && !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (SocketException) { return false; }
        }


    }

    #endregion

    public class ConnectionAgent:CyreTo.IInvoker
    {
        /// <summary>
        /// A complete inbound frame is one type character, a two-digit code and a MAX_PACK_SIZE
        /// payload (1 + 2 + 32 = 35). The '$' terminator is already removed by the split in the
        /// reader.
        /// </summary>
        internal const uint MAX_PACK_SIZE_WITH_PREFIX = 35;

        internal const Int32 MAX_PACK_SIZE = 32;
        

        public static bool Fuentes_encendidas = false;

        public static bool ModoDEMO = false;
     
        public static bool xdbg = false;

        static object l1 = new object();

        /// <summary>
        /// Reads xdbg under the l1 lock so the read is serialized with any writer that uses the
        /// same lock.
        /// </summary>
        public static bool IsErrorSize()
        {
            bool vuelta = false;
            lock (l1)
            {
                vuelta = xdbg;
            }
            return vuelta;
        }


        /// <summary>
        /// When not empty, CreateClientSocket binds the socket to this local address before
        /// connecting. An unparsable value makes IPAddress.Parse throw, and StartConnectionClient
        /// then returns false.
        /// </summary>
        public String LocalIPToAsociate = String.Empty;
        /// <summary>
        /// Receives IRQ payloads from InterpretarCMDRecv, but only while the device's
        /// HandlerIRQAnulado is true.
        /// </summary>
        public Func<String, bool> FireFuncionIRQ;
        #region Constructores

        public ConnectionAgent()
        {
            LocalIPToAsociate = String.Empty;


        }



        #region Evento

        /// <summary>
        /// Calls every handler attached to FireFuncionIRQ with the IRQ payload and discards their
        /// bool results. Nothing happens when no handler is attached, and the ref argument is never
        /// reassigned.
        /// </summary>
        public void fireStringReceived(ref string s)
        {
            if (FireFuncionIRQ != null) FireFuncionIRQ(s);
        }

        /// <summary>
        /// Vamos a disparar la función receptora de IOCONTROL?
        /// </summary>
        /// <param name="s"></param>
        public void fireStringIOControlReceived(ref string s)
        {
            // Receives whole 35-character IOControl frames (type and code included) that arrived
            // while no blocking IOControl request was waiting, and forwards them to the static
            // listener.
            Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.IOControl.MentorWMListener.FireFuncionIOControl(ref s);
        }

        /// <summary>
        /// Removes each delegate in the invocation list one by one, which leaves FireFuncionIRQ
        /// null. Later IRQs are then dropped by fireStringReceived.
        /// </summary>
        internal void DisableFuncionIRQ()
        {
            if (FireFuncionIRQ != null)
            {
                foreach (var d in FireFuncionIRQ.GetInvocationList())
                {
                    this.FireFuncionIRQ -= (Func<string, bool>)d;
                }
            }
        }
        #endregion
        #endregion

        #region Datos_del_servidor
       
        public const Int32 LECTURA_DATO_IRQ = 2;
        public const int PUERTO_RECEPCION_MENTOR_REMOTE_DEFAULT = 1661;
        /// <summary>
        /// Overwritten by Connect with the caller's port. CreateClientSocket uses it as the remote
        /// port.
        /// </summary>
        internal int PUERTO_RECEPCION_MENTOR_REMOTE = PUERTO_RECEPCION_MENTOR_REMOTE_DEFAULT;

        /// <summary>
        /// Milliseconds CreateClientSocket waits for the asynchronous connect before treating the
        /// attempt as failed.
        /// </summary>
        protected const int TIMEOUT_CONNECTION = 3000;

  

        /// <summary>
        /// Shared by the reader, the sender and Close. Close sets it to null under locker, which is
        /// why the reader checks it for null both before and inside the lock.
        /// </summary>
        private Socket cliente_socket;

        private const string SDEMO = "10.0.0.116";
        internal string SMENTOR= "10.0.0.152";

        /// <summary>
        /// Ciclo principal que gobierna los hilos
        /// </summary>
        public bool Ciclo_Escuchando = true;

        private bool conectado = false;
        /// <summary>
        /// Checked by Close and StartConnectionClient. Connect sets Modo_escucha_actual, not this
        /// field.
        /// </summary>
        TipoServidor m_Modo_escucha;


        /// <summary>
        /// Tabla de lo que hemos ido contestando (con un número)
        /// comandos | índice IOcode
        /// </summary>
        Hashtable tablaIOCMD = new Hashtable();
        /// <summary>
        /// Cola de comandos recibidos que se procesan de forma asíncrona
        /// </summary>
        PilaCmd pilaASincrona = new PilaCmd();

        /// <summary>
        /// Holds IOControl frames ('1') that arrived with no blocking request pending. The reader
        /// fills it and InterpretarCMDRecv drains it, both under locker2.
        /// </summary>
        PilaCmd pilaIOControlASincrona = new PilaCmd();

        /// <summary>
        /// Cola de los comandos que vamos enviando al Mentor para que los procese
        /// </summary>
        protected internal PilaCmd pila2Send = new PilaCmd();

        /// <summary>
        /// Serializes the reader's loop body against Close, so the socket isn't closed in the
        /// middle of a Receive.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// Guards pilaASincrona and pilaIOControlASincrona between the reader (producer) and
        /// InterpretarCMDRecv (consumer).
        /// </summary>
        private object locker2 = new object();



        /// <summary>
        /// Lock para el envío de datos
        /// </summary>
        internal Object lockersend = new object();

        String BufferRecv = String.Empty;

        /// <summary>
        /// Buffer String que almacena todo la información.
        /// </summary>
        private string BufferAlmacenado = String.Empty;

        #region API



        ArrayList lista_recibida = new ArrayList();

        /// <summary>
        /// ESCUCHA O EMISOR?
        /// </summary>
        TipoServidor Modo_escucha_actual;

        /// <summary>
        /// PAra quitar el hilo
        /// </summary>
        public bool IsListenThreadCloseAvailable = true;

  
        /// <summary>
        /// Arranca el thread de lectura de la forma que corresponda
        /// </summary>
        /// <returns></returns>
        public bool Connect(string _ipMentor, TipoServidor modo_escucha) { 
           // Uses the default port, 1661.
           return Connect(_ipMentor, PUERTO_RECEPCION_MENTOR_REMOTE_DEFAULT, modo_escucha);
        }
        /// <summary>
        /// Arranca el thread de lectura de la forma que corresponda
        /// </summary>
        /// <returns></returns>
        public bool Connect(string _ipMentor, int puerto, TipoServidor modo_escucha)
        { 
            // The chained assignment sets both the parameter and Modo_escucha_actual to ETHERNET
            // whatever the caller passed, so Enviar_datos accepts frames after any Connect.
            Modo_escucha_actual = modo_escucha = TipoServidor.ETHERNET;
            this.Modo_comandos = true;
            this.SMENTOR = _ipMentor;
            this.PUERTO_RECEPCION_MENTOR_REMOTE = puerto;
            return StartConnectionClient();

      
        }

        /// <summary>
        /// Appends the '$' terminator and queues the frame for InterpretarCMD2Send. The frame is
        /// silently dropped when the mode isn't ETHERNET, the workers are stopped, or the device
        /// singleton reports it isn't connected; callers get no error either way.
        /// </summary>
        public void Enviar_datos(String cadena_a_enviar)
        {
            

            if (Modo_escucha_actual == TipoServidor.ETHERNET)
            {
                if (Ciclo_Escuchando)
                {
                    if (SELLEZODevice.Instance.IsConnected)
                    {
                        lock (lockersend)
                        {


                            pila2Send.PutCmd(cadena_a_enviar + "$");
                        }
                        return;
                    }

                }
             



            }
        }

        /// <summary>
        /// Returns the live table, not a copy, so ClearQueues also empties what callers hold.
        /// </summary>
        public Hashtable GetTable()
        {
            return tablaIOCMD;
        }

        /// <summary>
        /// Cierra el tcpServer o el tcpclient
        /// </summary>
        public void Close()
        {
           
            // Closing the socket makes a pending Select or Receive in the reader fail, and
            // clearing Ciclo_Escuchando ends the dispatcher and sender loops on their next pass.
            if (m_Modo_escucha == TipoServidor.ETHERNET)
            {
                lock (locker)
                {
                    try
                    {
                        if (cliente_socket != null)
                        {
                            cliente_socket.Close();
                        }

                        cliente_socket = null;

                        Ciclo_Escuchando = false;
                    }
                    catch
                    { }
                }
            }
            // Runs whatever the mode, so all queues and the command table are emptied even if no
            // socket was open.
            this.ClearQueues();
        }
        /// <summary>
        /// Vaciar todas las pilas para el RESET
        /// </summary>
        protected void ClearQueues()
        {
            // Empties all three frame queues and the command table. The dispatcher and sender
            // loops also call this when they exit.
            this.pilaASincrona.Clear();
            this.pila2Send.Clear();
            this.pilaIOControlASincrona.Clear();
            this.tablaIOCMD.Clear();
        }
        /// <summary>
        /// Arranca la escuhca en modo cliente.
        /// </summary>
        /// <returns></returns>
        public bool StartConnectionClient()
        {
            try
            {
               

                if (m_Modo_escucha == TipoServidor.ETHERNET)
                {

                    // Waits half a second before every connection attempt, so a reconnect takes at
                    // least 500 ms plus up to TIMEOUT_CONNECTION.
                    Thread.Sleep(500);
                    if (CreateClientSocket())
                    {
                        // Workers start only after the socket reports Connected.
                        CrearHiloEscuchaEnvio();
                        return true;
                    }
                    else
                    {
                        return false;//error de conexión.
                    }
                }
                else
                {
                    return false;
                }

            }
            catch(Exception)
            {
                // Any exception from socket setup ends up here, for example a bad
                // LocalIPToAsociate or a refused connection, because CreateClientSocket rethrows
                // on failure.
                this.Close();
                return false;
            }
        }

        /// <summary>
        /// Crear el threado que estará escuchando
        /// </summary>
        private void CrearHiloEscuchaEnvio()
        {



            // The flag must be true before the workers start, or their while loops would exit at
            // once.
            Ciclo_Escuchando = true;
            // The reader runs on a Task and the dispatcher and sender on dedicated threads. All
            // three stop when any of them, or Close, clears Ciclo_Escuchando.
            Task.Factory.StartNew((Action)funciohHiloEscucha);
            (new Thread(this.InterpretarCMDRecv)).Start();
            (new Thread(this.InterpretarCMD2Send)).Start();
            
        }


        /// <summary>
        /// Dispatch loop. Each pass takes at most one IRQ payload and one IOControl frame out of
        /// the queues under locker2. It calls the handlers outside the lock so a slow handler
        /// doesn't block the reader's PutCmd, then sleeps 5 ms.
        /// </summary>
        private void InterpretarCMDRecv()
        {

            while (Ciclo_Escuchando)
            {
                bool hayIRQ = false;
                bool hayIOControl = false;
                String sparametroIRQ = null;
                String sparametroIOControl = null;
                lock (locker2)
                {
                    if (this.pilaASincrona.Count > 0)
                    {
                        sparametroIRQ = pilaASincrona.GetCmd();
                        hayIRQ = true;
                    }
                    if (this.pilaIOControlASincrona.Count > 0)
                    {
                        sparametroIOControl = pilaIOControlASincrona.GetCmd();
                        hayIOControl = true;
                    }
                }

                if (hayIRQ)
                {
                    // When HandlerIRQAnulado is true, the IRQ goes to the FireFuncionIRQ
                    // delegates; otherwise it goes to the device's own event handler.
                    if (SELLEZODevice.Instance.eventos.HandlerIRQAnulado == true)
                    {
                        fireStringReceived(ref sparametroIRQ);
                    }
                    else
                    {
                        SELLEZODevice.Instance.eventos.Funcion_RecibidaCadenaDriver(sparametroIRQ);
                    }
                }
                if (hayIOControl)
                {
                    this.fireStringIOControlReceived(ref sparametroIOControl);
                }

                Thread.Sleep(5);
            }
            // Clearing the flag here also stops the reader and the sender if this loop is the
            // first to exit.
            Ciclo_Escuchando = false;
            this.ClearQueues();
        }

        /// <summary>
        /// Send loop. It takes one frame per pass under lockersend, so it cannot race
        /// Enviar_datos's PutCmd. After each write it pauses WAITTIME2SEND ms, and every pass
        /// sleeps another 35 ms. With the defaults, frames leave at most about one every 70 ms.
        /// </summary>
        private void InterpretarCMD2Send()
        {
            String CMD2Send = String.Empty;

            // Frames queued before the workers started are discarded here.
            this.pila2Send.Clear();
            while (this.Ciclo_Escuchando)
            {
                if (this.pila2Send.Count > 0)
                {
                    lock (lockersend)
                    {
                        CMD2Send = this.pila2Send.GetCmd();
                    }


                    // The socket write happens outside lockersend, so callers can keep queueing
                    // while it runs.
                    Escribir_puerto_Ethernet(CMD2Send);
                    Thread.Sleep(ConnectionManager.WAITTIME2SEND);

                }
                Thread.Sleep(35);
            }  
            Ciclo_Escuchando = false;
            this.ClearQueues();
        }


        /// <summary>
        /// Busy-waits instead of sleeping. The microseconds are converted to Stopwatch ticks; for
        /// example, 50 µs at a frequency of 10,000,000 ticks/s gives 50 * 10,000,000 / 1,000,000 =
        /// 500 ticks.
        /// </summary>
        protected static void udelay(long us)
        {
            Stopwatch sw = Stopwatch.StartNew();
            long ticks = us * Stopwatch.Frequency / 1000000L;
            while (sw.ElapsedTicks < ticks);
        }


        /// <summary>
        /// Empty on purpose in effect: CreateClientSocket observes completion through the wait
        /// handle, not through this callback.
        /// </summary>
        private void AsyncConnect(IAsyncResult ar)
        {

        }
        /// <summary>
        /// Returns true or throws. On failure serror is set but the catch rethrows, so false is
        /// never returned, and callers such as StartConnectionClient see the exception.
        /// </summary>
        public bool CreateClientSocket()
        {
            bool serror = false;
            // Create a Socket and connect to mentor
            cliente_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // TCP keep-alive is off, so a silent link drop is noticed only by the reader's Poll,
            // Select and Connected checks.
            cliente_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, false);

            if (LocalIPToAsociate != String.Empty)
            {
                // Port 0 lets the OS pick an ephemeral local port on the chosen interface. The
                // 2-second sleep follows every bind.
                cliente_socket.Bind(new IPEndPoint(IPAddress.Parse(LocalIPToAsociate), 0));
                Thread.Sleep(2000);
            }

            // Sets the IP don't-fragment flag and 16 KB send and receive buffers before
            // connecting.
            cliente_socket.DontFragment = true;
            cliente_socket.SendBufferSize = 16384;
            cliente_socket.ReceiveBufferSize = 16384;
            String left = SMENTOR;

            if (cliente_socket != null )
            {
                try
                {
                    IAsyncResult asyncResult = cliente_socket.BeginConnect(IPAddress.Parse(left), PUERTO_RECEPCION_MENTOR_REMOTE, new AsyncCallback(this.AsyncConnect), null);
                    // Waits at most TIMEOUT_CONNECTION (3000 ms) for the connect to finish.
                    // Connected is checked afterwards instead of the wait's result.
                    asyncResult.AsyncWaitHandle.WaitOne(TIMEOUT_CONNECTION, true);
                    if (cliente_socket.Connected)
                    {
                        cliente_socket.EndConnect(asyncResult);
                    }
                    else
                    {
                        // An unfinished or failed connect closes the socket, and the throw leads
                        // to the catch below.
                        cliente_socket.Close();
                        throw (new ApplicationException("Failed to connect server."));
                    }

                }
                catch
                {
                    serror=true;
                    throw new Exception();
                }
            }
            return !serror;
        }





        /// <summary>
        /// REAL
        /// </summary>
        private async void funciohHiloEscucha()
        {
            // Select-based reader. Each pass waits up to 1 ms for data under the conditions below.
            // It appends the received UTF-8 text to BufferReceived, splits it on '$', and routes
            // every 35-character piece by its first character: '1' IOControl reply, '2' read
            // reply, '5' IRQ. Any other type character is ignored. After the loop ends it closes
            // the device connection unless IsListenThreadCloseAvailable was cleared.
            UDPDeviceDetection.StateObject state = new UDPDeviceDetection.StateObject();
            string sdatos = string.Empty;
            bytesBuffer = new List<byte>();

            IsListenThreadCloseAvailable = true;
            while (Ciclo_Escuchando)
            {
                Thread.Sleep(1);
                ArrayList listenList = new ArrayList();
                ArrayList listenErrorList = new ArrayList();

                if (cliente_socket == null)
                {
                    break;
                }

                   

                listenList.Add(cliente_socket);

                // Waits up to 1000 microseconds (1 ms) for data. Afterwards listenList keeps only
                // readable sockets. Close may dispose the socket meanwhile: that ends the loop.
                try { Socket.Select(listenList, null, null, 1000); } catch (ObjectDisposedException) { break; }

                // Holding locker makes the receive, the parse and the connection checks atomic
                // with respect to Close.
                lock (locker)
                {
                    if (listenList.Count > 0)
                    {
                        if (cliente_socket == null)
                        {
                            break;
                        }
                        // Select reporting "readable" with nothing available means the peer closed
                        // the connection, so the else branch stops every worker.
                        if (cliente_socket.Available > 0)
                        { 
                            // Reads at most the StateObject buffer's size. A frame cut across two
                            // reads is rebuilt from the fragment kept in BufferReceived.
                            int byteRead = cliente_socket.Receive(state.buffer);


                            string sreceived = System.Text.Encoding.UTF8.GetString(state.buffer, 0, (int)byteRead);

                            BufferReceived += sreceived;

                            // Example: the buffer "5XX<32 chars>$10" splits into a 35-character
                            // IRQ frame and "10". The short tail is kept for the next read.
                            var dividido = BufferReceived.Split('$');
                            // The buffer is emptied before the pieces are examined, so the only
                            // text carried into the next read is the piece kept by the
                            // short-fragment branch.
                            BufferReceived = "";

                            foreach (var s in dividido)
                            {
                                if (s.Length == ConnectionAgent.MAX_PACK_SIZE_WITH_PREFIX)
                                {

                                    // The payload is the 32 characters after the type character
                                    // and the two-digit code.
                                    sdatos = s.Substring(3, ConnectionAgent.MAX_PACK_SIZE);

                                    Char cmd = s[0];


                                    switch (cmd)
                                    {
                                        //IOControl
                                        case '1':
                                            {


                                                try
                                                {
                                                    //problemas con los solapamientos
                                                    int ioevento_code = Convert.ToInt32(s.Substring(1, 2));

                                                    // A blocking DeviceIoControlWithResponse is waiting.
                                                    // It receives the payload, a flag telling whether
                                                    // the code differs from the one it sent, and a
                                                    // signal on its AutoResetEvent.
                                                    if (CyreTo.IOevent.iovento_IOControl.isPending == true)
                                                    {
                                                        CyreTo.IOevent.iovento_IOControl.IOCodeError = (CyreTo.IOevent.iovento_IOControl.iocode != ioevento_code);
                                                        CyreTo.IOevent.iovento_IOControl.sresponse = sdatos;
                                                        CyreTo.IOevent.iovento_IOControl.returned = true;
                                                        CyreTo.IOevent.iovento_IOControl.evento.Set();
                                                    }
                                                    else
                                                    {

                                                        // With no request waiting, the whole frame (type and
                                                        // code included, not just the payload) is queued for
                                                        // InterpretarCMDRecv.
                                                        lock (locker2) { pilaIOControlASincrona.PutCmd(s); }//se pone en la cola de comandos a procesar de forma asíncrona para que no choque

                                                    }


                                                }
                                                catch { }
                                            }
                                            break;
                                        //IOEvent 
                                        case '2':
                                            {
                                                try
                                                {
                                                    int codigo = Convert.ToInt32(s.Substring(1, 2));


                                                    if (CyreTo.IOevent.iovento.isPending == true)
                                                    {
                                                        // Both branches deliver the payload to the pending
                                                        // read. A code mismatch only sets xdebug to 1, so
                                                        // any '2' frame satisfies the waiting ReadFile.
                                                        if (CyreTo.IOevent.iovento.iocode == codigo)
                                                        {
                                                            CyreTo.IOevent.iovento.addCommand(sdatos);
                                                        }
                                                        else
                                                        {

                                                            CyreTo.IOevent.iovento.addCommand(sdatos);
                                                            xdebug = 1;

                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No read is waiting, so the payload is dropped and
                                                        // only xdebug records it (2).
                                                        xdebug = 2;
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                            }
                                            break;
                                        //IRQ
                                        case '5':
                                            {
                                                // IRQ payloads carry no request code and are always
                                                // queued for the dispatcher, whatever is pending.
                                                lock (locker2)
                                                {
                                                    this.pilaASincrona.PutCmd(sdatos);//se pone en la cola de comandos a procesar de forma asíncrona para que no choque
                                                }
                                            }
                                            break;
                                    }
                                }
                                else if (s.Length < 35)
                                {

                                    // Pieces shorter than a frame are partial data. Each one
                                    // overwrites the buffer, so only the last short piece of the
                                    // split survives into the next read.
                                    this.BufferReceived = s;
                                }
                                else if (s.Length > 35)
                                {
                                    // Oversized pieces are discarded together with whatever was
                                    // kept so far.
                                    BufferReceived = "";
                                }
                            }
                        }
                        else
                        {
                            this.Ciclo_Escuchando = false;

                        }

                    }

                    // Also detects a peer close or error when Select returned nothing on this
                    // pass.
                    if (!SocketExtensions.IsConnected(cliente_socket))
                    {
                        this.Ciclo_Escuchando = false;
                    }

                    if (cliente_socket != null)
                    {
                        if (!cliente_socket.Connected)
                        {
                            this.Ciclo_Escuchando = false;
                        }
                    }



                }
                if (listenErrorList.Count > 0)
                {
                    this.Ciclo_Escuchando = false;

                }
            }

            // Other code can clear IsListenThreadCloseAvailable to stop the device connection from
            // being closed when this loop ends. The flag is set back to true afterwards either
            // way.
            if (IsListenThreadCloseAvailable)
            {
                await Task.Run(() =>
                {
                    SELLEZODevice.Instance.CloseConnection();

                });
            }


            IsListenThreadCloseAvailable = true;
        }



        /// <summary>
        /// No se hace un select al socket porque se supone que se responde a 
        /// cada comando que se envía. Se bloquea a la espera hasta que se recibe
        /// algún dato.
        /// </summary>
        /// 
        private async void funciohHiloEscucha_NO_SEEK()
        {
            // Blocking variant of the reader. It waits in Receive instead of Select and does not
            // take locker, so Close can run while a Receive is pending. A thrown exception or a
            // zero-byte read stops every worker. The frame routing matches funciohHiloEscucha.
            UDPDeviceDetection.StateObject state = new UDPDeviceDetection.StateObject();
            string sdatos = string.Empty;
            bytesBuffer = new List<byte>();

            IsListenThreadCloseAvailable = true;
            int bytesRead=0;
            while (Ciclo_Escuchando)
            {
                Thread.Sleep(1);
                ArrayList listenList = new ArrayList();
                ArrayList listenErrorList = new ArrayList();

                if (cliente_socket == null)
                {
                    break;
                }



                

                try
                {
                    // A Receive interrupted by Close throws, and that counts as zero bytes read.
                    bytesRead = cliente_socket.Receive(state.buffer);
                }
                catch (Exception) { bytesRead = 0; }
                    if (bytesRead > 0)
                    {

                        string sreceived = System.Text.Encoding.UTF8.GetString(state.buffer, 0, (int)bytesRead);

                        BufferReceived += sreceived;

                        // Unlike the select-based reader, BufferReceived is not emptied before the
                        // split. It keeps its previous content unless a short piece replaces it or
                        // a long piece clears it.
                        var dividido = BufferReceived.Split('$');


                        foreach (var s in dividido)
                        {
                            if (s.Length == ConnectionAgent.MAX_PACK_SIZE_WITH_PREFIX)
                            {

                                sdatos = s.Substring(3, ConnectionAgent.MAX_PACK_SIZE);

                                Char cmd = s[0];


                                switch (cmd)
                                {
                                    //IOControl
                                    case '1':
                                        {


                                            try
                                            {
                                            //problemas con los solapamientos
                                            int ioevento_code = Convert.ToInt32(s.Substring(1, 2));

                                                if (CyreTo.IOevent.iovento_IOControl.isPending == true)
                                                {
                                                    CyreTo.IOevent.iovento_IOControl.IOCodeError = (CyreTo.IOevent.iovento_IOControl.iocode != ioevento_code);
                                                    CyreTo.IOevent.iovento_IOControl.sresponse = sdatos;
                                                    CyreTo.IOevent.iovento_IOControl.returned = true;
                                                    CyreTo.IOevent.iovento_IOControl.evento.Set();
                                                }
                                                else
                                                {

                                                    lock (locker2) { pilaIOControlASincrona.PutCmd(s); }//se pone en la cola de comandos a procesar de forma asíncrona para que no choque

                                                }


                                            }
                                            catch { }
                                        }
                                        break;
                                    //IOEvent 
                                    case '2':
                                        {
                                            try
                                            {
                                                int codigo = Convert.ToInt32(s.Substring(1, 2));


                                                if (CyreTo.IOevent.iovento.isPending == true)
                                                {
                                                    if (CyreTo.IOevent.iovento.iocode == codigo)
                                                    {
                                                        CyreTo.IOevent.iovento.addCommand(sdatos);
                                                    }
                                                    else
                                                    {

                                                        CyreTo.IOevent.iovento.addCommand(sdatos);
                                                        xdebug = 1;

                                                    }
                                                }
                                                else
                                                {

                                                    xdebug = 2;
                                                }
                                            }
                                            catch
                                            {
                                            }

                                        }
                                        break;
                                    //IRQ
                                    case '5':
                                        {
                                            lock (locker2) { this.pilaASincrona.PutCmd(sdatos); }//se pone en la cola de comandos a procesar de forma asíncrona para que no choque
                                        }
                                        break;
                                }
                            }
                            else if (s.Length < 35)
                            {

                                this.BufferReceived = s;
                            }
                            else if (s.Length > 35)
                            {
                                BufferReceived = "";
                            }
                        }
                    }
                    else
                    {
                        this.Ciclo_Escuchando = false;

                    }

                if (!SocketExtensions.IsConnected(cliente_socket))
                {
                    this.Ciclo_Escuchando = false;
                }

                if (cliente_socket != null)
                {
                    if (!cliente_socket.Connected)
                    {
                        this.Ciclo_Escuchando = false;
                    }
                }



            }

            if (IsListenThreadCloseAvailable)
            {
                await Task.Run(() =>
                {
                    SELLEZODevice.Instance.CloseConnection();

                });
            }


            IsListenThreadCloseAvailable = true;
        }

        /// <summary>
        /// Asks whoever registered FireReinitServer to restart the server side, always passing
        /// true. It does nothing when no handler is attached.
        /// </summary>
        private void Volver_a_lanzar_Servidor()
        {
            if (FireReinitServer != null)
            {
                FireReinitServer(true);
            }
        }

 
        /// <summary>
        /// Escribe la cadena en el socket del cliente si está conectado.
        /// </summary>
        /// <param name="cadena_a_enviar"></param>
        internal void Escribir_puerto_Ethernet(String cadena_a_enviar)
        {
            // Copies the field to a local so that Close setting it to null between the checks and
            // the Send cannot cause a NullReferenceException.
            Socket socket = cliente_socket;
            if (socket != null)
            {
                if (socket.Connected)
                {
                    try
                    {
                        // Encodes as ASCII, so any non-ASCII character goes out as '?'. Socket and
                        // dispose errors are swallowed and the frame is lost without notice.
                        socket.Send(Encoding.ASCII.GetBytes(cadena_a_enviar));
                    }
                    catch (SocketException) { }
                    catch (ObjectDisposedException) { }
                }
            }
           
        }




        #endregion

        #region Funciones _Edit_Sync


      public delegate void Funcion_receptora(String parametro);

	    public Funcion_receptora _Funcion_;

        /// <summary>
        /// FUnción que registrará el Mentor para que sintonice y reestablezca 
        /// la comunicación en caso de reconexión, si se pierde la conexión
        /// por cualquier otro motivo no funciona.
        /// </summary>
        /// <param name="reiniciar"></param>
        public delegate void EventReinitServer(bool reiniciar);

        /// <summary>
        /// Only invoked through Volver_a_lanzar_Servidor.
        /// </summary>
        public EventReinitServer FireReinitServer;
        #endregion

        private List<byte> bytesBuffer;

        private object locked = new object();

        string BufferReceived = "";

        /// <summary>
        /// Holds 1 when the last IOEvent reply carried a different code from the pending read, and
        /// 2 when one arrived with no read pending.
        /// </summary>
        private int xdebug;

        /// <summary>
        /// Set to true by Connect.
        /// </summary>
        internal bool Modo_comandos = true;

    }
#endregion

    /// <summary>
    /// Immutable holder for a connection parameter string that is set once in the constructor.
    /// </summary>
    public class Evento_Conexion
    {
        

		private String m_sCadenaConexion;

		public Evento_Conexion(String cadena)
		{
			m_sCadenaConexion = cadena;
		}

		/// <summary>
		/// Enviamos cadena de parámetros de conexión
		/// </summary>
		public string Cadena_de_conexion 
		{
			get 
			{
				return m_sCadenaConexion;
			}
		}
    }
}
