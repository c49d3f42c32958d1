/*
 * Finds devices on the local network by UDP broadcast. Fire_Identificacion_de_MENTOR_UDP starts a
 * listener thread bound to port 6502, then broadcasts a hello that names that port, out of every
 * IPv4 adapter, to port 6501. The listener collects replies for TIMEOUT milliseconds. It keeps the
 * first datagram from each source IP, parses the serial number and ID, and adds recognised devices
 * to lista_devices_identificados. When the listener ends, it stops the sender through SalirEnvio
 * and raises FireEventListenFinished; GetList then returns the results.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Collections;

namespace CyreTo
{


    /// <summary>
    /// Utilidad para encontrar las direcciones IP de los router METNOR gestionadas por DHCP 
    /// en la red local
    /// considerando que el protocolo soportado es broadcast
    ///        1- Broadcast UDP request puerto 6501
    ///            IP_ORIGEN=BROADCAST puerto 6502
    ///         2- Request de micro IP_ORIGEN= IP_mentpr puerto 6501
    ///            IP_ORIGEN=IP_mentor puerto 6502
    /// </summary>
    public class UDPDeviceDetection
    {
        // Estados del dispositivo y clase auxiliar

        public class clsDeviceID
        {
            /// <summary>
            /// The fields are strings that default to empty. Puerto holds the reply's source port
            /// as text, and DireccionIP holds the sender's address.
            /// </summary>
            public String SerialNumber = String.Empty;
            public String DireccionIP = String.Empty;
            public String Puerto = String.Empty;
            public String ModelDevice = String.Empty;
            public String ID = String.Empty;
        }

        // State object for receiving data from remote device.
        public class StateObject
        {
            // Client socket.
            public Socket workSocket = null;
            // Size of receive buffer.
            public const int BufferSize = 512;
            // Receive buffer.
            public byte[] buffer = new byte[BufferSize];
            // Received data string.
            public String scode = String.Empty;
        }

        /// <summary>
        /// The argument is true when at least one recognised device was added during the run.
        /// </summary>
        public delegate void EventListenFinished(bool hayMentorEncontrados);


        //  ------------------------------------------------------------------------------
        //  public members

        // Envio mensaje UDP por este puerto
        public const int PUERTO_UDP_MENTOR = 6501;
        /// <summary>
        /// The receiver binds to this port. Its number is also written into the hello message,
        /// telling devices where to reply.
        /// </summary>
        public const int PUERTO_UDP_LOCAL = 6502;
        public const int PUERTO_SERVIDOR_TCP = 6503;

        // Texto que se envía siempre igual por UDP
        // Se añade el puerto donde escucha entonces 
        public const string CSTRINGENVIO = "HELLO CYMEVIA. Wait on port={0}\r\n";


        // Texto que devuelve la identificación del dispositivo
        public const string ID = "ID="; // Viene a continuación -> HAG
        /// <summary>
        /// Unlike ID, this marker has no '='. getSNandID takes it together with at most the six
        /// characters that follow it.
        /// </summary>
        public const string SN = "SN";       // viene a continuación el SN en 0000V800 formato

        // Nombre del dispositivo 
        public const string ID_DEVICE700 = "HAG";    // CYMEVIA_700 SELLEZO;
        /// <summary>
        /// Both ID constants are matched as substrings anywhere in the parsed ID text.
        /// </summary>
        public const string ID_DEVICE600 = "HAH";    // CYMEVIA_600 SELLEZO;



        /// <summary>
        /// Set to true once a start succeeds, even though sending and listening are still in
        /// progress.
        /// </summary>
        public bool Started { get; internal set; } = false;

        //  Constructor
        public UDPDeviceDetection()
        {
            // Created once per instance and cleared at each start. GetList hands out this same
            // object.
            lista_devices_identificados = new List<clsDeviceID>();
        }



        /// <summary>
        /// Raised on the listener thread, after its socket has been closed.
        /// </summary>
        public event EventListenFinished FireEventListenFinished;
        public string MentorIP;
        private string slog = "";
        private object locker = new object();


        //  Lee los equipos MENTOR que están conectados a esta red local

        private List<clsDeviceID> lista_devices_identificados;

        private string iplocal = "127.0.0.1";
        /// <summary>
        /// A substring test against either ID constant. The "MNT" fallback from getSNandID matches
        /// neither, so such replies are rejected.
        /// </summary>
        public static bool IsDeviceDetectedCYMEVIA(string _valuestring)
        {
            return _valuestring.Contains(ID_DEVICE700) || _valuestring.Contains(ID_DEVICE600); 

        }

        public static bool Is700Device(string _valuestring)
        {
            return _valuestring.Contains(ID_DEVICE700);
        }

        public static bool Is600Device(string _valuestring)
        {
            return _valuestring.Contains(ID_DEVICE600);
        }

        /// <summary>
        /// Comandos primarios
        /// 1- Envío un broadcast
        /// 2- Espero a que el MNT responde
        /// </summary>
        public bool Fire_Identificacion_de_MENTOR_UDP( string _iplocal)
        {
            // Returns false, and starts nothing, when _iplocal does not parse as an IP address. In
            // that case the previous result list is left untouched.
            bool reterr = false;

            IPAddress localip = null;    
            if (IPAddress.TryParse(_iplocal, out localip))
            {
                iplocal = _iplocal;
                // Resets the stop flag before the new listener reads it, so an earlier Stop
                // request does not end this run at once.
                salirThreadEscucha = false;
                lista_devices_identificados.Clear();

                // The listener thread starts before broadcasting begins. Replies that arrive
                // before it has bound port 6502 are not received.
                new Thread(Threadfunction2Listen).Start();

                // This call is not awaited. It runs up to its Task.Run await and then returns,
                // while the broadcast loop continues on a pool thread.
                ThreadFunction2Send();

                Started = true;
            }
            else
            {
                reterr = true;
            }
            return !reterr;
        }

        /// <summary>
        /// Only sets the flag. The listener sees it on its next loop pass and, in its finally
        /// block, stops the sender too.
        /// </summary>
        public void Stop_Identificacion_de_MENTOR_UDP()
        {
            salirThreadEscucha = true;
        }


        private object locker2 = new object();
        private bool salirThreadEscucha;
        private volatile bool salir_envio;
        private Socket udp_receiver;


        /// <summary>
        /// Reads and writes go through locker2, because the send loop runs on a pool thread while
        /// the listener thread sets the value.
        /// </summary>
        private bool SalirEnvio
        {
            get
            {
                bool valor = false;
                lock (locker2)
                {
                    valor = salir_envio;
                }

                return valor;
            }
            set
            {
                lock (locker2)
                {
                    salir_envio = value;
                }
            }
        }


        /// <summary>
        /// Sets the number of broadcast rounds. TIEMPO_ENTRE_ENVIOS serves both as a sleep in
        /// milliseconds between rounds and as the listener's Select timeout, which Socket.Select
        /// counts in microseconds.
        /// </summary>
        protected const Int32 NUM_ENVIOS_UDP = 10;
        protected const Int32 TIEMPO_ENTRE_ENVIOS = 100;


        /// <summary>
        /// The single-socket form of sending. One broadcast socket, not bound to any adapter, sends
        /// up to 10 times with a 10 ms sleep between sends and is closed in finally.
        /// </summary>
        private async Task<Boolean> ThreadFunction2Send_previa()
        {
            Boolean reterr = false;
            Byte[] buffer = null;
            IPEndPoint addr = null;

            Socket udp_sender = null;

            try
            {
                SalirEnvio = false;

                udp_sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                udp_sender.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                
                 // An environment variable can override the destination address, which otherwise
                 // defaults to the limited broadcast address. A value that fails to parse throws,
                 // and the catch below handles it.
                 addr = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("LANDABEX_DISCOVERY_ADDRESS") ?? "255.255.255.255"), PUERTO_UDP_MENTOR);
           
                buffer = Encoding.UTF8.GetBytes(String.Format(CSTRINGENVIO, PUERTO_UDP_LOCAL));
             
                await Task.Run(() =>
                {
                    for (UInt32 i = 0; (!SalirEnvio) && (i < NUM_ENVIOS_UDP); i++)
                    {
                        udp_sender.SendTo(buffer, addr);
                        Thread.Sleep(NUM_ENVIOS_UDP);
                    }
                });

                Task.Delay(NUM_ENVIOS_UDP).Wait();

            }
            catch (Exception ex)
            {
                // Errors are caught and their message discarded. The method returns true either
                // way, because reterr is never set.
                String sa = ex.Message;
            }
            finally
            {
                if (udp_sender != null)
                {
                    udp_sender.Close();
                    udp_sender = null;
                }
            }

            return !reterr;

        }



        /// <summary>
        /// Broadcasts through one socket per adapter address, so the hello leaves on every
        /// interface instead of only the one the default route uses.
        /// </summary>
        private async Task<Boolean> ThreadFunction2Send()
        {
            Boolean reterr = false;
            Byte[] buffer = null;
            IPEndPoint addr = null;
 
            List<Socket> lista_udpSocket = null;

            // Evita que se haga muy pesado
            UInt32 contador = 0;

            try
            {
                SalirEnvio = false;
 
                lista_udpSocket = GetSocketList();


                addr = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("LANDABEX_DISCOVERY_ADDRESS") ?? "255.255.255.255"), PUERTO_UDP_MENTOR);


                buffer = Encoding.UTF8.GetBytes(String.Format(CSTRINGENVIO, PUERTO_UDP_LOCAL));
 
                await Task.Run(() =>
                {
                    // Runs up to 10 rounds 100 ms apart, roughly one second, unless the listener
                    // sets SalirEnvio first. With two adapters that is up to 20 datagrams.
                    while ((!SalirEnvio) && contador < NUM_ENVIOS_UDP)
                    {
                        foreach(Socket s in lista_udpSocket)
                           s.SendTo(buffer, addr);
                        
                        Thread.Sleep(TIEMPO_ENTRE_ENVIOS);
                        contador++;
                    }
                } );

                // Blocks for a further 10 ms before the sockets are closed.
                Task.Delay(NUM_ENVIOS_UDP).Wait();

            }
            catch (Exception ex)
            {
                String sa = ex.Message;
            }
            finally
            {
                 // Closes and drops every adapter socket, whether sending finished or failed.
                 for (int i = 0; (i < lista_udpSocket.Count); i++)
                {
                    lista_udpSocket[i].Close();
                    lista_udpSocket[i] = null;
                }

                lista_udpSocket.Clear();
 
            }

            return !reterr;

        }



        /// <summary>
        /// The listener's run length in milliseconds. The listener reads it on every loop pass, so
        /// setTimeout takes effect even during a run.
        /// </summary>
        private Int32 TIMEOUT = 3000;

        public void setTimeout(Int32 _newTimeout)
        {
            TIMEOUT = _newTimeout;
        }



        /// <summary>
        /// Does the same listening as Threadfunction2Listen, except that the socket is kept in the
        /// udp_receiver field rather than in a local variable.
        /// </summary>
        private void Threadfunction2Listen_previo()
        {


            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, PUERTO_UDP_LOCAL);



            try
            {
                // Create a new socket for UDP receiving messages
                // Bind to the same port/address
                udp_receiver = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                udp_receiver.Bind(localEndPoint);
                udp_receiver.Blocking = false;
            }
            catch
            {
                TraceLog.Write(TraceLog.Flag.ERROR, "Error creando socket udp 1");
            }

            List<Socket> lsockets = new List<Socket>();
            lsockets.Add(udp_receiver);

            // Para no repetir la misma ip
            Hashtable tableaux = new Hashtable();
     
            Int32 time_inicio = Environment.TickCount;
 

            try
            {
 
                while ((!salirThreadEscucha) && (Environment.TickCount - time_inicio) < TIMEOUT)
                {
                    lsockets.Clear();
                    lsockets.Add(udp_receiver);

                    Socket.Select(lsockets, null, null, TIEMPO_ENTRE_ENVIOS);


                    if ((lsockets.Count > 0) && (udp_receiver.Available > 0))
                    {
                        EndPoint receiv_endPoint = new IPEndPoint(IPAddress.Any, 0);

                        Int32 rcpt_bytes = udp_receiver.ReceiveFrom(rbuffer, ref receiv_endPoint);
                        clsDeviceID buenmentor = new clsDeviceID();



                        buenmentor.DireccionIP = ((IPEndPoint)receiv_endPoint).Address.ToString();
                        buenmentor.Puerto = ((IPEndPoint)receiv_endPoint).Port.ToString();


                        if (!tableaux.Contains(buenmentor.DireccionIP))
                        {
                            tableaux.Add(buenmentor.DireccionIP, buenmentor.Puerto);


                            String[] ssn = getSNandID(Encoding.ASCII.GetString(rbuffer, 0, rcpt_bytes), rcpt_bytes);

                            if (IsDeviceDetectedCYMEVIA(ssn[1]))
                            {
                                buenmentor.SerialNumber = ssn[0];
                                buenmentor.ID = ssn[1];

                                if (Is600Device(ssn[1]))
                                {
                                    buenmentor.ModelDevice = "CYMEVIA-600-T";
                                } else if (Is700Device(ssn[1]))
                                {
                                    buenmentor.ModelDevice = "CYMEVIA-700-TR"  ;
                                } else
                                {
                                    buenmentor.ModelDevice = "CYMEVIA-X00-TX";
                                }
                                

                                lista_devices_identificados.Add(buenmentor);
 
                            }
                        }
                    }

                    Thread.Sleep(1);
                }
          
            }
            catch (SocketException scex)
            {
                String ss = scex.Message;
            }
            finally
            {
                SalirEnvio = true;
                if (udp_receiver != null)
                {
                    udp_receiver.Close();
                    udp_receiver = null;
                }
                    salirThreadEscucha = false;
            }
            FireEventListenFinished?.Invoke((lista_devices_identificados.Count > 0));
 
        }


        /// <summary>
        /// Runs on its own thread. It polls a non-blocking socket until TIMEOUT passes or Stop is
        /// requested.
        /// </summary>
        private void Threadfunction2Listen()
        {
            Socket udp_receiver = null;


            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, PUERTO_UDP_LOCAL);



            try
            {
                // Create a new socket for UDP receiving messages
                // Bind to the same port/address
                udp_receiver = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // Binds port 6502 on all interfaces. If the port is already taken, Bind throws,
                // and the catch logs the error.
                udp_receiver.Bind(localEndPoint);
                // Non-blocking mode, together with Select and the Available check below, keeps
                // ReceiveFrom from waiting on an empty socket.
                udp_receiver.Blocking = false;
            }
            catch
            {
                TraceLog.Write(TraceLog.Flag.ERROR, "Error creando socket udp 1");
            }

            List<Socket> lsockets = new List<Socket>();
            lsockets.Add(udp_receiver);

            // Para no repetir la misma ip
            Hashtable tableaux = new Hashtable();

            Int32 time_inicio = Environment.TickCount;


            try
            {

                // The elapsed time is measured with Environment.TickCount in milliseconds,
                // starting from when the thread began.
                while ((!salirThreadEscucha) && (Environment.TickCount - time_inicio) < TIMEOUT)
                {
                    // Socket.Select removes sockets that are not ready from the list, so the list
                    // is rebuilt on every pass.
                    lsockets.Clear();
                    lsockets.Add(udp_receiver);

                    // The timeout is 100 microseconds, so together with the 1 ms sleep below, each
                    // pass is short.
                    Socket.Select(lsockets, null, null, TIEMPO_ENTRE_ENVIOS);


                    if ((lsockets.Count > 0) && (udp_receiver.Available > 0))
                    {
                        EndPoint receiv_endPoint = new IPEndPoint(IPAddress.Any, 0);

                        // Reads one datagram into the shared 4096-byte rbuffer and records the
                        // sender in receiv_endPoint.
                        Int32 rcpt_bytes = udp_receiver.ReceiveFrom(rbuffer, ref receiv_endPoint);
                        clsDeviceID buenmentor = new clsDeviceID();



                        buenmentor.DireccionIP = ((IPEndPoint)receiv_endPoint).Address.ToString();
                        buenmentor.Puerto = ((IPEndPoint)receiv_endPoint).Port.ToString();


                        // Deduplicates by source IP. The first datagram from an address decides,
                        // and later ones from that address are ignored even if the first was not
                        // recognised.
                        if (!tableaux.Contains(buenmentor.DireccionIP))
                        {
                            tableaux.Add(buenmentor.DireccionIP, buenmentor.Puerto);


                            // Decodes the datagram as ASCII text, using only the bytes actually
                            // received.
                            String[] ssn = getSNandID(Encoding.ASCII.GetString(rbuffer, 0, rcpt_bytes), rcpt_bytes);

                            if (IsDeviceDetectedCYMEVIA(ssn[1]))
                            {
                                buenmentor.SerialNumber = ssn[0];
                                buenmentor.ID = ssn[1];

                                // The 600 marker is checked first, so an ID containing both
                                // markers is labelled as the 600 model.
                                if (Is600Device(ssn[1]))
                                {
                                    buenmentor.ModelDevice = "CYMEVIA-600-T";
                                }
                                else if (Is700Device(ssn[1]))
                                {
                                    buenmentor.ModelDevice = "CYMEVIA-700-TR";
                                }
                                else
                                {
                                    buenmentor.ModelDevice = "CYMEVIA-X00-TX";
                                }


                                lista_devices_identificados.Add(buenmentor);

                            }
                        }
                    }

                    Thread.Sleep(1);
                }

            }
            catch (SocketException scex)
            {
                String ss = scex.Message;
            }
            finally
            {
                // Stops the broadcast loop, closes the socket and clears the stop flag, so the
                // next start begins clean.
                SalirEnvio = true;
                if (udp_receiver != null)
                {
                    udp_receiver.Close();
                    udp_receiver = null;
                }
                salirThreadEscucha = false;
            }
            // Raised after cleanup, so handlers can start a new detection run at once.
            FireEventListenFinished?.Invoke((lista_devices_identificados.Count > 0));
        }




        /// <summary>
        /// Shared by both listener methods and overwritten by each datagram.
        /// </summary>
        private Byte[] rbuffer = new Byte[4096];

        /// <summary>
        /// Returns [serial, id]. For "SN1234V8 ID=HAG;" the ID becomes "HAG;", keeping the ';', and
        /// the serial becomes "1234V8". The serial is the first 8 characters from "SN" with every
        /// "SN" removed.
        /// </summary>
        protected String[] getSNandID(String _sreceived, Int32 count)
        {
            String[] retval = new String[2];

            String ALLvalue = _sreceived.Trim();
            if (ALLvalue.Contains(ID) && ALLvalue.Contains(";"))
            {
                // Keeps everything after the first "ID=", including the ';' and any text that
                // follows it.
                retval[1] = (ALLvalue.Substring(ALLvalue.IndexOf(ID)).Replace(ID, ""));
            }
            else
            {
                // Used when "ID=" or ';' is missing. This value is not recognised as a device ID,
                // so the reply is dropped.
                retval[1] = "MNT";
            }


            if (ALLvalue.Contains(SN))
            {
                // Math.Min keeps Substring within the text when "SN" sits fewer than 8 characters
                // from the end.
                retval[0] = ALLvalue.Substring(ALLvalue.IndexOf(SN), Math.Min(8, ALLvalue.Length - ALLvalue.IndexOf(SN))).Replace(SN, "");
            }
            else
            {
                retval[0] = "";
            }



            return retval;
        }


        /// <summary>
        /// Creates one UDP socket per adapter address, bound to that address on a port the system
        /// picks, with broadcast enabled. A time-to-live of 1 keeps datagrams on the local segment.
        /// Exceptions from Bind or Parse propagate to the caller.
        /// </summary>
        private List<Socket> GetSocketList()
        {
            List<Socket> retsocketlist = new List<Socket>();

            Socket temp_socket = null;

            var lista = GetIPListFRomAdapters();

            if (lista.Count >= 0)
            {
                foreach (String[] s in lista)
                {
                    temp_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    temp_socket.Bind(new IPEndPoint(IPAddress.Parse(s[1]), 0));
                    temp_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    temp_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, 1);
                    retsocketlist.Add(temp_socket);
                }
            }
            return retsocketlist;
        }
        /// <summary>
        /// True whenever the runtime reports PlatformID.Unix, not only on Android.
        /// </summary>
        public bool IsAndroid
        {
            get { return Environment.OSVersion.Platform == PlatformID.Unix; }
        }


        protected List<String[]> GetIPListFRomAdapters()
        {
            List<String[]> lista = new List<string[]>();

            foreach (System.Net.NetworkInformation.NetworkInterface n in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {

                // Takes Wi-Fi and Ethernet adapters. When IsAndroid is true, every interface type
                // is taken.
                if ((n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211) ||
                    (n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet) ||
                    (this.IsAndroid))
                {
                    // Skips only interfaces reported as Down. Other states, such as Unknown, are
                    // kept.
                    if (n.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Down)
                    {
                        foreach (System.Net.NetworkInformation.UnicastIPAddressInformation addr in n.GetIPProperties().UnicastAddresses)
                        {
                            if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                // Each entry is [interface name, IPv4 address]. GetSocketList uses
                                // index 1.
                                lista.Add(new string[] { n.Name, addr.Address.ToString() });
                            }
                        }
                    }

                }
            }

            return lista;
        }

        /// <summary>
        /// Returns the same list the listener fills, not a copy. It is complete once
        /// FireEventListenFinished has been raised.
        /// </summary>
        public List<clsDeviceID> GetList()
        {
            return lista_devices_identificados;
        }
    }
}
