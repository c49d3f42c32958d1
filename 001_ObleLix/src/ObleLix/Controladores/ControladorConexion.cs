/*
 * Runs the device connection screen. It finds devices in one of two ways: a UDP identification
 * broadcast on the current Wi-Fi network, or a Wi-Fi scan that lists only device hotspot SSIDs.
 * Picking an item in either list stores that item and sets selectedTypeDevice, and
 * ApplyActualConnection uses both to choose a route. The network route calls ConnectToDevice
 * directly. The hotspot route first joins the SSID through ConectarToSSID, then builds a
 * DataDALBELIO with the fixed address and calls ConnectToDevice. ConnectToDevice hands the address
 * through colaIP to a worker task, which runs FuncionArranqueDevice to connect and initialise the
 * device. Connection reports scan results and detected addresses back through setState, and the
 * TCP settings page reads or writes configuration through ControladorSettingTCP.
 */
using ObleLix.clases.ExtText;
using ObleLix.Forms.MessageShow;
using Android.Net.Wifi;
using ObleLix.clases;
using ObleLix.clases.Utils;
using ObleLix.Controles;
using static ObleLix.Controles.ListaSSID;
using ObleLix.Forms;
using Seltetec;
using Seltetec.Componentes;
using LANDABEX;
using CyreTo;
using SELLEZODialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Android.Locations;
using static CyreTo.UDPDeviceDetection;
using DataDALBELIO = ObleLix.Controles.ListaCINCODEVICES.Data;

namespace ObleLix.Controladores
{
    /// <summary>
    /// Implements the IConnection callback used by Connection. InitCreation registers this instance
    /// as its listener, so Connection's progress arrives in setState.
    /// </summary>
    public class ControladorConexion : ControladorBase, clases.IConnection, clases.IUSBConn
    {
        /// <summary>
        /// Fixed device address used for the hotspot route and when a network search gets no
        /// answer. LANDABEX_DEVICE_IP sets it.
        /// </summary>
        public static readonly string IP_REMOTE_CYMEVIA = Environment.GetEnvironmentVariable("LANDABEX_DEVICE_IP") ?? "203.0.113.1";
        /// <summary>
        /// Expected hotspot password for SSIDs that WantToConnectTOCINCOdevice accepts.
        /// ConectarToSSID also passes it to the password dialog and checks it in IsPasswordCorrent.
        /// </summary>
        private const string QUASAR_WIFI_PASSWORD = "<QUASAR_WIFI_PASSWORD>";
        /// <summary>
        /// Expected password for any SSID that WantToConnectTOCINCOdevice does not accept.
        /// </summary>
        private const string DEFAULT_WIFI_PASSWORD = "<DEFAULT_WIFI_PASSWORD>";
        /// <summary>
        /// SSID list item chosen for the hotspot route. It is cleared whenever an item in the
        /// network list is selected.
        /// </summary>
        internal Data datoItenTappedSSID;
        /// <summary>
        /// Device for the network route: either picked from the list, or built with the fixed
        /// address by CreateDALBELIOData or by the no-answer branch of
        /// ConexionUDP_FireEventListenFinished.
        /// </summary>
        internal DataDALBELIO dalbelioSelected;
        ListadoSSID lista;
        Connection conexion;
        internal ConnectionPage connectionpage;
        public delegate void EventStarDeviceFinished();
        /// <summary>
        /// Raised from FuncionArranqueDevice only after InitializeDevice returns true. When reached
        /// through ConnectToDevice, this happens on the worker task, not on the UI thread.
        /// </summary>
        public event EventStarDeviceFinished FireEventStartDeviceFinished;
        /// <summary>
        /// Chooses the branch in ApplyActualConnection. It stays NONE until an item is picked in
        /// either list, and while it is NONE no connection is started.
        /// </summary>
        internal TIPO_DEVICE selectedTypeDevice = TIPO_DEVICE.NONE;
        internal SettingConnectionPage settingConnectionPage;
        internal ControladorSettingTCP controladorSettingTCP;
        internal List<clsDeviceID> listaDEVICEs;
        /// <summary>
        /// Carries the address from ConnectToDevice to the worker task. Each ConnectToDevice call
        /// enqueues one address and each FuncionArranqueConexionMentor call dequeues at most one.
        /// </summary>
        private Queue<string> colaIP = new Queue<string>();

        /// <summary>
        /// The settings controller and device list are created before InitCreation wires the
        /// handlers that read them.
        /// </summary>
        public ControladorConexion() : base()
        {
            controladorSettingTCP = new ControladorSettingTCP();
            listaDEVICEs = new List<clsDeviceID>();
            InitCreation();
        }

