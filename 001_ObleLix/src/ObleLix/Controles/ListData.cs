/*
 * Provides Xamarin.Forms list rows and list views for nodes that carry text, detail, image, a
 * layout model number and button state. When a CustomTreeRow receives a node as its binding
 * context, it copies the node's values into its controls and stores itself in the node's row
 * property. It then applies the column layout chosen by the node's model number, so later calls on
 * the node, such as showButton, reach the row. Button clicks travel up through the cell's Parent,
 * cast to CustomTreeViewList, together with the bound node. The ListView subclasses at the end
 * each own an ObservableCollection of a nested Data class, bind a CustomColorImageCell template to
 * Data's formatted properties, and fill the collection through their Add methods.
 */
namespace ObleLix.Controles
{
    using ObleLix.clases;
    using ObleLix.customcontrols;
    using System.Collections.ObjectModel;
    using Xamarin.Forms;

    /// <summary>
    /// Data node for a CustomTreeRow. model selects one of the layouts in
    /// CustomTreeRow.UpdateModelView. row is filled in by the row itself when it binds to this
    /// node, so it stays null until the node is displayed.
    /// </summary>
    public class ListcustomNodeiten : IListNodeCustom
    {
        public string text { get; set; }
        public string detail { get; set; }
        public string image { get; set; }
        public int model { get; set; }
        public int inputAsigned { get; set; }
        public object stringsdata { get; set; }
        public object objectdata { get; set; }
        public string textButton { get; set; }
        public bool buttonEnabled { get; set; }
        public CustomTreeRow row { get; set; }
        public string textsecondDetail { get; set; }
        public ListcustomNodeiten(string _text, string _detail, string _image)
        {
            text = _text;
            detail = _detail;
            image = _image;
        }
        /// <summary>
        /// Starts text, detail and image as empty strings rather than null, so SetEnabled(false) on
        /// a row bound to a node built here does not meet a null Text.
        /// </summary>
        public ListcustomNodeiten()
        {
            text = "";
            detail = "";
            image = "";
        }
        /// <summary>
        /// buttonEnabled is stored even when no row is bound, so a row that binds later picks it up
        /// through UpdateModelView for models 3, 4 and 7. The call is forwarded only once a row has
        /// set itself into row.
        /// </summary>
        internal void showButton(bool show_)
        {
            buttonEnabled = show_;
            if(row != null) row.showButton(show_);
        }
        /// <summary>
        /// Unlike showButton, nothing is stored on the node, so with no bound row the call has no
        /// effect.
        /// </summary>
        internal void showDetails(bool show_)
        {
            if (row != null) row.showDetails(show_);
        }        
    }
    /// <summary>
    /// Base cell whose constructor calls the three virtual build steps in order (grid, controls,
    /// placement) and then shows the grid. Overrides in subclasses therefore run from this
    /// constructor, before the subclass constructor body.
    /// </summary>
    public class CustomRow : ViewCell
    {
        protected Grid grid;
        protected Label text;
        protected Image imagen;
        /// <summary>
        /// Running column counter. addControlsToGrid resets it to 1 and each placement
        /// pre-increments it, so after CustomRow's placement it is 2 and subclasses continue from
        /// there.
        /// </summary>
        protected int indexColImage = 1;
        public CustomRow()
        {
            Height = 22;
            CreateGrid();            
            CreateControls();
            addControlsToGrid();
            View = grid;
        }
        protected virtual void CreateGrid()
        {
            grid = new Grid
            {
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }
        /// <summary>
        /// The image is 17 units scaled by SizeUtils and pinned to the end of its column, so it
        /// sits against the text column that follows it.
        /// </summary>
        protected virtual void CreateControls()
        {
            imagen = new Image
            {
            WidthRequest = clases.Utils.SizeUtils.RequestWidth(17),
            HeightRequest = clases.Utils.SizeUtils.RequestHeight(17),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Aspect = Aspect.AspectFit
            };
            text = new Label
            {
                TextColor = Color.Black,
                FontSize = clases.Utils.FontUtils.getRelativeFontSize(16),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
        }
        /// <summary>
        /// Places the image in column 1 and the text in column 2, leaving column 0 empty. Resetting
        /// the counter first makes a repeated call start again at column 1 instead of continuing
        /// from the last position.
        /// </summary>
        protected virtual void addControlsToGrid()
        {
            indexColImage = 1;
            grid.Children.Add(imagen, indexColImage, 0);
            grid.Children.Add(text, ++indexColImage, 0);
        }
        /// <summary>
        /// Every binding change is routed to OnLocalBindingContext, which subclasses override to
        /// copy the new context into their controls; the base version does nothing.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            OnLocalBindingContext();
        }
        protected virtual void OnLocalBindingContext()
        {
        }
    }
    /// <summary>
    /// Tree row with five columns: 0 is a near-zero spacer, 1 the image, 2 the text, 3 the detail
    /// and 4 the Input button. UpdateModelView and DoubleButtonCustomTreeRow reweight these by
    /// index, so the column order must stay as it is.
    /// </summary>
    public class CustomTreeRow : CustomRow
    {
        protected Label detail;
        protected Button bselect;
        protected IListNodeCustom sitenView;
        /// <summary>
        /// The base constructor has already built a grid and controls through the overrides below.
        /// Repeating the steps here creates a new grid and new controls and replaces View, leaving
        /// the fields pointing at this second set, whose grid holds four children.
        /// </summary>
        public CustomTreeRow()
        {
            Height = 22;
            CreateGrid();
            CreateControls();
            addControlsToGrid();
            View = grid;
        }
        protected override void CreateGrid()
        {
            base.CreateGrid();
            // Star widths are relative. With the weights 0.01, 3, 20, 10 and 0.001, the text
            // column gets 20 of about 33 shares, roughly 60% of the row, and the button column is
            // practically zero until a model or subclass widens it.
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(.01 , GridUnitType.Star)});
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star)});
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.001, GridUnitType.Star)});
        }
        protected override void CreateControls()
        {
            base.CreateControls();
            detail = new Label
            {

                TextColor = Color.Maroon,
                FontSize = clases.Utils.FontUtils.getRelativeFontSize(14),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            // The button starts hidden; showButton or UpdateModelView make it visible. The click
            // handler is attached once to each button created here.
            bselect = new Button
            {
                Text = "Input...",
                TextColor = Color.Maroon,
                FontSize = clases.Utils.FontUtils.getRelativeFontSize(14),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            bselect.Clicked += BselectInput_Clicked;
        }
        /// <summary>
        /// Continues the counter from CustomRow, so detail lands in column 3 and bselect in column
        /// 4.
        /// </summary>
        protected override void addControlsToGrid()
        {
            base.addControlsToGrid();
            grid.Children.Add(detail, ++indexColImage, 0);
            grid.Children.Add(bselect, ++indexColImage, 0);
        }

        /// <summary>
        /// Disabling appends U+0336 after every character, so "AB" becomes four characters.
        /// Enabling restores font and colour and removes the marks, and disabling twice does not add
        /// a second set. A null Text throws when disabling.
        /// </summary>
        internal void SetEnabled(bool _enabled)
        {
            IsEnabled = _enabled;
            if (!IsEnabled)
            {
                text.FontAttributes = FontAttributes.Italic;
                text.TextColor = Color.Gainsboro;
                text.Text = ConvertToStrikethrough(text.Text.Replace("\u0336", ""));
            }
            else
            {
                text.FontAttributes = FontAttributes.Bold;
                text.TextColor = Color.Black;
                text.Text = text.Text?.Replace("\u0336", "");
            }
        }
        /// <summary>
        /// Appends U+0336 after each character by string concatenation. An empty input returns an
        /// empty string, and a null input throws in the foreach.
        /// </summary>
        protected string ConvertToStrikethrough(string stringToChange)
        {
            string temp = "";
            foreach (var c in stringToChange)
                temp += string.Format("{0}\u0336", c);
            return temp;
        }

        /// <summary>
        /// The button and the detail label are alternatives: showing the button hides the detail,
        /// and hiding it shows the detail. The button text is read from the bound node, so a
        /// binding context must already be set; ListcustomNodeiten.showButton only calls this after
        /// that has happened.
        /// </summary>
        internal void showButton(bool show_)
        {
            if (bselect != null)
            {
                bselect.Text = sitenView.textButton;
                bselect.IsVisible = show_;
            }
            detail.IsVisible = !show_;
        }
        /// <summary>
        /// Requires the cell's Parent to be a CustomTreeViewList. It passes the bound node, not the
        /// row, to setFireEventPushButton.
        /// </summary>
        private void BselectInput_Clicked(object sender, System.EventArgs e)
        {
            (this.Parent as CustomTreeViewList).setFireEventPushButton(sitenView);
        }
        /// <summary>
        /// The binding context must implement IListNodeCustom; any other non-null object leaves
        /// sitenView null and the next line throws. row is set before UpdateModelView so that calls
        /// on the node can reach this row. UpdateModelView runs last because it decides the
        /// visibility and font size that the copied values would otherwise keep.
        /// </summary>
        protected override void OnLocalBindingContext()
        {
            if (BindingContext != null)
            {
                sitenView = BindingContext as IListNodeCustom;
                sitenView.row = this;
                this.imagen.Source = sitenView.image;
                this.detail.Text = sitenView.detail;
                this.text.Text = sitenView.text;
                this.bselect.Text = sitenView.textButton;
                this.UpdateModelView(sitenView);
            }
        }
        /// <summary>
        /// Each branch sets only the columns and visibilities it lists; everything else keeps its
        /// earlier value, and a model outside 1 to 7 changes nothing. For example, model 4 with
        /// buttonEnabled false gives column 4 zero stars and hides bselect; with true, the button
        /// column gets 4 of 16.81 shares.
        /// </summary>
        public virtual void UpdateModelView(IListNodeCustom viewIten)
        {
            //viewIten es lo mismo que sitenView
            if (viewIten.model == 1)
            {/*Solo texto*/
                // Shrinks the detail column from 10 stars to 1, giving the text more room, and
                // leaves every visibility as it was.
                grid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
            }
            else if (viewIten.model == 2)
            {/*Solo texto en negritas*/
                // Hides text and button and collapses the text column, so the image and the detail
                // label take the visible space, with a 3-star spacer in front.
                grid.ColumnDefinitions[0].Width = new GridLength(3, GridUnitType.Star);
                grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(0.001, GridUnitType.Star);
                bselect.IsVisible = false;
                text.IsVisible = false;
            }
            else if (viewIten.model == 3)
            {/*Entrada sin Detail*/
                // Column 3 drops to zero and column 4 gets 4 stars. The row shows the image,
                // size-14 text and, when the node enables it, the button in the detail's place.
                grid.ColumnDefinitions[1].Width = new GridLength(.5, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(8, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(4, GridUnitType.Star);
                bselect.IsVisible = sitenView.buttonEnabled;
                text.FontSize = clases.Utils.FontUtils.getRelativeFontSize(14);
                detail.IsVisible = false;
            }
            else if (viewIten.model == 4)
            {/*Entrada centrada con Detail*/
                grid.ColumnDefinitions[0].Width = new GridLength(.01, GridUnitType.Star);
                grid.ColumnDefinitions[1].Width = new GridLength(.8, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(2, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(10, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(sitenView.buttonEnabled ? 4 : 0, GridUnitType.Star);
                bselect.IsVisible = sitenView.buttonEnabled;
            }
            else if (viewIten.model == 5)
            {/*Entrada sin Detail y un poco mas abajo*/
                // Like model 3, but the detail column keeps 4 stars while both detail and button
                // are hidden, and column 4 is not touched.
                grid.ColumnDefinitions[1].Width = new GridLength(.5, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(8, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(4, GridUnitType.Star);
                text.FontSize = clases.Utils.FontUtils.getRelativeFontSize(14);
                bselect.IsVisible = false;
                detail.IsVisible = false;
            }
            else if (viewIten.model == 6)
            {/*Detail y un poco mas abajo y no boton*/
                // The detail is visible and column 4 is forced to zero, so the button takes no
                // space even if buttonEnabled is true.
                grid.ColumnDefinitions[1].Width = new GridLength(.5, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(8, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(4, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Star);
                text.FontSize = clases.Utils.FontUtils.getRelativeFontSize(14);
                bselect.IsVisible = false;
                detail.IsVisible = true;
            }
            else if (viewIten.model == 7)
            {/*Detail y un poco mas abajo != Double manejo del boton*/
                // In this class model 7 squeezes columns 3 and 4 to almost nothing and hides both
                // controls; DoubleButtonCustomTreeRow replaces this branch with its own.
                grid.ColumnDefinitions[1].Width = new GridLength(.5, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(8, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(0.0001, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(0.0001, GridUnitType.Star);
                text.FontSize = clases.Utils.FontUtils.getRelativeFontSize(14);
                bselect.IsVisible = false;
                detail.IsVisible = false;
            }
        }

        /// <summary>
        /// Refreshes the detail text from the bound node before changing visibility, so a detail
        /// changed after binding shows its new value. sitenView must already be set.
        /// </summary>
        internal void showDetails(bool show_)
        {
            if (detail != null)
            {
                detail.Text = sitenView.detail;
                detail.IsVisible = show_;
            }                
        }

        /// <summary>
        /// Applies the same relative size to both labels; the button keeps its own size.
        /// </summary>
        internal void setFontSize(int size_)
        {
            if (detail != null) detail.FontSize = clases.Utils.FontUtils.getRelativeFontSize(size_);
            if(text!= null) text.FontSize = clases.Utils.FontUtils.getRelativeFontSize(size_);
        }
    }
    /// <summary>
    /// Row with a second detail label and a second button in columns 5 and 6. Its constructor body
    /// runs after both base constructors, so it works on the second grid built by CustomTreeRow.
    /// </summary>
    public class DoubleButtonCustomTreeRow : CustomTreeRow
    {
        internal Button bsecondButton;
        internal string textsecondButton;
        internal Label secondDetail;
        public DoubleButtonCustomTreeRow()
        {
            bsecondButton = new Button
            {
                Text = "Asociate...",
                TextColor = Color.Maroon,
                FontSize = clases.Utils.FontUtils.getRelativeFontSize(14),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            secondDetail = new Label
            {
                Text = " ",
                TextColor = Color.Blue,
                FontSize = clases.Utils.FontUtils.getRelativeFontSize(14),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            bsecondButton.Clicked += BsecondButton_Clicked;
            textsecondButton = "Asociate...";
            // The button column is widened from 0.001 to 4 stars, and a sixth and a seventh column
            // are added for secondDetail and bsecondButton.
            grid.ColumnDefinitions[4].Width = new GridLength(4, GridUnitType.Star);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            // After the base constructors the grid holds four children, so positionStart is 5:
            // secondDetail goes in column 5, after bselect, and bsecondButton in column 6. Adding
            // children in the base rows shifts both.
            int positionStart = (grid.Children.Count) + 1;
            grid.Children.Add(secondDetail, positionStart, 0);
            grid.Children.Add(bsecondButton, positionStart + 1, 0);
        }

        /// <summary>
        /// Follows the same path as the first button but calls setFireEventPushButton2, again
        /// requiring a CustomTreeViewList parent.
        /// </summary>
        private void BsecondButton_Clicked(object sender, System.EventArgs e)
        {
            (this.Parent as CustomTreeViewList).setFireEventPushButton2(sitenView);
        }

        /// <summary>
        /// Only model 7 is handled here and base is not called, so any other model leaves the
        /// widths from the constructor untouched. Columns 5 and 6 exist only in this class.
        /// </summary>
        public override void UpdateModelView(IListNodeCustom viewIten)
        {
            //viewIten es lo mismo que sitenView
            if(viewIten.model == 7)
            {/*Detail y un poco mas abajo != Double manejo del boton*/
                grid.ColumnDefinitions[1].Width = new GridLength(.5, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(8, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(4, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(4, GridUnitType.Star);
                grid.ColumnDefinitions[5].Width = new GridLength(4, GridUnitType.Star);
                text.FontSize = clases.Utils.FontUtils.getRelativeFontSize(14);
                // The first button follows the node's buttonEnabled while the second is always
                // shown. Column 6 keeps the 4 stars set in the constructor.
                bselect.IsVisible = sitenView.buttonEnabled;
                bsecondButton.IsVisible = true;
                secondDetail.Text = sitenView.textsecondDetail;
                secondDetail.IsVisible = true;
                detail.IsVisible = true;
            }
        }
    }
    /// <summary>
    /// Row with an image, a text and a switch. It derives from CustomRow, not CustomTreeRow, so it
    /// has no detail, button or model layout.
    /// </summary>
    public class SwitchCustomTreeRow : CustomRow
    {
        internal Switch ctlswitch;
        public SwitchCustomTreeRow()
        {
            // The base constructor has already created the three-column grid and placed imagen and
            // text at columns 1 and 2. This constructor calls Add again for them with columns 0
            // and 1 and puts the switch in column 2.
            ctlswitch = new Switch
            {
                IsToggled = false
            };
            text.FontAttributes = FontAttributes.None;
            grid.Children.Add(imagen, 0, 0);
            grid.Children.Add(text, 1, 0);
            grid.Children.Add(ctlswitch, 2, 0);
            // The switch state is bound to the context's IsON property with the property's default
            // mode, so OnLocalBindingContext does not copy it.
            ctlswitch.SetBinding(Switch.IsToggledProperty, "IsON", BindingMode.Default);
        }
        protected override void CreateGrid()
        {
            base.CreateGrid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });            
        }
        /// <summary>
        /// Expects a CustomList.Listcustomiten; any other non-null context makes item null and the
        /// next line throws. Only the image and the text are copied.
        /// </summary>
        protected override void OnLocalBindingContext()
        {
            if (BindingContext != null)
            {
                var item = BindingContext as CustomList.Listcustomiten;
                this.imagen.Source = item.image;
                this.text.Text = item.text;
            }
        }
    }
    /// <summary>
    /// ListView of networks. lista is its ItemsSource, so Add and Clear update the displayed list
    /// directly.
    /// </summary>
    public class ListaSSID : ListView
    {
        private ObservableCollection<Data> lista;
        /// <summary>
        /// Builds one Data per call with no duplicate check, so adding the same SSID twice shows
        /// two rows.
        /// </summary>
        public new void Add(string _newssid, byte _security)
        {
            Data data = new Data();
            data.SSID = _newssid;
            data.Security = _security;
            // Networks recognised as devices get the dalbelio icon, every other network the wifi
            // icon.
            data.isDALBELIODevice = Connection.IsCYMEVIADevice(data.SSID);
            data.DataImage = data.isDALBELIODevice ? "dalbelio.png" : "wifi.png";
            lista.Add(data);
        }
        public new void Clear()
        {
            lista.Clear();
        }
        public ListaSSID()
        {
            lista = new ObservableCollection<Data>();
            ItemsSource = lista;
            // Each row shows the SSID as its text, the strSecurity wording as its detail and the
            // DataImage file as its image.
            ItemTemplate = new DataTemplate(typeof(CustomColorImageCell));
            ItemTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            ItemTemplate.SetValue(TextCell.DetailColorProperty, Color.Maroon);
            ItemTemplate.SetValue(CustomColorImageCell.SelectedBackgroundColorProperty, Color.LightSteelBlue);
            ItemTemplate.SetBinding(TextCell.TextProperty, "SSID");
            ItemTemplate.SetBinding(TextCell.DetailProperty, "strSecurity");
            ItemTemplate.SetBinding(ImageCell.ImageSourceProperty, "DataImage");
        }

        protected internal class Data
        {
            protected string _ssid;
            protected byte _sec;
            protected string _image;
            protected bool isDALBELIO = false;
            public string SSID
            {
                get { return _ssid; }
                set { _ssid = value; }
            }
            public byte Security
            {
                get { return _sec; }
                set { _sec = value; }
            }
            /// <summary>
            /// s keeps the last text the getter produced. Security 1 gives the WEP text, 2 gives
            /// the WPA text, and any other value returns whatever s last held, starting with the
            /// public text. The setter discards values, so strSecurity changes only through
            /// Security.
            /// </summary>
            private string s = "Public network.";
            public string strSecurity
            {
                get
                {
                    if (_sec == 1)
                    {/*WEP*/ s = "WEP security."; }
                    else if (_sec == 2)
                    {/*WPA2 security*/ s = "WPA/WPA2 security."; }
                    return s;
                }
                set { }
            }
            public string DataImage
            {
                get { return _image; }
                set { _image = value; }
            }
            public bool isDALBELIODevice
            {
                get { return isDALBELIO; }
                set { isDALBELIO = value; }
            }
            public Data()
            {
            }
        }
    }
    /// <summary>
    /// ListView of devices, showing the serial text as the main line and the IP text as the detail.
    /// Its virtual Add also sets ID.
    /// </summary>
    public class ListaCINCODEVICES : ListView
    {
        protected ObservableCollection<Data> lista;
        virtual public void Add(string _newIP, string _serialNumber, string _id)
        {
            Data data = new Data();
            data.IP = _newIP;
            data.SerialNumber = _serialNumber;
            data.DataImage = "dalbelio.png";
            data.ID = _id;
            lista.Add(data);
        }
        public new void Clear()
        {
            lista.Clear();
        }
        public ListaCINCODEVICES()
        {
            lista = new ObservableCollection<Data>();
            ItemsSource = lista;
            ItemTemplate = new DataTemplate(typeof(CustomColorImageCell));
            ItemTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            ItemTemplate.SetValue(TextCell.DetailColorProperty, Color.Blue);
            ItemTemplate.SetValue(CustomColorImageCell.SelectedBackgroundColorProperty, Color.LightSteelBlue);
            ItemTemplate.SetBinding(TextCell.TextProperty, "SerialNumber");
            ItemTemplate.SetBinding(TextCell.DetailProperty, "IP");
            ItemTemplate.SetBinding(ImageCell.ImageSourceProperty, "DataImage");
        }

        protected internal class Data
        {
            protected string _ip;
            protected string _sn;
            protected string _image;
            public string IP
            {
                // IP returns a display string while rawIP returns the stored value. Both setters
                // write the same field, so a value x reads back as "IP address: x" from IP and as
                // x from rawIP.
                get { return "IP address: " + _ip; }
                set { _ip = value; }
            }
            public string rawIP
            {
                get { return _ip; }
                set { _ip = value; }
            }
            public string ID { get; set; }
            /// <summary>
            /// SerialNumber and Device are two display forms of the same _sn field. One is prefixed
            /// by the device name and " Serial number: ", the other by "Device/SN: ", and rawSN
            /// gives the bare value.
            /// </summary>
            public virtual string SerialNumber
            {
                get { return StatusLANDABEX.DEVICE_NAME + " Serial number: " + _sn; }
                set { _sn = value; }
            }
            public virtual string Device
            {
                get { return "Device/SN: " + _sn; }
                set { _sn = value; }
            }
            public string rawSN {
                get { return _sn; }
            }
            public string DataImage
            {
                get { return _image; }
                set { _image = value; }
            }
            public int TypeConn { get; set; }
            /// <summary>
            /// TypeConn 0 means WiFi. Any other value gives "Ethernet(...)" with the raw IP,
            /// without the "IP address: " prefix.
            /// </summary>
            public string STypeConn {
                get
                {
                    if (this.TypeConn == 0) return "WiFi";
                    else return string.Format("Ethernet({0})", _ip);
                }
            }
            public Data()
            {
            }
        }
    }
    /// <summary>
    /// Uses the same Data type but shows Device as the main text and the connection type as the
    /// detail.
    /// </summary>
    public class ListaDALBELIOItems : ListaCINCODEVICES
    {
        /// <summary>
        /// The base constructor has already set a collection and a template; this replaces both, so
        /// lista and ItemsSource refer to the new collection.
        /// </summary>
        public ListaDALBELIOItems() :
            base()
        {
            lista = new ObservableCollection<Data>();
            ItemsSource = lista;
            ItemTemplate = new DataTemplate(typeof(CustomColorImageCell));
            ItemTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            ItemTemplate.SetValue(TextCell.DetailColorProperty, Color.Blue);
            ItemTemplate.SetValue(CustomColorImageCell.SelectedBackgroundColorProperty, Color.LightSteelBlue);
            ItemTemplate.SetBinding(TextCell.TextProperty, "Device");
            ItemTemplate.SetBinding(TextCell.DetailProperty, "STypeConn");
            ItemTemplate.SetBinding(ImageCell.ImageSourceProperty, "DataImage");
        }
        /// <summary>
        /// The third argument is the connection type, and ID is not set. Because the signature
        /// differs from the base Add, a call with a string third argument still reaches the base
        /// method.
        /// </summary>
        new public void Add(string _newIP, string _serialNumber, int typeconn)
        {
            Data data = new Data();
            data.IP = _newIP;
            data.SerialNumber = _serialNumber;
            data.TypeConn = typeconn;
            data.DataImage = "dalbelio.png";
            lista.Add(data);
        }

        /// <summary>
        /// Removes the item through ObservableCollection.Remove and returns false when it is not in
        /// the list; on success the view drops the row.
        /// </summary>
        internal bool remove(Data _data)
        {
            return lista.Remove(_data);
        }
    }
}
