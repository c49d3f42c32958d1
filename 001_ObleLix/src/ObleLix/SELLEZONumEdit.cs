/*
 * A framed numeric editor shows a double, formatted by a mask, as one coloured span per character.
 * While the control is active, one digit position is highlighted as a cursor, and increments are
 * sized by that digit's place value. Every value change goes through SetValor, which clamps the
 * value to [MIN_VALUE, MAX_VALUE], reformats cadena with the mask in en-US culture and calls
 * UpdateString to rebuild the spans and background. The static list ListaNumEditVisibles is filled
 * by FindAll from a layout tree and ordered by Indexer. FindNext and FindPrevious then pass the
 * active state around that list cyclically. Aumentar and Disminuir report the new value through
 * FireEventEncoder, and setDisabled and setReadOnly recolour the control and block activation.
 */
using ObleLix.clases.Utils;
using ObleLix.clases.interfaces;
using ObleLix.controles.InterfacesControls;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ObleLix
{
    public class SELLEZONumEdit : Frame, ObleLix.controles.InterfacesControls.IEncoder
    {
        public void setAlarmColor(Color _color)
        {
            FondoAlarma = _color;
        }

        public const int CTRLFASEHARM = 3;
        public const int CTRLLEVELHARM = 2;
        public const int CTRLFASE = 1;
        public const int CTRLLEVEL = 0;
        /// <summary>
        /// Bounds that SetValor clamps into; MAX_VALUE starts at 300 and MIN_VALUE at the field
        /// default 0.
        /// </summary>
        protected double MAX_VALUE = 300, MIN_VALUE;
        /// <summary>
        /// MAX_SIZE is the mask length without the leading '#', and POS_POINT is the index of '.'
        /// in it; both defaults match the default mask "000.000" (7 characters, point at 3).
        /// </summary>
        protected int MAX_SIZE = 7;
        protected int POS_POINT = 3;
        /// <summary>
        /// Current value, always stored after clamping.
        /// </summary>
        protected double valor;
        private bool activo;
        /// <summary>
        /// Cursor position, counted over cadena's characters excluding any '-'; the '.' counts, so
        /// it lines up with POS_POINT.
        /// </summary>
        private short indiceActivo;
        protected string unidad = " ";
        /// <summary>
        /// Formatted text that UpdateString renders character by character.
        /// </summary>
        protected string cadena = "000.000";
        private FormattedString formattedString = new FormattedString();

        private Color FondoActivo = Color.Orange,
            FondoEditable = Color.LightGreen,
            FondoAlarma = Color.Red,
            FondoNormal = Color.WhiteSmoke,
            TextoNormal = Color.Black,
            TextoActivo = Color.White;
        /// <summary>
        /// Format string for double.ToString; the zeros force padding, so 3.5 becomes "003.500".
        /// </summary>
        private string mask = "#000.000";
        /// <summary>
        /// Scratch counter reset and advanced by UpdateString for each non-sign character.
        /// </summary>
        private int contador;
        private ISelectable selectableParent;
        protected bool activeAllowed = true;
        private int tipo;
        /// <summary>
        /// Recursively walks parent's children, descending into nested Layouts and into
        /// ContentViews whose Content is a Layout. Controls with Indexer -1 are appended in
        /// discovery order. Others are inserted before the first entry with a greater Indexer, so
        /// indexed controls stay ascending and equal Indexers keep discovery order. The list is
        /// never cleared here, so scanning the same tree twice adds each control twice.
        /// </summary>
        static public void FindAll(Layout parent)
        {
            foreach (View v in parent.Children)
            {
                if (v is ObleLix.controles.InterfacesControls.IEncoder)
                {
                    ObleLix.controles.InterfacesControls.IEncoder enc = (ObleLix.controles.InterfacesControls.IEncoder)v as ObleLix.controles.InterfacesControls.IEncoder;
                    if (enc.Indexer == -1)
                    {
                        ListaNumEditVisibles.Add((ObleLix.controles.InterfacesControls.IEncoder)v);
                    }
                    else
                    {
                        // Example: with indexed entries [1, 3] and enc.Indexer 2, pos is 1 and the
                        // list becomes [1, 2, 3]; with no greater entry, pos is -1 and enc is
                        // appended.
                        int pos = ListaNumEditVisibles.FindIndex(e => e.Indexer > enc.Indexer);
                        if (pos == -1) ListaNumEditVisibles.Add(enc);
                        else ListaNumEditVisibles.Insert(pos, enc);
                    }
                }
                else if (v is Layout)
                {
                    FindAll((Layout)v);
                }
                else if (v is ContentView && ((ContentView)v).Content is Layout)
                {
                    FindAll((Layout)((ContentView)v).Content);
                }
            }
        }
        /// <summary>
        /// Scans forward for the active control among those that are visible, enabled and allow
        /// activation, then activates the next such control through setActivoFromWheel. The old one
        /// is not cleared here. Returns false when no eligible active control exists. Example: [A
        /// active, B hidden, C] activates C. If A is the only eligible control, the scan wraps
        /// around and breaks when it meets A again.
        /// </summary>
        static public bool FindNext()
        {
            bool hasActivo = false;
            for (int i = 0; i < ListaNumEditVisibles.Count; i++)
            {
                ObleLix.controles.InterfacesControls.IEncoder ee = ListaNumEditVisibles[i];
                // These casts require every entry in the list to be a SELLEZONumEdit; any other
                // IEncoder throws InvalidCastException.
                bool vble = ((SELLEZONumEdit)ee).IsVisible;
                bool enc = ((SELLEZONumEdit)ee).IsEnabled;
                bool act = ((SELLEZONumEdit)ee).ActiveAllowed;
                if (vble && enc && act)
                {
                    if (ee.Activo && ((SELLEZONumEdit)ee).ActiveAllowed)
                    {
                        if (hasActivo) break;
                        else hasActivo = true;
                    }
                    else if (hasActivo)
                    {
                        ee.setActivoFromWheel(true);
                        break;
                    }
                }
                // After the active control is found, reaching the end restarts the scan at index 0
                // (the loop increment turns -1 into 0).
                if (hasActivo && i == ListaNumEditVisibles.Count - 1)
                {
                    i = -1;
                    hasActivo = true;
                }
            }
            return hasActivo;
        }
        public static System.Collections.Generic.List<ObleLix.controles.InterfacesControls.IEncoder> ListaNumEditVisibles = new System.Collections.Generic.List<ObleLix.controles.InterfacesControls.IEncoder>();
        /// <summary>
        /// Mirror of FindNext that walks backward and activates the previous eligible control. The
        /// wrap sets i to Count, so the loop decrement resumes at the last entry.
        /// </summary>
        static public bool FindPrevious()
        {
            bool hasActivo = false;
            for (int i = ListaNumEditVisibles.Count - 1; i >= 0; i--)
            {
                ObleLix.controles.InterfacesControls.IEncoder ee = ListaNumEditVisibles[i];
                bool vble = ((SELLEZONumEdit)ee).IsVisible;
                bool enc = ((SELLEZONumEdit)ee).IsEnabled;
                bool act = ((SELLEZONumEdit)ee).ActiveAllowed;
                if (vble && enc && act)
                {
                    if (ee.Activo)
                    {
                        if (hasActivo) break;
                        else hasActivo = true;
                    }
                    else if (hasActivo)
                    {
                        ee.setActivoFromWheel(true);
                        break;
                    }
                }
                if (hasActivo && i == 0)
                {
                    i = ListaNumEditVisibles.Count;
                    hasActivo = true;
                }
            }
            return hasActivo;
        }
        /// <summary>
        /// -1, set by the constructor, marks a control as unordered for FindAll.
        /// </summary>
        public int Indexer { get; set; }
        public event ObleLix.controles.InterfacesControls.EventEncoder FireEventEncoder;
        public bool IsEventEncoderAsigned
        {
            get
            {
                return FireEventEncoder != null;
            }
        }
        ObleLix.customcontrols.SELLEZOLabel _label;
        ObleLix.customcontrols.SELLEZOLabel _unidad;
        /// <summary>
        /// Read view of indiceActivo used by incremento; both getter branches return the same
        /// field, and assignments are discarded.
        /// </summary>
        short IndiceActivo
        {
            get
            {
                if (cadena.Contains("-"))
                    return indiceActivo;
                else
                    return indiceActivo;
            }
            set
            {
            }
        }
        public ObleLix.customcontrols.SELLEZOLabel getLabel()
        { return _label; }
        public ObleLix.customcontrols.SELLEZOLabel getLabelunit()
        { return _unidad; }
        Grid grid;
        bool añadirsigno;
        /// <summary>
        /// Builds the digit label and the unit label into a two-column star grid, weighted 7 to
        /// 1.2. Clicks and increment/decrement events from both labels are routed to one handler;
        /// only the digit label handles long press. UpdateString renders the default "000.000"
        /// before the grid becomes Content.
        /// </summary>
        public SELLEZONumEdit()
        {
            _label = new ObleLix.customcontrols.SELLEZOLabel();
            _label.FireSELLEZOEvent += _label_FireSELLEZOEvent;
            _label.FireLongPress += _label_FireLongPress;
            _label.WorkingMode = ObleLix.customcontrols.SELLEZOLabel.MODE.NUMEDIT;
            _unidad = new ObleLix.customcontrols.SELLEZOLabel() { Text = "V", TextColor = Color.Maroon, HorizontalOptions = LayoutOptions.Start };
            _unidad.FireSELLEZOEvent += _label_FireSELLEZOEvent;

            HasShadow = true;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            Padding = 0;
            Margin = 0;
            WidthRequest = SizeUtils.RequestWidth(140);
            HeightRequest = SizeUtils.RequestHeight(40);
            _label.FontSize = FontUtils.getRelativeFontSize(16);
            _label.Margin = 0;
            _label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center;
            _label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
            _unidad.FontSize = FontUtils.getRelativeFontSize(16);
            _unidad.Margin = 0;
            _unidad.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start;
            _unidad.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;

            grid = new Grid
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Padding = 0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) });
            grid.Children.Add(_label, 0, 0);
            grid.Children.Add(_unidad, 1, 0);

            UpdateString();

            Content = grid;
            Indexer = -1;
        }
        /// <summary>
        /// Replaces both star weights; both columns must already exist, which the constructor
        /// ensures.
        /// </summary>
        public void setColumnsWeights(double left, double right)
        {
            grid.ColumnDefinitions[0].Width = new GridLength(left, GridUnitType.Star);
            grid.ColumnDefinitions[1].Width = new GridLength(right, GridUnitType.Star);
        }
        public void setSelectable(ISelectable _selectable)
        {
            selectableParent = _selectable;
        }
        public ISelectable getSelectable()
        {
            return selectableParent;
        }
        public bool IsSelectable()
        { return selectableParent != null; }
        /// <summary>
        /// Click activates the control; INCR and DEC move the cursor, not the value.
        /// </summary>
        private void _label_FireSELLEZOEvent(int _eventnumber)
        {
            switch (_eventnumber)
            {
                case ObleLix.customcontrols.SELLEZOLabel.CLICKED:
                    OnlabelClicked();
                    break;
                case ObleLix.customcontrols.SELLEZOLabel.INCR:
                    IncrActivo();
                    break;
                case ObleLix.customcontrols.SELLEZOLabel.DEC:
                    DecrActivo();
                    break;
            }
        }
        /// <summary>
        /// A long press clears the encoder's active control and hands this control to
        /// SELLEZOKeyboard for entry.
        /// </summary>
        private void _label_FireLongPress(int _eventnumber)
        {
            if (_eventnumber == ObleLix.customcontrols.SELLEZOLabel.CLICKED)
            {
                ObleLix.controles.InterfacesControls.SELLEZOEncoder.SetActiveControlToNull();
                SELLEZOKeyboard.SetEditable(this);
            }
        }
        /// <summary>
        /// Value and Valor are the same property; both setters go through SetValor and are ignored
        /// while disabled.
        /// </summary>
        public double Value { get { return valor; } set { SetValor(value); } }
        public double Valor { get { return valor; } set { SetValor(value); } }
        public int Tipo
        {
            get { return tipo; }
            set
            {
                // Ignored while the control is disabled.
                if (!IsEnabled) return;
                tipo = value;
            }
        }
        protected void OnlabelClicked()
        {
            if (!Activo)
                Activo = true;
        }
        /// <summary>
        /// Ignored while disabled; otherwise the current value is re-clamped and redrawn against
        /// the new bound.
        /// </summary>
        public double MaxValue
        {
            get { return MAX_VALUE; }
            set
            {
                if (!IsEnabled) return;
                MAX_VALUE = value;
                SetValor(valor);
            }
        }
        /// <summary>
        /// Changes the bound even when disabled, but the SetValor call then returns early, so the
        /// current value is not re-clamped until the control is enabled again.
        /// </summary>
        public double MaxValueWithoutCheckEnabled
        {
            get { return MAX_VALUE; }
            set
            {
                MAX_VALUE = value;
                SetValor(valor);
            }
        }
        public double MinValue
        {
            get { return MIN_VALUE; }
            set
            {
                if (!IsEnabled) return;
                MIN_VALUE = value;
                SetValor(valor);
            }
        }
        public double MinValueWithoutCheckEnabled
        {
            get { return MIN_VALUE; }
            set
            {
                MIN_VALUE = value;
                SetValor(valor);
            }
        }
        public double getValue() { return valor; }
        /// <summary>
        /// Prefixes '#' and recomputes the cursor limits. Example: "000.000" gives POS_POINT 3 and
        /// MAX_SIZE 7. "0000" has no point, so POS_POINT becomes 4 (= MAX_SIZE), and every position
        /// is an integer digit.
        /// </summary>
        public string Mask
        {
            set
            {
                if (!IsEnabled) return;
                mask = "#" + value;
                POS_POINT = value.IndexOf(".");
                MAX_SIZE = value.Length;
                if (POS_POINT == -1) POS_POINT = MAX_SIZE;
                SetValor(valor);
            }
        }

        internal void setSigno(bool _añadirsigno)
        {
            if (!IsEnabled) return;
            añadirsigno = _añadirsigno;
        }

        /// <summary>
        /// Sets the value through the unchecked path after checking enabled state itself, then
        /// notifies listeners with the clamped value.
        /// </summary>
        public void setEditableValor(double _value)
        {
            if (!IsEnabled) return;
            SetValorWithoutCheckEnabled(_value);
            FireEventEncoder?.Invoke(valor);
        }
        /// <summary>
        /// Example: with bounds 0 to 999.999, input 1200 clamps to 999.999 and shows "999.999".
        /// Input 3.5 with mask "#000.000" shows "003.500".
        /// </summary>
        internal void SetValor(double _value)
        {
            if (!IsEnabled) return;
            valor = _value;
            if (valor > MAX_VALUE) valor = MAX_VALUE;
            else if (valor < MIN_VALUE) valor = MIN_VALUE;
            cadena = string.Format(valor.ToString(mask, new CultureInfo("en-US")));
            UpdateString();
        }
        /// <summary>
        /// Same clamping and formatting as SetValor, but it also runs while the control is
        /// disabled.
        /// </summary>
        internal void SetValorWithoutCheckEnabled(double _value)
        {
            valor = _value;
            if (valor > MAX_VALUE) valor = MAX_VALUE;
            else if (valor < MIN_VALUE) valor = MIN_VALUE;
            cadena = string.Format(valor.ToString(mask, new CultureInfo("en-US")));
            UpdateString();
        }
        /// <summary>
        /// Moves the cursor one position right, skipping the decimal point. Example with POS_POINT
        /// 3: index 2 becomes 4. At the last position the index is clamped to MAX_SIZE - 1 and the
        /// method returns without redrawing.
        /// </summary>
        public void IncrActivo()
        {
            if (!IsEnabled) return;
            indiceActivo = (short)(indiceActivo + 1);
            if (indiceActivo == POS_POINT)
            {
                indiceActivo = (short)(indiceActivo + 1);
            }
            if (indiceActivo >= MAX_SIZE)
            {
                indiceActivo = (short)(MAX_SIZE - 1);
                return;
            }
            UpdateString();
        }
        /// <summary>
        /// 1 when the text carries a minus sign, otherwise 0.
        /// </summary>
        private short getMinimoIndice()
        {
            return cadena.Contains("-") ? ((short)1) : ((short)0);
        }
        /// <summary>
        /// Moves the cursor one position left, skipping the point unless it sits at index 0, and
        /// stops at 0 without redrawing.
        /// </summary>
        public void DecrActivo()
        {
            if (!IsEnabled) return;
            indiceActivo = (short)(indiceActivo - 1);
            if (indiceActivo == POS_POINT && indiceActivo > 0)
            {
                indiceActivo = (short)(indiceActivo - 1);
            }
            if (indiceActivo < 0)
            {
                indiceActivo = 0;
                return;
            }
            UpdateString();
        }
        /// <summary>
        /// Place value of the cursor digit. With POS_POINT 3: index 0 gives 100, index 2 gives 1,
        /// index 4 gives 0.1 and index 6 gives 0.001; the point position itself gives 0.
        /// </summary>
        public double incremento()
        {
            if (IndiceActivo < POS_POINT)
            {
                return Math.Pow(10, (POS_POINT - 1 - IndiceActivo));
            }
            else if (IndiceActivo > POS_POINT)
            {
                return Math.Pow(0.1, (IndiceActivo - POS_POINT));
            }
            return 0;
        }
        /// <summary>
        /// Same place value scaled by _incr; for example, _incr 5 at index 4 gives 0.5.
        /// </summary>
        protected double incremento(double _incr)
        {
            if (IndiceActivo < POS_POINT)
            {
                return _incr * Math.Pow(10, (POS_POINT - 1 - IndiceActivo));
            }
            else if (IndiceActivo > POS_POINT)
            {
                return _incr * Math.Pow(0.1, (IndiceActivo - POS_POINT));
            }
            return 0;
        }
        /// <summary>
        /// Adds the cursor digit's place value, clamps and notifies. Example: value 5 with cursor
        /// at index 1 (mask 000.000) becomes 15. A zero step, with the cursor on the point, changes
        /// nothing and fires no event. The event also fires when clamping leaves the value
        /// unchanged.
        /// </summary>
        public void Aumentar()
        {
            if (!IsEnabled) return;
            double incrementar = incremento();
            if (incrementar != 0)
            {
                incrementar += valor;
                SetValor(incrementar);
                FireEventEncoder?.Invoke(valor);
            }
        }
        /// <summary>
        /// Adds an explicit step instead of the place value; 0 is a no-op without event.
        /// </summary>
        public void Aumentar(double _incremento)
        {
            if (!IsEnabled) return;
            double incrementar = _incremento;
            if (incrementar != 0)
            {
                incrementar += valor;
                SetValor(incrementar);
                FireEventEncoder?.Invoke(valor);
            }
        }
        /// <summary>
        /// Subtracts the cursor digit's place value; the result is clamped at MIN_VALUE, so 0.5
        /// minus 1 with minimum 0 ends at 0.
        /// </summary>
        public void Disminuir()
        {
            if (!IsEnabled) return;
            double incrementar = incremento();
            if (incrementar != 0)
            {
                incrementar = valor - incrementar;
                SetValor(incrementar);
                FireEventEncoder?.Invoke(valor);
            }
        }
        /// <summary>
        /// Subtracts an explicit step; 0 is a no-op without event.
        /// </summary>
        public void Disminuir(double _increment)
        {
            if (!IsEnabled) return;
            double incrementar = _increment;
            if (incrementar != 0)
            {
                incrementar = valor - incrementar;
                SetValor(incrementar);
                FireEventEncoder?.Invoke(valor);
            }
        }
        /// <summary>
        /// Redraws on every set; FindNext and FindPrevious skip controls where this is false.
        /// </summary>
        public bool ActiveAllowed
        {
            get { return activeAllowed; }
            set { activeAllowed = value; UpdateString(); }
        }
        /// <summary>
        /// Changes are ignored while activation is not allowed. Only a change to true registers the
        /// field with SELLEZOEncoder.
        /// </summary>
        public bool Activo
        {
            get { return activo; }
            set
            {
                if (activo != value)
                {
                    if (activeAllowed)
                    {
                        activo = value;
                        UpdateString();
                        // Deactivation only redraws; SELLEZOEncoder is not called.
                        if (activo)
                            SELLEZOEncoder.SetActive(this);
                    }
                }
            }
        }
        private bool editable;
        /// <summary>
        /// Changes are ignored while activation is not allowed; only a change to true registers the
        /// control with SELLEZOEncoder.SetEditable.
        /// </summary>
        public bool Editable
        {
            get { return editable; }
            set
            {
                if (editable != value)
                {
                    if (activeAllowed)
                    {
                        editable = value;
                        UpdateString();
                        if (editable)
                            SELLEZOEncoder.SetEditable(this);
                    }
                }
            }
        }
        protected bool isAlarmActive;
        /// <summary>
        /// When true, the alarm background outranks the active and editable colours in
        /// UpdateString.
        /// </summary>
        public bool IsAlarmActive
        {
            set
            {
                isAlarmActive = value;
                UpdateString();
            }
            get { return isAlarmActive; }
        }
        /// <summary>
        /// Changes activo under the same gate as Activo, but does not redraw or register with
        /// SELLEZOEncoder.
        /// </summary>
        public void set(bool _activo)
        {
            if (activo != _activo)
            {
                if (activeAllowed)
                {
                    activo = _activo;
                }
            }
        }
        /// <summary>
        /// Unlike Activo, this applies even when the state is unchanged, always redraws, and
        /// registers through SetActiveFromWheel; FindNext and FindPrevious use it.
        /// </summary>
        public void setActivoFromWheel(bool _activo)
        {
            if (activeAllowed)
            {
                activo = _activo;
                UpdateString();
                if (activo)
                    SELLEZOEncoder.SetActiveFromWheel(this);
            }
        }
        /// <summary>
        /// Sets the unit label text in bold.
        /// </summary>
        public void setUnidad(string _sunidad)
        {
            unidad = _sunidad;
            _unidad.Text = unidad;
            _unidad.FontAttributes = FontAttributes.Bold;
            UpdateString();
        }
        /// <summary>
        /// Takes effect on the next UpdateString.
        /// </summary>
        public void setNormalBackColor(Color _backColor)
        {
            FondoNormal = _backColor;
        }
        public void setNormalTextColor(Color _textColor)
        {
            TextoNormal = _textColor;
        }
        /// <summary>
        /// The setter stores text without redrawing and without changing valor.
        /// </summary>
        public string Cadena
        {
            get { return cadena; }
            set { cadena = value; }
        }

        /// <summary>
        /// Background priority is alarm, then active, then editable, then normal. Each character
        /// becomes a span. While active, the span whose non-sign position equals indiceActivo gets
        /// the active text colour. Example: with "-003.500" and cursor 0, the first '0' is
        /// highlighted, not the '-'.
        /// </summary>
        internal void UpdateString()
        {
            contador = 0;
            BackgroundColor = IsAlarmActive ? FondoAlarma :
                Activo ? FondoActivo :
                Editable ? FondoEditable :
                FondoNormal;
            formattedString.Spans.Clear();
            bool esSigno = false;
            foreach (char cc in Cadena)
            {
                esSigno = (cc == (char)'-');
                formattedString.Spans.Add(
                    new Span
                    {
                        Text = Convert.ToString(cc),
                        ForegroundColor = Activo ? (!esSigno && contador == indiceActivo ? TextoActivo : TextoNormal) : TextoNormal
                    });
                if (!esSigno) contador++;
            }
            _label.FormattedText = formattedString;
        }
        /// <summary>
        /// Applies the mask first and then fixed bounds 0 to 999.999, whatever the mask's width.
        /// Each setter re-clamps the current value. These setters rely on the new control being
        /// enabled.
        /// </summary>
        public static SELLEZONumEdit Factory(string _mask, int _fontsize, Color _fg)
        {
            SELLEZONumEdit Newsc = new SELLEZONumEdit()
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Newsc.TextoNormal = _fg;
            Newsc.Mask = _mask;
            Newsc.MaxValue = 999.999;
            Newsc.MinValue = 0;
            Newsc.getLabel().FontSize = FontUtils.getRelativeFontSize(_fontsize);
            Newsc.getLabelunit().FontSize = FontUtils.getRelativeFontSize(_fontsize - 2);
            Newsc.getLabel().TextColor = _fg;
            Newsc._fg_backup = _fg;
            Newsc.getLabel().FontAttributes = FontAttributes.Bold;
            Newsc.UpdateString();
            return Newsc;
        }
        /// <summary>
        /// Same as the base factory, plus a bold unit text.
        /// </summary>
        public static SELLEZONumEdit Factory(string _mask, string _unit, int _fontsize, Color _fg)
        {
            SELLEZONumEdit Newsc = Factory(_mask, _fontsize, _fg);
            Newsc.setUnidad(_unit);
            Newsc.UpdateString();
            return Newsc;
        }

        /// <summary>
        /// Also sizes the unit label separately from the digit font.
        /// </summary>
        public static SELLEZONumEdit Factory(string _mask, string _unit, int _fontsize, int _fontsizeUnit, Color _fg)
        {
            SELLEZONumEdit Newsc = Factory(_mask, _unit, _fontsize, _fg);
            Newsc.getLabelunit().FontSize = FontUtils.getRelativeFontSize(_fontsizeUnit);
            Newsc.UpdateString();
            return Newsc;
        }
        /// <summary>
        /// Also sets the digit-to-unit column weights.
        /// </summary>
        public static SELLEZONumEdit Factory(string _mask, string _unit, int _fontsize, int _fontsizeUnit, Color _fg, int left_, int right_)
        {
            SELLEZONumEdit Newsc = Factory(_mask, _unit, _fontsize, _fg);
            Newsc.getLabelunit().FontSize = FontUtils.getRelativeFontSize(_fontsizeUnit);
            Newsc.setColumnsWeights(left_, right_);
            Newsc.UpdateString();
            return Newsc;
        }

        /// <summary>
        /// Disabling shows yellow text on dim grey and blocks activation and value setters.
        /// Re-enabling restores fixed black on WhiteSmoke, not the factory colour. Only
        /// SetValorWithoutCheckEnabled and the WithoutCheckEnabled bounds still change the value
        /// while disabled.
        /// </summary>
        internal void setDisabled(bool value)
        {
            if (value) _fg_backup = TextoNormal;
            TextoNormal = value ? Color.Yellow : Color.Black;
            FondoNormal = value ? Color.DimGray : Color.WhiteSmoke;
            _unidad.TextColor = !value ? Color.Maroon : Color.Salmon;
            _label.IsEnabled = !value;
            _unidad.IsEnabled = !value;
            IsEnabled = !value;
            activeAllowed = !value;
            UpdateString();
        }

        /// <summary>
        /// Looks like the disabled state but leaves IsEnabled true, so the value can still be set
        /// in code. Label events are blocked and activation is refused.
        /// </summary>
        internal void setReadOnly(bool value)
        {
            if (value) _fg_backup = TextoNormal;
            TextoNormal = value ? Color.Yellow : Color.Black;
            FondoNormal = value ? Color.DimGray : Color.WhiteSmoke;
            _unidad.TextColor = !value ? Color.Maroon : Color.Salmon;
            _label.IsEnabled = !value;
            _unidad.IsEnabled = !value;
            activeAllowed = !value;
            _label.IsSELLEZOEventBlocked = value;
            _unidad.IsSELLEZOEventBlocked = value;
            UpdateString();
        }

        private Color _fg_backup = Color.Black;
    }
}