        /// <summary>
        /// Builds both pages and the Connection. setControl runs before setEvents, and both
        /// subscribe to controls of the page created here. Wi-Fi state is copied into
        /// StatusLANDABEX once, at creation.
        /// </summary>
        internal void InitCreation()
        {
            connectionpage = new ConnectionPage();
            settingConnectionPage = new SettingConnectionPage();
            settingConnectionPage.Title = MVC.controladorTraduccion.get((int)TraductionLabels.Main.TCP_TEXT);
            setControl(connectionpage);
            conexion = new Connection();
            conexion.setListener(this);
            StatusLANDABEX.IsWifiEnabled = conexion.IsWifiEnabled;
            setEvents();
        }

        /// <summary>
        /// Clears the references to both pages and the Connection. InitCreation builds new ones.
        /// </summary>
        internal void dispose()
        {
            connectionpage = null;
            settingConnectionPage = null;
            conexion = null;
        }

        /// <summary>
        /// Uses +=, so each call adds another subscription to the shared UDP object and to the page
        /// controls.
        /// </summary>
        protected void setEvents()
        {
            CYMEVIA700Core.CYMEVIADevice.conexionUDP.FireEventListenFinished +=
              new EventListenFinished(ConexionUDP_FireEventListenFinished);
            connectionpage.listadoDALBELIO.InternalList.ItemSelected +=
                new EventHandler<SelectedItemChangedEventArgs>(InternalList_ItemSelected);
            connectionpage.itemSettingTCP.Clicked +=
                new EventHandler(ItemSettingTCP_Clicked);

            settingConnectionPage.bsend.Clicked += Bsend_Clicked;
            settingConnectionPage.bget.Clicked += Bget_Clicked;
        }

        /// <summary>
        /// Requests the TCP settings for the selected port, then polls on a worker thread. The loop
        /// ends early once datosRecibidos turns true, or after about 3000 ms.
        /// </summary>
        private async void Bget_Clicked(object sender, EventArgs e)
        {
            controladorSettingTCP.datosRecibidos = false;
            // The selector is zero-based and the command port starts at 1, so a selector value of
            // 0 gives port 1.
            byte MENTORportCom = (byte)(settingConnectionPage.selectorAdaptador.getValue() + 1);
            controladorSettingTCP.getDataCMD(MENTORportCom);
            MsgBox.MessageShow("Waiting data...", true);

            Task t = Task.Run(() =>
            {
                int inicio = Environment.TickCount;
                int transcurrido = 0;
                // With 200 ms waits, the loop runs about 15 times before it gives up, unless the
                // flag is set first.
                while (!controladorSettingTCP.datosRecibidos && transcurrido < 3000)
                {
                    Task.Delay(200).Wait();
                    transcurrido = Environment.TickCount - inicio;
                }
            });
            await t;

            MsgBox.MessageShow(false);
            if (!controladorSettingTCP.datosRecibidos)
                await Application.Current.MainPage.DisplayAlert("ERROR", "TCP settings data not received.", "Close");
            // Reset so the next request starts from false and cannot see an old reply.
            controladorSettingTCP.datosRecibidos = false;
        }

        /// <summary>
        /// Nothing is sent when isValidConfiguracion fails. On success, the alert appears as soon
        /// as sendDataCMD returns, without any reply from the device.
        /// </summary>
        private async void Bsend_Clicked(object sender, EventArgs e)
        {
            byte MENTORportCom = (byte)(settingConnectionPage.selectorAdaptador.getValue() + 1);
            if (controladorSettingTCP.isValidConfiguracion())
            {
                controladorSettingTCP.sendDataCMD(MENTORportCom);
                await Application.Current.MainPage.DisplayAlert(
                    "Process OK.", $"Configuration has been saved in {StatusLANDABEX.DEVICE_NAME} device.",
                    "Close");
            }
            else
                await Application.Current.MainPage.DisplayAlert("ERROR", "Some field in TCP settings are not valid.",
                    "Close");
        }

        /// <summary>
        /// The settings page is pushed only when InitPortComm reports that the port opened.
        /// Otherwise a translated error is shown.
        /// </summary>
        private async void ItemSettingTCP_Clicked(object sender, EventArgs e)
        {
            bool valor = await settingConnectionPage.InitPortComm();
            if (valor)
                await LANDABEX.App.Instance.FormNavigator.Navigation.PushAsync(settingConnectionPage);
            else
                await Application.Current.MainPage.DisplayAlert(MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_ERROR_TITLE),
                    MVC.controladorTraduccion.get((int)TraductionLabels.Main.CONNECTION_NO_ESTABLISH_SETTING_TCP),
                    "ok");
        }

