/*
 * Shows the device's connection state and lets the user search Wi-Fi networks or devices on the
 * network, connect or disconnect, and reuse or delete saved connections from a side menu. The
 * overridden base-class hooks build the layout: a grid with a status bar across the top, a button
 * column on the left and two overlapping device lists on the right. While the page is visible, a
 * background loop wakes every five seconds and queries connection info on the UI thread;
 * OnAppearing starts it and OnDisappearing stops it through the shared salircicloUpdate flag. The
 * status labels are written by setStatusValues and setStatusConnectionDALBELIO, which dereference
 * labels and buttons created during layout, so layout must run first.
 */
using Android.Net.Wifi;
using ObleLix.clases;
using ObleLix.clases.Utils;
using ObleLix.Controladores;
using ObleLix.Controles;
using ObleLix.customcontrols;
using ObleLix.Forms.Dialogs;
using Seltetec;
using Seltetec.Componentes;
using CyreTo;
using static CyreTo.UDPDeviceDetection;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ObleLix.Forms
{
    public class ConnectionPage : FormHelpCloseBase
    {
        /// <summary>
        /// Both lists are placed in the same grid cell by AddControls2Grid, so their IsVisible
        /// values decide which one the user sees.
        /// </summary>
        internal ListadoSSID listadoSSID;
        internal ListadoCINCODEVICES listadoDALBELIO;
        internal SELLEZOButton bSearchWifi;
        internal SELLEZOButton bSearchNetwork;
        internal SELLEZOButton bdisconnect;
        internal SELLEZOButton bConnect;

        internal ctrlMenuConnections controlMenu;
        protected ExternalSideMenu menuConnections;

        internal MenuToolItem itemSettingTCP;

        StackLayout slStatusBar;

        LabelValue status;
        LabelValue ssid;
        LabelValue serialNumber;
        LabelValue connection;

        const int WIDTH_BUTTONS = 160;
        /// <summary>
        /// Stop flag shared between the UI thread and the polling loop; setting it true makes the
        /// loop exit after its current five-second wait.
        /// </summary>
        bool salircicloUpdate;
        public ConnectionPage()
        {
            // Page title is the translated title text with a period appended.
            setTitle(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.TITULO) + ".");
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so the back button does not
            // leave this page.
            return true;
        }
        protected override void CreateBaseControls()
        {
            listadoSSID = new ListadoSSID();
            listadoSSID.Header.BackgroundColor = Color.Transparent;
            listadoSSID.Header.FontSize = 18;

            listadoDALBELIO = new ListadoCINCODEVICES();
            listadoDALBELIO.IsVisible = true;
            listadoDALBELIO.Header.BackgroundColor = Color.Transparent;
            listadoDALBELIO.Header.FontSize = 18;
        }
        /// <summary>
        /// Children.Add takes left, right, top and bottom with right and bottom exclusive: the
        /// status bar spans columns 0 to 2 in row 0, the buttons take column 0 in rows 1 to 3, and
        /// both lists take column 2 in rows 1 to 3.
        /// </summary>
        protected override void AddControls2Grid()
        {
            grid.Children.Add(CreateStatusBar(), 0, 3, 0, 1);
            grid.Children.Add(CreateButtons(), 0, 1, 1, 4);
            grid.Children.Add(listadoSSID, 2, 3, 1, 4);
            grid.Children.Add(listadoDALBELIO, 2, 3, 1, 4);
        }
        /// <summary>
        /// Assigns bConnect and bdisconnect, which setEnabledConnectionButton reads, so this must
        /// run through CreateButtons before OnAppearing; disconnect is added first and sits to the
        /// left of connect.
        /// </summary>
        protected View AddButtonsControlAtBottom()
        {
            StackLayout sl = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 2, 0, 2) };

            bConnect = SELLEZOButton.Factory(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.CONECTAR), FontUtils.getRelativeFontSize(20));
            bdisconnect = SELLEZOButton.Factory(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.DESCONECTAR), FontUtils.getRelativeFontSize(20));

            bConnect.HeightRequest = 50;
            bdisconnect.HeightRequest = 50;

            bConnect.setMainColor(Color.DarkGreen);
            bdisconnect.setMainColor(Color.Orange);

            sl.Children.Add(bdisconnect);
            sl.Children.Add(bConnect);

            return sl;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Sets the stop flag so polling does not continue after the page is hidden.
            StopThreadUpdateWifiStatus();
        }
        protected override void AddNewMenus()
        {
            controlMenu = new ctrlMenuConnections();
            // The side menu attaches to gridInternal, the container that CreateGrid adds the main
            // grid into.
            menuConnections = new ExternalSideMenu(gridInternal, controlMenu, true);
            menuConnections.item.setIcon("marcador");
            menuConnections.FireEventClosed += MenuSettings_FireEventClosed;
            menuConnections.FireEventOpen += MenuConnections_FireEventOpen;
            menuConnections.setOpacity(0.4);
            ToolbarItems.Add(menuConnections.item);

            controlMenu.FireClicked += ControlMenu_FireClicked;
            itemSettingTCP = new MenuToolItem();
            itemSettingTCP.Icon = "settings";
            itemSettingTCP.setIcon("settings");
            ToolbarItems.Add(itemSettingTCP);

        }
        /// <summary>
        /// source 0 deletes a saved entry and source 1 connects to it; any other source value does
        /// nothing.
        /// </summary>
        private void ControlMenu_FireClicked(int source, ListaCINCODEVICES.Data selecteditem)
        {
            switch (source)
            {
                case 0:     // >> DELETE
                    // Entries are keyed by serial number; Save runs only when a key was actually
                    // removed, so deleting an unknown entry writes nothing.
                    if (ConnectionItemXml.Instancia.tablaItems.ContainsKey(selecteditem.rawSN))
                    {
                        ConnectionItemXml.Instancia.tablaItems.Remove(selecteditem.rawSN);
                        ConnectionItemXml.Instancia.Save();
                    }
                    break;
                case 1: // >> CONNECT
                    string deviceIP = selecteditem.rawIP;
                    // TypeConn 0 is handled as a Wi-Fi SSID connection and 1 as Ethernet; any
                    // other value falls through with no connection attempt.
                    if (selecteditem.TypeConn == 0)
                    {
                        MVC.controladorConexion.selectedTypeDevice = ControladorConexion.TIPO_DEVICE.WIFI_SSID;
                        MVC.controladorConexion.datoItenTappedSSID = new ListaSSID.Data();
                        // For Wi-Fi entries the saved rawSN value is used as the SSID to join.
                        MVC.controladorConexion.datoItenTappedSSID.SSID = selecteditem.rawSN;
                        MVC.controladorConexion.ApplyActualConnection();


                    }
                    else if (selecteditem.TypeConn == 1)
                    {

                        MVC.controladorConexion.selectedTypeDevice = ControladorConexion.TIPO_DEVICE.ETHERNET;
                        MVC.controladorConexion.dalbelioSelected = new ListaCINCODEVICES.Data();
                        // For Ethernet the saved serial and IP are copied into a fresh selection
                        // before the controller applies it.
                        MVC.controladorConexion.dalbelioSelected.SerialNumber = selecteditem.rawSN;
                        MVC.controladorConexion.dalbelioSelected.IP = selecteditem.rawIP;
                        MVC.controladorConexion.ApplyActualConnection();

                    }
                    break;
            }
        }
        private void MenuConnections_FireEventOpen()
        {
            // Each open reloads the saved connections into the menu and then disables its buttons.
            controlMenu.addConns();
            controlMenu.EnableButtons(false);
            foreach (View v in grid.Children)
            {
                bool enabled = v.IsEnabled;
            }
        }
        private void MenuSettings_FireEventClosed()
        {

        }
        internal void setPasswordVisible(bool _visible)
        {

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Polling starts before the button update; passing false keeps connect disabled on
            // every appearance, while disconnect follows only the device's connected state.
            StartThreadUpdateWifiStatus();
            setEnabledConnectionButton(false);
            updateLabelOfMenu();
        }

        /// <summary>
        /// The null checks allow calling this before CreateStatusBar has created the labels; the
        /// translated header text receives DEVICE_NAME as its {0} argument.
        /// </summary>
        internal void updateLabelOfMenu()
        {
            if (status != null)
                status.setHeaderText(string.Format(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.ESTADO_SSID) + ":", StatusLANDABEX.DEVICE_NAME));
            if (serialNumber != null)
                serialNumber.setHeaderText(string.Format(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.NUMERO_SERIE) + ":", StatusLANDABEX.DEVICE_NAME));
        }
        /// <summary>
        /// Addbutton stacks the views into slbase in call order: the two search buttons, a gray
        /// divider, then the disconnect/connect row.
        /// </summary>
        protected StackLayout CreateButtons()
        {
            bSearchWifi = new SELLEZOButton()
            {
                Text = string.Format(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.BUSCAR_SSID), StatusLANDABEX.DEVICE_SHORT_NAME),
                Margin = 1
            };
            bSearchNetwork = new SELLEZOButton()
            {
                Text = string.Format(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.BUSCAR_DALBELIO), StatusLANDABEX.DEVICE_SHORT_NAME),
                Margin = 1
            };

            Addbutton(bSearchWifi);
            Addbutton(bSearchNetwork);
            Addbutton(new BoxView { Color = Color.DarkGray, Margin = new Thickness(2, 2, 2, 2), HeightRequest = 2 });

            Addbutton(AddButtonsControlAtBottom());

            return slbase;
        }
        internal void setEnabledConnectionButton(bool _enabled)
        {
            // Example: _enabled true with the device not connected enables connect and disables
            // disconnect; once connected, connect is disabled whatever _enabled is, and disconnect
            // is enabled.
            bConnect.IsEnabled = _enabled && (!CYMEVIA700Core.CYMEVIADevice.EstaConectado);
            bdisconnect.IsEnabled = CYMEVIA700Core.CYMEVIADevice.EstaConectado;
        }
        protected StackLayout CreateStatusBar()
        {
            // Labels are created as status, ssid, serial number, connection, but added as status,
            // serial number, connection, ssid, which is the left-to-right order shown.
            slStatusBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = 1,
                Padding = 1
            };


            status = new LabelValue();
            status.setVerticalMode();
            status.setColumnWidth(1, 1);
            status.setFontSize(16);
            // string.Format inserts DEVICE_NAME into the translated header; a translation with no
            // {0} placeholder shows the text unchanged.
            status.setHeaderText(string.Format(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.ESTADO_SSID) + ":", StatusLANDABEX.DEVICE_NAME));
            status.setValueText(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.DESCONECTADO));
            status.WidthRequest = SizeUtils.RequestWidth(200);

            ssid = new LabelValue();
            ssid.setVerticalMode();
            ssid.setColumnWidth(1, 1.5);
            ssid.setFontSize(16);
            ssid.setHeaderText(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.SSID) + ":");
            ssid.setValueText("---------------");
            ssid.WidthRequest = SizeUtils.RequestWidth(200);

            serialNumber = new LabelValue();
            serialNumber.setVerticalMode();
            serialNumber.setColumnWidth(2, 1);
            serialNumber.setFontSize(16);
            serialNumber.setHeaderText(string.Format(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.NUMERO_SERIE) + ":", StatusLANDABEX.DEVICE_NAME));
            serialNumber.setValueText("------");
            serialNumber.WidthRequest = SizeUtils.RequestWidth(200);

            connection = new LabelValue();
            connection.setVerticalMode();
            connection.setColumnWidth(1, 1);
            connection.setFontSize(16);
            connection.setHeaderText(MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.CONEXION) + ":");
            connection.setValueText("---------");
            connection.WidthRequest = SizeUtils.RequestWidth(200);
            slStatusBar.Children.Add(status);
            slStatusBar.Children.Add(serialNumber);
            slStatusBar.Children.Add(connection);
            slStatusBar.Children.Add(ssid);
            return slStatusBar;
        }
        protected override Grid CreateGrid()
        {
            grid = new Grid
            {
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Row weights 0.8, 1, 4.4, 2 and 1 total 9.2, so row 0 gets about 9% of the height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) }); //>> status
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4.4, GridUnitType.Star) }); //>> buttons
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Column weights 8, 1 and 12 total 21: about 38% for the buttons, 5% for the gap and
            // 57% for the lists.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) }); //>> left button
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });

            // The grid is placed in cell 0,0 of gridInternal, which the side menu also uses.
            gridInternal.Children.Add(grid, 0, 0);
            return grid;
        }
        internal void clearList()
        {
            listadoSSID.Clear();
            listadoDALBELIO.Clear();
            foreach (clsDeviceID p in MVC.controladorConexion.listaDEVICEs)
            {
            }
        }
        /// <summary>
        /// _wifiinfo is dereferenced unconditionally, so it must not be null, and the status bar
        /// and buttons must already exist.
        /// </summary>
        internal void setStatusValues(WifiInfo _wifiinfo, bool _estaConnectado)
        {
            // Marks whether the current Wi-Fi SSID is recognized as a device network; this decides
            // the connection text below.
            StatusLANDABEX.IsConnected2DALBELIO = Connection.IsCYMEVIADevice(_wifiinfo.SSID) ? true : false;
            status.setValueText(CYMEVIA700Core.CYMEVIADevice.EstaConectado ? MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.CONECTADO) : MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.DESCONECTADO));
            ssid.setValueText(_estaConnectado ? _wifiinfo.SSID : "-----------");
            serialNumber.setValueText(CYMEVIA700Core.CYMEVIADevice.EstaConectado ? StatusLANDABEX.DALBELIO_SN : "------");
            // Not connected shows the ESP_CONECTADO text; connected over a recognized SSID shows
            // CONECTADO_SSID; any other connected case shows CONECTADO_ETHERNET.
            connection.setValueText(!CYMEVIA700Core.CYMEVIADevice.EstaConectado ? MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.ESP_CONECTADO) : (StatusLANDABEX.IsConnected2DALBELIO ? MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.CONECTADO_SSID) : MVC.controladorTraduccion.get((int)CyreTo.Etiquetas.TRADUCCION.CONECTADO_ETHERNET)));
            // Searching the network is enabled only while the _estaConnectado argument is true.
            bSearchNetwork.IsEnabled = _estaConnectado;
        }
        internal void setStatusConnectionDALBELIO()
        {            
            serialNumber.setValueText(CYMEVIA700Core.CYMEVIADevice.EstaConectado ? StatusLANDABEX.DALBELIO_SN : "------");
            // Unlike setStatusValues, the search button here follows the Wi-Fi SSID state reported
            // by the controller.
            bSearchNetwork.IsEnabled = MVC.controladorConexion.InternalConnection.getWifi().EstaConectadoSSID();
        }
        /// <summary>
        /// The flag is reset before the loop starts; the await finishes only when the loop exits.
        /// </summary>
        internal async void StartThreadUpdateWifiStatus()
        {            
            salircicloUpdate = false;
            await Task.Factory.StartNew(ProtectedStartThreadUpdateWifiStatus);
        }
        internal void StopThreadUpdateWifiStatus()
        {
            salircicloUpdate = true;
        }

        internal void ProtectedStartThreadUpdateWifiStatus()
        {
            while (!salircicloUpdate)
            {
                // Blocks the worker thread, not the UI thread, for five seconds, so a stop can
                // take up to five seconds to be noticed.
                Task.Delay(5000).Wait();
                // Rechecks the flag after waking so a stop that arrives during the wait skips the
                // UI call.
                if (!salircicloUpdate)
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Connection info is queried on the main thread through
                        // BeginInvokeOnMainThread.
                        WifiInfo wifiinfo = MVC.controladorConexion.getConnectionInfo();
                    });
                }
            }
        }
    }
}
