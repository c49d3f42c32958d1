/*
 * Presents a TCP connection to port 1662 at the status RemoteIP as a serial port. Open connects
 * with a 1200 ms timeout and starts a background receive loop that appends incoming bytes to
 * colaRecepcion. Read, ReadByte and ReadAllBytes take bytes from that queue under lockerQueue.
 * Write sends and then waits for a single reply byte, while SELLEZOWrite only sends. Close stops
 * the loop, closes the socket and clears the queue, and a later Open builds a fresh socket through
 * Initialize.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
 
using System.Threading.Tasks;
using System.Threading;
using Seltetec.clases;
 
namespace CyreTo
{
    /*
    * @Name VirtualSerial 
    * @Description Es lo que se engancha con el protocolo EC seleccionando la interfaz como un puerto serie. Crea un socket TCP para comunicar con el software 
    * de puerto serie virtual por TCP para conexiones remotas con el equipo CYMEVIA-600/700
    * */
    public class Virtual_SerialPort
    {
        const Int32 SERIALETHERNET_PORT = 1662;
        /// <summary>
        /// The number of milliseconds Connect waits for the connection to be established.
        /// </summary>
        const Int32 TIMEOUT_CONNECTION = 1200;
        
        private Socket sock = null; // Socket a la aplicación ethernet serie que ejecuta el operador en el PC de gestión.

        /// <summary>
        /// The receive loop adds bytes here and the read methods remove them. Initialize replaces
        /// it with a new, empty queue.
        /// </summary>
        internal System.Collections.Generic.Queue<byte> colaRecepcion;
        byte byteretorno = 0;
 
        private object lockerSocket = new object();
        private object lockerQueue = new object();
 
        private Int32 Remote_PORT  =SERIALETHERNET_PORT;
        private String Remote_ip = String.Empty;

        /// <summary>
        /// Starts signalled, so a CloseSocket made before any loop has run does not wait. Being an
        /// auto-reset event, each WaitOne consumes the signal. The receive loop resets it on entry
        /// and sets it on exit.
        /// </summary>
        private AutoResetEvent _evento_fin_escucha = new AutoResetEvent(true);

        
        /// <summary>
        /// Keeps the receive loop running while true. CloseSocket clears it.
        /// </summary>
        private Boolean Ciclo_Escuchando = false;
 
        /// <summary>
        /// Used for the socket's send and receive buffer sizes and for the chunk size of each
        /// Receive.
        /// </summary>
        private const Int32 BufferSize =8192;
        private Byte[] buffer = new Byte[BufferSize];

        public Virtual_SerialPort()
        {
             
            // Reads RemoteIP once, at construction. This creates the socket without connecting it.
            Initialize(SELLEZODevice.Instance.status.RemoteIP, SERIALETHERNET_PORT);
        }

        /// <summary>
        /// Returns false when the socket is not connected. Otherwise it sends and waits up to 5 s
        /// for a reply. Any byte already queued before the send is taken as the reply, so stale
        /// bytes must be cleared first.
        /// </summary>
        public Boolean Write(Byte[] _buffer, Int32 _start, Int32 _size)
        {
            Boolean Result = false;

            if ((sock != null) && (sock.Connected))
            {
                
                sock.Send(_buffer, _start, _size, SocketFlags.None); // Envia
                Result = EsperarRecepcionAck(5000);
            }
            return Result;

        }

        /// <summary>
        /// Sends without waiting. Reply bytes stay in the queue for the read methods.
        /// </summary>
        public Boolean SELLEZOWrite(Byte[] _buffer, Int32 _start, Int32 _size)
        {

            Boolean Result = false;

            if ((sock != null) && (sock.Connected))
            {
                sock.Send(_buffer, _start, _size, SocketFlags.None); // Envia a ref
                Result = true;
            }
            return Result;
        }


        /// <summary>
        /// Polls every 10 ms, so 5000 ms is about 500 checks. The first byte decides: 0xFF gives
        /// true, any other byte gives false, and a timeout gives false.
        /// </summary>
        protected Boolean EsperarRecepcionAck(Int32 _new_TIMEOUT)
        {
            Int32 inicio = Environment.TickCount;
            Boolean Result = false;

            while ((Environment.TickCount - inicio) < _new_TIMEOUT)
            {
                if (BytesToRead >= 1)
                {
                    
                    lock (lockerQueue) byteretorno = colaRecepcion.Dequeue();
                    Result = (byteretorno == 0xFF);
                    break;
                }

                System.Threading.Thread.Sleep(10);
            }
            return Result;
        }

        /// <summary>
        /// Returns 0xFF on an empty queue, which looks the same as a received 0xFF. Check
        /// BytesToRead first to tell them apart.
        /// </summary>
        public Byte ReadByte()
        {
            if (this.BytesToRead >0)
            {
                Byte resultado = 0;
                lock (lockerQueue) resultado = colaRecepcion.Dequeue();
           
                return resultado;
            }
            return 0xFF;
        }

        public Int32 BytesToRead
        {
            get { return colaRecepcion.Count; }
 
        }

 
        /// <summary>
        /// Socket.Connected reflects the last socket operation, not a live check of the peer.
        /// </summary>
        public Boolean IsOpen
        {
            get
            {
                if (sock == null) return false;
                return sock.Connected;
            }
        }


        public Boolean IsCreatedSocket
        {
            get
            {
                return (sock != null);
                
            }
        }

        public Boolean Open()
        {
            // Close drops the socket: a new one is made so that a later session connects again.
            if (sock == null) Initialize(Remote_ip, Remote_PORT);
            return Connect();

        }

        /// <summary>
        /// Copies min(_size, BytesToRead) bytes starting at _start. With _size 10, 4 bytes queued
        /// and _start 2, buffer[2..5] is filled. Positions past buffer.Length are skipped without
        /// dequeuing, and nothing reports how many bytes were copied.
        /// </summary>
        public void Read(Byte[] buffer, Int32 _start, Int32 _size)
        {
            // Primero hay que comprobar que en la cola hay tantos bytes como esperamos
            Int32 num=_size > BytesToRead ? BytesToRead : _size;



            for (Int32 i = _start; i < (_start + num) ; i++)
            {
                lock (lockerQueue)
                {
                    if (i < buffer.Length)
                        buffer[i] = colaRecepcion.Dequeue();
                }
            }
   
        }

        /// <summary>
        /// Takes a snapshot and clears the queue under one lock, so no byte is lost in between.
        /// When nothing is queued, the result is an empty array.
        /// </summary>
        public Byte[] ReadAllBytes()
        {
            Byte[] buffer = null;

            lock (lockerQueue)
            {
                buffer = colaRecepcion.ToArray();
                colaRecepcion.Clear();
            }
            return buffer;
        }

        public void ClearQueue()
        {
            if (colaRecepcion != null)
                colaRecepcion.Clear();
        }

        /// <summary>
        /// Clears pending bytes first, then stops the loop and closes the socket.
        /// </summary>
        public void Close()
        {
            colaRecepcion.Clear();
            CloseSocket();
        }


        protected Boolean Connected
        {
            get
            {
                if (sock == null) return false;
                return sock.Connected;
            }
        }
        /// <summary>
        /// The new queue discards any bytes still pending. DontFragment sets the IP don't-fragment
        /// flag on outgoing packets.
        /// </summary>
        protected void Initialize(String _remote_ip, Int32 _port)
        {
            Remote_PORT =_port; 
            Remote_ip =_remote_ip;

            colaRecepcion = new System.Collections.Generic.Queue<byte>();

            // Creamos el socket
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            
            if (sock != null)
            {
                sock.DontFragment = true;
                sock.SendBufferSize = BufferSize;
                sock.ReceiveBufferSize = BufferSize;

                   
            }
        }

        /// <summary>
        /// Reloads the address and port without recreating the socket. The new values are used at
        /// the next Connect.
        /// </summary>
        public void setParams()
        {
            // Asigno el puerto
             
            Remote_PORT = SERIALETHERNET_PORT;
            Remote_ip = SELLEZODevice.Instance.status.RemoteIP;
         


        }

        public UInt32 GetNumDataReceived()
        {
            return (UInt32)colaRecepcion.Count;
        }

        public Socket socket
        {
            get { return sock; }
        }
 
 

        /// <summary>
        /// Returns false when the address is blank, when the connection does not complete within
        /// 1200 ms, or on an exception. On a timeout the socket is closed and set to null, so the
        /// next Open reinitializes it.
        /// </summary>
        protected Boolean Connect()
        {
            Error error_result = new Error();

            if (sock != null)
            {
 


                try
                {
                   if (String.IsNullOrEmpty(Remote_ip) || String.IsNullOrWhiteSpace(Remote_ip))
                    {
                        error_result.setErrorCode((Int32)ErrorBase.ERROR_SOCKET_ADDRESS);
                        return error_result.IsOk;
                    }
 
                    IAsyncResult result = sock.BeginConnect(IPAddress.Parse(Remote_ip), Remote_PORT, null, null);
 
                    result.AsyncWaitHandle.WaitOne(TIMEOUT_CONNECTION, true);

                    if (sock.Connected)
                    {
                        sock.EndConnect(result);
                    }
                    else
                    {
                        sock.Close();
                        sock = null;
                        error_result.setErrorCode((Int32)ErrorBase.ERROR_SOCKET_NOT_CONNNECTED);
                    }
                }
                catch
                {
                    error_result.setErrorCode((Int32)ErrorBase.ERROR_SOCKET_EXCEPTION);
                }
                finally
                {
                    if (error_result.IsOk)
                    {
                         // The receive loop starts on a pool thread only after a successful
                         // connection.
                         Task.Run(() => { FuncionRecepcionDatos(); } );
                    }
                }
            }

            return error_result.IsOk;
 
        }


        /// <summary>
        /// Clears the loop flag and waits up to 2 s for the loop to signal before closing. When the
        /// receive loop itself calls this, the event is still reset, so the full 2 s elapses first.
        /// </summary>
        protected void CloseSocket()
        {
            Ciclo_Escuchando = false;
            _evento_fin_escucha.WaitOne(2000); // Esperamos que termine la escucha 

            if (sock != null)
            {
                sock.Close();
                sock = null;
            }
        }


        //      ----------------------------------        Funciones privadas    --------------

        /// <summary>
        /// Escucha de la recepción de datos desde Mentor vía socket.
        /// </summary>


        Boolean FuncionRecepcionDatos()
        {
            Boolean Resultado = false;

            String stryy = String.Empty;



            // Resets the event before looping, so CloseSocket waits for this loop to exit.
            Ciclo_Escuchando = true;
            _evento_fin_escucha.Reset();

            while (Ciclo_Escuchando)
            {
                try
                {

                    if (sock == null) break;

                    System.Threading.Thread.Sleep(2);
                    
                    List<Socket> l_escuchar = new List<Socket>();
                    List<Socket> l_excepciones = new List<Socket>();

                    l_escuchar.Add(sock);
                    l_excepciones.Add(sock);

                    
                    // The timeout is 1000 microseconds, so each pass blocks for at most about 1
                    // ms.
                    Socket.Select(l_escuchar, null, l_excepciones, 1000);
                    
                    // CloseSocket on another thread may have set sock to null during Select.
                    if (sock == null)
                        break;

                    
                    if (l_escuchar.Count > 0)
                    {
                        if (sock.Available > 0)
                        {
                            Int32 rec = sock.Receive(buffer);
                            lock (lockerQueue)
                            {
                                for (Int32 i = 0; i < rec; i++)
                                {
                                    colaRecepcion.Enqueue((Byte)buffer[i]);
                                }
                            }
                        }
                        else
                        {
                            // A socket that is readable with nothing available means the peer
                            // closed the connection, so the loop closes the socket and exits.
                            if (sock.Available == 0)
                            {
                                this.CloseSocket();
                                Resultado = false;
                                break;
                            }
                        }
                    }

                    // This only records an error state. The loop keeps running.
                    if (l_excepciones.Count > 0)
                    {
                        //Algo ha fallado (p.e. se ha perdido la comunicación con Internet)
                       
                        Resultado = true;
                    }

                }
                catch (Exception ex)
                {
                    Resultado = true;
                    String stry = ex.Message;


                    // Any exception, for example one caused by the socket being closed from
                    // another thread, ends the loop.
                    break;
                }

            }
            // Signals CloseSocket that the loop has exited.
            _evento_fin_escucha.Set();

            return !Resultado; // Invierto la salida
        }
    }
}