        /// <summary>
        /// Loads the stored connection items, then lets the menu build its entries.
        /// </summary>
        internal void LoadConns()
        {
            ConnectionItemXml.Instancia.Load();
            connectionpage.controlMenu.addConns();
        }

        public MODO_PANTALLA_CONTROLES ModoPantallaControles
        {
            get; set;
        }

        /// <summary>
        /// When Wi-Fi is off, asks the user first and then reads the real state back from
        /// Connection. The page opens if the user accepted or if Wi-Fi was already on, even when
        /// enabling Wi-Fi did not take effect.
        /// </summary>
        internal async void ShowConnectionPage()
        {
            bool del = true;
            if (!StatusLANDABEX.IsWifiEnabled)
            {
                del = await MVC.controladorConexion.displayalertWifi();
                StatusLANDABEX.IsWifiEnabled = MVC.controladorConexion.InternalConnection.IsWifiEnabled;
            }

            if (del)
                showConnectionPage();
        }

        /// <summary>
        /// Clears both the visible SSID selection and the stored SSID item.
        /// </summary>
        protected void AnularSeleccionListaSSID()
        {
            connectionpage.listadoSSID.InternalList.SelectedItem = null;
            datoItenTappedSSID = null;
        }

        /// <summary>
        /// Selecting a device in the network list switches the route to ETHERNET and enables the
        /// connect button.
        /// </summary>
        private void InternalList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Clearing the other list may raise its ItemSelected with a null item. That branch
                // only clears its field, so the selection cannot bounce back here. At most one of
                // dalbelioSelected and datoItenTappedSSID stays set, and selectedTypeDevice says
                // which one ApplyActualConnection uses.
                AnularSeleccionListaSSID();
                // If the item is of another type, the as cast yields null, and
                // ApplyActualConnection then does nothing for ETHERNET.
                dalbelioSelected = e.SelectedItem as DataDALBELIO;
                connectionpage.setEnabledConnectionButton(true);
                selectedTypeDevice = TIPO_DEVICE.ETHERNET;
            }
            else
                dalbelioSelected = null;
        }

        /// <summary>
        /// Called when the UDP search ends. All work is posted to the main thread because it edits
        /// page lists and closes the wait message.
        /// </summary>
        void ConexionUDP_FireEventListenFinished(bool hayDevicesEncontrados)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (hayDevicesEncontrados)
                {
                    // Lists are rebuilt only when something answered, and only IDs accepted by
                    // IsDeviceDetectedCYMEVIA are shown.
                    listaDEVICEs.Clear();
                    connectionpage.listadoDALBELIO.InternalList.Clear();
                    // Copies the detected devices into the local list before filtering them.
                    listaDEVICEs.AddRange(CYMEVIA700Core.CYMEVIADevice.conexionUDP.GetList().ToArray());
                    foreach (clsDeviceID item in listaDEVICEs)
                    {
                        if (UDPDeviceDetection.IsDeviceDetectedCYMEVIA(item.ID))
                            connectionpage.listadoDALBELIO.InternalList.Add(item.DireccionIP, item.SerialNumber, item.ID);
                    }
                }
                else
                {
                    // With no answer, only rawIP is filled with the fixed address.
                    // selectedTypeDevice is not changed, so ApplyActualConnection uses this entry
                    // only if ETHERNET was already set.
                    dalbelioSelected = new DataDALBELIO();
                    dalbelioSelected.rawIP = IP_REMOTE_CYMEVIA;
                }
                // Closes the wait message opened by ResearchCINCOdevices, whether or not any
                // device answered.
                MsgBox.MessageShow(false);
            });
        }

        /// <summary>
        /// Stores the page and its SSID list. The SSID handler is attached only when the list
        /// exists, but the four buttons are always wired.
        /// </summary>
        internal void setControl(ConnectionPage _connectionpage)
        {
            connectionpage = _connectionpage;
            lista = connectionpage.listadoSSID;
            if (lista != null)
                lista.InternalList.ItemSelected +=
                    new EventHandler<SelectedItemChangedEventArgs>(InternalList_ItemSelectedSSID);
            connectionpage.bConnect.Clicked += Bacept_Clicked;
            connectionpage.bdisconnect.Clicked += Bdisconnect_Clicked;
            connectionpage.bSearchNetwork.Clicked += BResearchDalbelio_Clicked;
            connectionpage.bSearchWifi.Clicked += BSearchSSID_Clicked;
        }

        /// <summary>
        /// Mirror of the network-list handler: it clears the Ethernet selection and switches the
        /// route to WIFI_SSID.
        /// </summary>
        private void InternalList_ItemSelectedSSID(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                AnularSeleccionEthernet();
                datoItenTappedSSID = e.SelectedItem as Data;
                selectedTypeDevice = TIPO_DEVICE.WIFI_SSID;
                connectionpage.setEnabledConnectionButton(true);
            }
            else
                datoItenTappedSSID = null;
        }

        /// <summary>
        /// Clears both lists and shows only the SSID list. The Wi-Fi scan starts only when the GPS
        /// provider is enabled.
        /// </summary>
        async void BSearchSSID_Clicked(object sender, EventArgs e)
        {
            connectionpage.listadoDALBELIO.Clear();
            connectionpage.listadoSSID.Clear();
            connectionpage.listadoDALBELIO.IsVisible = false;
            connectionpage.listadoSSID.IsVisible = true;
            Task<bool> isgpson = IsGPSEnabled();
            await isgpson;
            if (isgpson.Result)
                SearchWifiNets();
        }

        /// <summary>
        /// Checks only the GPS provider. When it is off, the method shows a translated warning and
        /// returns false; otherwise it returns true without any prompt.
        /// </summary>
        protected async Task<bool> IsGPSEnabled()
        {
            bool ret = true;
            LocationManager locmanager =
                (LocationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.LocationService);
            if (!locmanager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                await connectionpage.DisplayAlert(MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_WARNING_TITLE),
                    MVC.controladorTraduccion.get((int)TraductionLabels.Main.WIFI_NET_WARNING_INFO),
                    MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_ERROR_BTN));
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// User-requested disconnect. Cleanup after a lost connection is handled in
        /// Mentor_FireEventConnection instead.
        /// </summary>
        void Bdisconnect_Clicked(object sender, EventArgs e)
        {
            CYMEVIA700Core.CYMEVIADevice.CloseConnectionByUser();
        }

        /// <summary>
        /// Shows the network list and starts the UDP search, checking Wi-Fi state on a worker
        /// thread.
        /// </summary>
        void BResearchDalbelio_Clicked(object sender, EventArgs e)
        {
            connectionpage.listadoDALBELIO.Clear();
            connectionpage.listadoSSID.Clear();
            connectionpage.listadoDALBELIO.IsVisible = true;
            connectionpage.listadoSSID.IsVisible = false;
            ResearchCINCOdevices(true);
        }

        /// <summary>
        /// Both branches send the UDP identification only when an SSID is connected, using the
        /// phone's local address. Otherwise no message appears and nothing is sent. The UI work and
        /// the broadcast are posted to the main thread.
        /// </summary>
        protected async void ResearchCINCOdevices(bool asTask)
        {
            if (asTask)
            {
                Task t = Task.Run(() =>
                {
                    if (conexion.getWifi().EstaConectadoSSID())
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MsgBox.MessageShow(MVC.controladorTraduccion.get((int)TraductionLabels.Main.PERFORMING_SEARCH_DEVICE), true);
                            CYMEVIA700Core.CYMEVIADevice.conexionUDP.Fire_Identificacion_de_MENTOR_UDP(conexion.IpAddressLocal());
                        });
                });
                await t;
            }
            else
            {
                if (conexion.getWifi().EstaConectadoSSID())
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MsgBox.MessageShow(MVC.controladorTraduccion.get((int)TraductionLabels.Main.PERFORMING_SEARCH_DEVICE), true);
                        CYMEVIA700Core.CYMEVIADevice.conexionUDP.Fire_Identificacion_de_MENTOR_UDP(conexion.IpAddressLocal());
                    });
            }
        }

        /// <summary>
        /// Reopens the connection page through the Wi-Fi check in ShowConnectionPage.
        /// </summary>
        void Bchange_Clicked(object sender, EventArgs e)
        {
            ShowConnectionPage();
        }

        void Bacept_Clicked(object sender, EventArgs e)
        {
            ApplyActualConnection();
        }

        /// <summary>
        /// Adds the chosen item to the stored list, starts the connection and saves. Both connect
        /// methods are async void, so Save runs as soon as they reach their first await, before the
        /// connection result is known.
        /// </summary>
        internal void ApplyActualConnection()
        {
            if (selectedTypeDevice == TIPO_DEVICE.ETHERNET && dalbelioSelected != null)
            {
                ConnectionItemXml.Instancia.Add(dalbelioSelected);
                ConnectToDevice();
                ConnectionItemXml.Instancia.Save();
            }
            else
                if (selectedTypeDevice == TIPO_DEVICE.WIFI_SSID && datoItenTappedSSID != null)
            {
                ConnectionItemXml.Instancia.Add(datoItenTappedSSID);
                ConectarToSSID();
                ConnectionItemXml.Instancia.Save();
            }
        }

        protected async void ConnectToDevice()
        {
            if (dalbelioSelected == null)
                return;
            // The worker task started below reads this address back through
            // FuncionArranqueConexionMentor.
            colaIP.Enqueue(dalbelioSelected.rawIP);
            try
            {
                // If rawSN does not convert to UInt32, the exception is ignored and the previous
                // SerialNumber stays.
                Versiones_software.SerialNumber = Convert.ToUInt32(dalbelioSelected.rawSN);
            }
            catch { }
            Xamarin.Forms.Image img = new Xamarin.Forms.Image();
            img.Aspect = Aspect.Fill;
            img.Source = "sellezoConnecting";
            // Progress dialog shown while connecting; setProgress updates its bar from elsewhere.
            Dialog.Create(img);
            Dialog.setHeightProgress(20);
            Dialog.getProgress().RenderColor = Color.Green;
            Dialog.getProgress().NeutralColor = Color.Lime;
            Dialog.getDlg().HeightRequest = SizeUtils.RequestHeight(300);
            Dialog.getDlg().WidthRequest = SizeUtils.RequestWidth(400);
            Dialog.ShowDialog();

            // Runs the blocking connect and initialisation on a worker thread while the UI keeps
            // the dialog on screen.
            Task<bool> task_ = Task.Factory.StartNew<bool>(() => FuncionArranqueConexionMentor());
            await task_;
            bool ret = task_.Result;
            Dialog.Close();

            // On failure the user is alerted and the page shows disconnected. On success the
            // navigator returns to the root page before the connected state is set.
            if (!ret)
            {
                Dialog.Close();
                await connectionpage.DisplayAlert(MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_ERROR_TITLE),
                    string.Format(MVC.controladorTraduccion.get((int)TraductionLabels.Main.NO_DEVICE_DETECTED), StatusLANDABEX.DEVICE_NAME),
                    MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_ERROR_BTN));
                LANDABEX.App.Instance.MDPage.setConnection(false);
                connectionpage.setStatusConnectionDALBELIO();
            }
            else
            {
                await LANDABEX.App.Instance.FormNavigator.Navigation.PopToRootAsync();
                LANDABEX.App.Instance.MDPage.setConnection(true);
                connectionpage.setStatusConnectionDALBELIO();
            }
        }

        /// <summary>
        /// Sets the bar of the dialog that ConnectToDevice creates.
        /// </summary>
        internal void setProgress(int lparam)
        {
            Dialog.setProgress(lparam);
        }

        /// <summary>
        /// Returns false when the queue is empty. Otherwise it returns the result of connecting to
        /// the dequeued address.
        /// </summary>
        bool FuncionArranqueConexionMentor()
        {
            if (colaIP.Count > 0)
            {
                string ip = colaIP.Dequeue();
                bool valor = FuncionArranqueDevice(ip);
                if (valor)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Refreshes the page status with the current Wi-Fi info and returns that info.
        /// </summary>
        internal WifiInfo getConnectionInfo()
        {
            WifiInfo ret = conexion.getWifi().getConnectionInfo();
            connectionpage.setStatusValues(ret, conexion.getWifi().EstaConectadoSSID());
            return ret;
        }

        /// <summary>
        /// Connects, then initialises the main controller, IOevent and IOControl, and finally the
        /// device. Nothing is initialised when ConnectToDevice fails.
        /// </summary>
        internal bool FuncionArranqueDevice(string IPremote)
        {
            int StartTime = Environment.TickCount;
            bool ret = true;

            ConnectionManager.SetWaitTimeToSend(35);
            // Removing the handler before adding it keeps a single subscription across repeated
            // connects whenever isFireEventConnectionAsigned reports an existing one.
            if (CYMEVIA700Core.CYMEVIADevice.isFireEventConnectionAsigned)
                CYMEVIA700Core.CYMEVIADevice.FireEventConnection -= new SELLEZODevice.EventConnection(Mentor_FireEventConnection);
            CYMEVIA700Core.CYMEVIADevice.FireEventConnection += new SELLEZODevice.EventConnection(Mentor_FireEventConnection);

            bool conectado = CYMEVIA700Core.CYMEVIADevice.ConnectToDevice(IPremote);
            if (!conectado)
                return false;

            MVC.controladorMain.Init();
            IOevent.Init();
            CYMEVIA700Core.CYMEVIADevice.Targets.IOControl.Init();

            ret = CYMEVIA700Core.CYMEVIADevice.InitializeDevice();

            if (ret && FireEventStartDeviceFinished != null)
                FireEventStartDeviceFinished();

            return ret;
        }

        /// <summary>
        /// Connection state from the device, applied on the main thread. A false value closes the
        /// connection, resets device variables and name, returns to root, turns the battery display
        /// off, disables main buttons and warns the user.
        /// </summary>
        void Mentor_FireEventConnection(bool Value)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LANDABEX.App.Instance.setConnection(Value);

                if (!Value)
                {
                    CYMEVIA700Core.CYMEVIADevice.CloseConnection(false);
                    CYMEVIA700Core.Device.ResetVariables();
                    StatusLANDABEX.UpdateDeviceName();
                    MVC.controladorMain.getVista().UpdateName();
                    LANDABEX.App.Instance.FormNavigator.Navigation.PopToRootAsync();
                    MVC.controladorBattery.SetBatteryOffbyDisconnection();
                    MVC.controladorMain.getVista().EnableButtons(false);
                    MVC.controladorMain.getVista().DisplayAlert(
                        MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_WARNING_TITLE),
                        MVC.controladorTraduccion.get((int)TraductionLabels.Main.DEVICE_CONECTION_LOST),
                        MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_WARNING_BTN));
                }
            });
        }

        /// <summary>
        /// Returns the joined SSID, or an empty string. If the phone is already on the chosen SSID,
        /// it returns the current SSID without a dialog. An empty string also comes back when
        /// ConnectToSSID reports false, when polling never sees the network, or on an exception.
        /// </summary>
        protected async Task<string> Connect2Wifi(string _pass)
        {
            string ret = string.Empty;
            bool reintentarConexionSSID = true;
            int contadorReintentos = 0;

            if (!conexion.getWifi().EstaConectadoSSID(datoItenTappedSSID.SSID))
            {
                MsgBox.MessageShow(MVC.controladorTraduccion.get((int)TraductionLabels.Main.CONNECTING), true);
                try
                {
                    string _ssid_temp = datoItenTappedSSID.SSID;
                    Task<bool> task_ = conexion.ConnectToSSID(datoItenTappedSSID.SSID,
                                                               _pass, datoItenTappedSSID.Security);
                    await task_;
                    if (task_.Result)
                    {
                        // Polls up to 10 times at 300 ms, so about 3 seconds. For example, if the
                        // SSID is seen on the fourth check, ret is set and the loop exits after
                        // roughly 1.2 seconds.
                        while (reintentarConexionSSID && contadorReintentos < 10)
                        {
                            await Task.Delay(300);
                            if (IsConnectedTonewSSID(_ssid_temp))
                            {
                                ret = datoItenTappedSSID.SSID;
                                reintentarConexionSSID = false;
                            }
                            else
                            {
                                ret = string.Empty;
                                reintentarConexionSSID = true;
                            }
                            contadorReintentos++;
                        }
                    }
                }
                catch
                {
                    ret = string.Empty;
                }
                finally
                {
                    // The extra 4000 ms wait happens only after a successful join, before the
                    // session is attempted.
                    if (ret != string.Empty)
                        await Task.Delay(4000);
                    MsgBox.MessageShow(false);
                }
            }
            else
                ret = conexion.getWifi().getConnectionInfo().SSID;

            return ret;
        }

        private bool IsConnectedTonewSSID(string ssid_temp)
        {
            return conexion.IsConnectedToThisSSID(ssid_temp);
        }

        /// <summary>
        /// Prepares the hotspot-route device: both addresses are the fixed one, and the serial
        /// number is derived from the SSID by Connection.GetSNfromSSID.
        /// </summary>
        protected void CreateDALBELIOData(string _ssid)
        {
            dalbelioSelected = new DataDALBELIO()
            {
                IP = IP_REMOTE_CYMEVIA,
                rawIP = IP_REMOTE_CYMEVIA,
                SerialNumber = Connection.GetSNfromSSID(_ssid)
            };
        }

        protected void AnularSeleccionEthernet()
        {
            connectionpage.listadoDALBELIO.InternalList.SelectedItem = null;
            dalbelioSelected = null;
        }

        /// <summary>
        /// Tap variant of the SSID selection. It always takes e.Item, with no null branch.
        /// </summary>
        void InternalList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            AnularSeleccionEthernet();
            datoItenTappedSSID = e.Item as Data;
            selectedTypeDevice = TIPO_DEVICE.WIFI_SSID;
            connectionpage.setEnabledConnectionButton(true);
        }

        /// <summary>
        /// Only dat.ok equal to 1 continues. The expected password depends on whether the SSID is a
        /// DALBELIO device. On success, Wi-Fi is joined first, then the session starts against the
        /// fixed address.
        /// </summary>
        protected async void ConectarToSSID()
        {
            SELLEZO.Dialog _dialog = new SELLEZO.Dialog();
            // The password dialog gets the expected password for the SSID kind, and its result is
            // read through dat.ok and dat.pass.
            SELLEZO.dataPass dat = new SELLEZO.dataPass(conexion.WantToConnectTOCINCOdevice(datoItenTappedSSID.SSID)
                                        ? QUASAR_WIFI_PASSWORD : DEFAULT_WIFI_PASSWORD,
                                        1);
            SELLEZO.Dialog.DisposeDLG(connectionpage.Content as Grid);

            // Any dat.ok value other than 1 ends the method without an alert.
            if (dat.ok == 1)
            {
                if (IsPasswordCorrent(dat.pass, conexion.WantToConnectTOCINCOdevice(datoItenTappedSSID.SSID)))
                {
                    string conseguido = await Connect2Wifi(dat.pass);
                    // The joined SSID must contain the chosen one; only then is the hotspot device
                    // built and the session started.
                    if (conseguido.Contains(datoItenTappedSSID.SSID))
                    {
                        CreateDALBELIOData(conseguido);
                        ConnectToDevice();
                    }
                }
                else
                    await connectionpage.DisplayAlert("ERROR", "Incorrect password to selected Device", "Close");
            }
        }

        /// <summary>
        /// Trims surrounding whitespace, then compares exactly, with case, against the constant for
        /// the device kind.
        /// </summary>
        private bool IsPasswordCorrent(string result, bool IsQuasar)
        {
            if (!IsQuasar)
                return result.Trim() == DEFAULT_WIFI_PASSWORD;

            return result.Trim() == QUASAR_WIFI_PASSWORD;
        }

        internal ListadoSSID getListSSID()
        {
            return lista;
        }

        /// <summary>
        /// Exposes the Connection so other controllers can read Wi-Fi state, as ShowConnectionPage
        /// does.
        /// </summary>
        internal Connection InternalConnection
        {
            get { return conexion; }
        }

        internal ConnectionPage InternalConnectionPage
        {
            get { return connectionpage; }
        }

        /// <summary>
        /// Clears the lists, shows the current Wi-Fi status and opens the page without a modal. If
        /// the phone is already on a device hotspot but no session is open, it offers to connect.
        /// Yes builds the device entry from the current SSID and connects.
        /// </summary>
        internal async void showConnectionPage()
        {
            connectionpage.clearList();
            WifiInfo info = conexion.getWifi().getConnectionInfo();
            connectionpage.setStatusValues(info, conexion.getWifi().EstaConectadoSSID());
            await LANDABEX.App.Instance.MDPage.ShowNoModal(connectionpage, false);
            if (conexion.IsConnectedToCINCOdevice() && !CYMEVIA700Core.CYMEVIADevice.EstaConectado)
            {
                Task<bool> t_ = connectionpage.DisplayAlert(MVC.controladorTraduccion.get((int)TraductionLabels.Main.WARNING_BUILDIN_DEVICE),
                        string.Format(MVC.controladorTraduccion.get((int)TraductionLabels.Main.MSG_FOUND_DETECTED), StatusLANDABEX.DEVICE_NAME),
                        MVC.controladorTraduccion.get((int)TraductionLabels.Main.MESSAGE_BTN_YES),
                        MVC.controladorTraduccion.get((int)TraductionLabels.Main.MESSAGE_BTN_NO));
                await t_;
                if (t_.Result == true)
                {
                    CreateDALBELIOData(conexion.getWifi().getConnectionInfo().SSID);
                    ConnectToDevice();
                }
            }
        }

        /// <summary>
        /// WIFI_SSID is 0 and ETHERNET takes the next value, 1. NONE means nothing is selected.
        /// </summary>
        internal enum TIPO_DEVICE
        {
            NONE = -1, WIFI_SSID = 0, ETHERNET
        }

        /// <summary>
        /// Connection callback. The integer state selects the case, and o carries case-specific
        /// data: a list of scanned networks or an array holding an address and an SSID.
        /// </summary>
        public void setState(short state, object o)
        {
            string _sip;
            switch (state)
            {
                case Connection.CONNECTION_FINISH_NOT_OK:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        MsgBox.MessageShow(false);
                        await Application.Current.MainPage.DisplayAlert(MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_ERROR_TITLE),
                            MVC.controladorTraduccion.get((int)TraductionLabels.Main.WIFI_NET_NO_CONNECTION_ANY),
                            MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_ERROR_BTN));
                    });
                    break;
                // A Wi-Fi change empties the network-device list, so devices found on the previous
                // network are not offered.
                case Connection.CONNECTION_STATE_WIFI_CHANGED:
                    connectionpage.listadoDALBELIO.Clear();
                    break;
                // Both success and search-finished deliver the scan list. Only device SSIDs are
                // shown, and the wait message opened by SearchWifiNets is closed.
                case Connection.CONNECTION_FINISH_SUCCESS:
                case Connection.CONNECTION_FINISH_SEARCH_WIFI:
                    List<clases.Wifi.DataWifi> t = null;
                    try
                    {
                        t = (List<clases.Wifi.DataWifi>)o;
                    }
                    catch
                    {
                    }
                    finally
                    {
                        lista.Clear();
                        foreach (clases.Wifi.DataWifi d in t)
                        {
                            // Only SSIDs that Connection recognises as CYMEVIA devices are listed.
                            if (Connection.IsCYMEVIADevice(d.SSID))
                                lista.InternalList.Add(d.SSID, d.security);
                        }
                        MsgBox.MessageShow(false);
                    }
                    break;
                // Index 0 of o is the address and index 1 is the SSID. A missing or empty address
                // is handled as CONNECTION_FINISH_NOT_OK through a recursive call.
                case Connection.CONNECTION_IP_DETECTED:
                    _sip = string.Empty; string ssid = string.Empty;
                    try
                    {
                        _sip = o != null ? (o as string[])[0] : "";
                        ssid = o != null ? (o as string[])[1] : "";
                        if (_sip != "" && _sip != null)
                        {
                            // UDP identification is sent only when the network is not a device
                            // hotspot. The hotspot route uses IP_REMOTE_CYMEVIA instead.
                            if (!Connection.IsCYMEVIADevice(ssid))
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    CYMEVIA700Core.CYMEVIADevice.conexionUDP.Fire_Identificacion_de_MENTOR_UDP(_sip);
                                });
                            }
                        }
                        else
                            setState(Connection.CONNECTION_FINISH_NOT_OK, null);
                    }
                    catch
                    {
                        // Exceptions from reading o are swallowed. _sip is local, so this value is
                        // not used later.
                        _sip = "Error trying to connect!";
                    }
                    break;
                // These states need no action here.
                case Connection.CONNECTION_SET_WIFI_OFF:
                    break;
                case Connection.CONNECTION_NOT_DEFINED:
                case Connection.CONNECTION_END_WIFI:
                case Connection.CONNECTION_SET_WIFI_ON:
                    break;
            }
        }

        /// <summary>
        /// Yes enables Wi-Fi and returns true. No returns false and leaves Wi-Fi unchanged. The
        /// caller re-reads the actual state.
        /// </summary>
        internal async Task<bool> displayalertWifi()
        {
            Task<bool> t = Application.Current.MainPage.DisplayAlert(MVC.controladorTraduccion.get((int)TraductionLabels.Main.MENTOR_WARNING_TITLE),
                    MVC.controladorTraduccion.get((int)TraductionLabels.Main.WARNING_NO_WIFI_ENABLED),
                    MVC.controladorTraduccion.get((int)TraductionLabels.Main.MESSAGE_BTN_YES),
                    MVC.controladorTraduccion.get((int)TraductionLabels.Main.MESSAGE_BTN_NO));
            bool ret = await t;
            if (ret)
            {
                conexion.setWifiEnabled(true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts the scan with a wait message. Results arrive later through setState, which fills
        /// lista and closes the message.
        /// </summary>
        internal void SearchWifiNets()
        {
            lista.Clear();
            MsgBox.MessageShow(true);
            conexion.SearchSSIDList();
        }
    }
}
