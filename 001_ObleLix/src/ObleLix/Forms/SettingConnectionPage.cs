/*
 * Builds a settings form from three captioned row types, each a horizontal stack of a 160-wide
 * label and one input: free text, an on/off switch, or a choice by index. The page stacks nine
 * such rows and a Get/Send button pair in a scroll view, and exposes the rows as fields for other
 * code to read and fill. Before the exchange, InitPortComm starts the command handler off the
 * calling thread, but only while the device reports a connection.
 */
using System.Net;
using System.Threading.Tasks;
using ObleLix.Controles;
using Seltetec.Componentes;
using Xamarin.Forms;

namespace ObleLix.Forms
{
    /// <summary>
    /// An entry with its caption; IsValidValue says whether the text is an IPv4 address.
    /// </summary>
    public class TextValue : StackLayout
    {
        Entry entry;

        public TextValue(string _caption)
        {
            Orientation = StackOrientation.Horizontal;
            entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            Children.Add(new Label { Text = _caption, WidthRequest = 160, VerticalOptions = LayoutOptions.Center });
            Children.Add(entry);
        }

        public string getValue()
        {
            // Entry.Text is null until it is set or typed; mapping null to an empty string lets
            // IsValidValue split the text without a null check.
            return entry.Text ?? string.Empty;
        }

        public void setValue(string _value)
        {
            entry.Text = _value;
        }

        public bool IsValidValue
        {
            get
            {
                IPAddress ip;
                return getValue().Split('.').Length == 4 && IPAddress.TryParse(getValue(), out ip);
            }
        }
    }

    /// <summary>
    /// A switch with its caption.
    /// </summary>
    public class CheckValue : StackLayout
    {
        Switch sw;

        public CheckValue(string _caption)
        {
            Orientation = StackOrientation.Horizontal;
            sw = new Switch();
            Children.Add(new Label { Text = _caption, WidthRequest = 160, VerticalOptions = LayoutOptions.Center });
            Children.Add(sw);
        }

        public bool getValue()
        {
            return sw.IsToggled;
        }

        public void setValue(bool _value)
        {
            sw.IsToggled = _value;
        }
    }

    /// <summary>
    /// A picker with its caption; the value is the index of the chosen option.
    /// </summary>
    public class SelectorValue : StackLayout
    {
        Picker picker;

        public SelectorValue(string _caption, params string[] _options)
        {
            Orientation = StackOrientation.Horizontal;
            picker = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand };
            foreach (string o in _options)
                picker.Items.Add(o);
            // Starts on the first option, so getValue returns 0 before any choice; for the adapter
            // row 0 is Wi-Fi and 1 Ethernet, and for the security row 0 is Open.
            picker.SelectedIndex = 0;
            Children.Add(new Label { Text = _caption, WidthRequest = 160, VerticalOptions = LayoutOptions.Center });
            Children.Add(picker);
        }

        public int getValue()
        {
            return picker.SelectedIndex;
        }

        public void setValue(int _value)
        {
            picker.SelectedIndex = _value;
        }
    }

    /// <summary>
    /// The instrument's network settings (adapter, addresses, DHCP, and for Wi-Fi the network to
    /// join): Get reads them from the instrument, Send writes them.
    /// </summary>
    public class SettingConnectionPage : FormCloseBase
    {
        /// <summary>
        /// All these fields stay null until AddControls2Grid creates them.
        /// </summary>
        internal SELLEZOButton bsend;
        internal SELLEZOButton bget;
        internal SelectorValue selectorAdaptador;
        internal SelectorValue selectorSecurity;
        internal TextValue IPAddress;
        internal TextValue NetMask;
        internal TextValue Gateway;
        internal TextValue DNS;
        internal CheckValue DHCP;
        internal TextValue SSID2connect;
        internal TextValue Password;

        /// <summary>
        /// Reads the switch each time, so it reflects the current toggle rather than a stored copy.
        /// </summary>
        internal bool isDhcpSelected { get { return DHCP.getValue(); } }

        protected override void AddControls2Grid()
        {
            selectorAdaptador = new SelectorValue("Adapter:", "Wi-Fi", "Ethernet");
            IPAddress = new TextValue("IP address:");
            NetMask = new TextValue("Net mask:");
            Gateway = new TextValue("Gateway:");
            DNS = new TextValue("DNS:");
            DHCP = new CheckValue("DHCP:");
            SSID2connect = new TextValue("SSID:");
            Password = new TextValue("Password:");
            selectorSecurity = new SelectorValue("Security:", "Open", "WEP", "WPA/WPA2");
            bget = SELLEZOButton.Factory("Get", 18, idBig: false);
            bsend = SELLEZOButton.Factory("Send", 18, idBig: false);

            // Rows are added in display order, top to bottom; the ScrollView keeps all nine rows
            // and the buttons reachable when the grid cell is shorter than the stack.
            StackLayout sl = new StackLayout { Orientation = StackOrientation.Vertical };
            sl.Children.Add(selectorAdaptador);
            sl.Children.Add(IPAddress);
            sl.Children.Add(NetMask);
            sl.Children.Add(Gateway);
            sl.Children.Add(DNS);
            sl.Children.Add(DHCP);
            sl.Children.Add(SSID2connect);
            sl.Children.Add(Password);
            sl.Children.Add(selectorSecurity);
            StackLayout botones = new StackLayout { Orientation = StackOrientation.Horizontal };
            botones.Children.Add(bget);
            botones.Children.Add(bsend);
            sl.Children.Add(botones);
            grid.Children.Add(new ScrollView { Content = sl }, 0, 0);
        }

        /// <summary>
        /// Opens the data pipe of the settings exchange; without an instrument connection there is
        /// nothing to open.
        /// </summary>
        internal Task<bool> InitPortComm()
        {
            if (!CYMEVIA700Core.CYMEVIADevice.EstaConectado)
                return Task.FromResult(false);
            // Task.Run runs Start on a worker thread and yields its bool result; when the
            // connection flag is false, the already completed false task starts nothing.
            return Task.Run(() => MVC.controladorConexion.controladorSettingTCP.gestorCommandos.Start());
        }
    }
}
