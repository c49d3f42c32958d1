/*
 * Lays out three editors side by side in one grid row: a labelled, read-only numeric row with unit
 * kV, a segmented choice, and a numeric field with unit Hz. The constructor builds the columns,
 * creates the three controls and places them in columns 0, 1 and 2. After that, the setters ending
 * in f1, f2 and f3 send values, limits, units and options to the matching control, while ReadOnly,
 * setLabelSize and setColumnsWeights change several controls or columns together.
 */
using ObleLix.clases.Utils;
using ObleLix.CustomControl;
using static ObleLix.MVC;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LANDABEX.CustomControls
{
    public class MultipleRowControls : Grid
    {
        /// <summary>
        /// Column 0 control; the label sits on this wrapper, while value, unit and limits live on
        /// its inner numeric editor reached by getControl.
        /// </summary>
        internal NumEditRowControl fila1;
        internal SegmentControl fila2;
        internal ObleLix.SELLEZONumEdit fila3;

        public MultipleRowControls() : base()
        {
            // Has to run first, because setColumnsWeights indexes the three column definitions
            // added there.
            Initialize();

            fila1 = FactoryRow("");
            fila2 = FactoryRow2("");
            fila3 = ObleLix.SELLEZONumEdit.Factory("000.00", 22, Color.Black);
            fila3.setColumnsWeights(7, 3);

            Children.Add(fila1, 0, 0);
            Children.Add(fila2, 1, 0);
            Children.Add(fila3, 2, 0);

            // Defaults set once here; setUnitf1 and setUnitf3 replace them.
            setUnitf1("kV");
            setUnitf3("Hz");
        }

        public Label getLabel() { return fila1.getLabel(); }

        protected void Initialize()
        {

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.White;
            ColumnSpacing = 3;
            RowSpacing = 1;


            // Default widths 7:1:1 give the first control 7/9 of the width and each of the others
            // 1/9.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        }

        /// <summary>
        /// Set the Unit of Value No1
        /// </summary>
        /// <param name="_unit"></param>
        internal void setUnitf1(string _unit)
        {
            // The unit goes to fila1's inner numeric editor, not to the row wrapper.
            fila1.getControl().setUnidad(_unit);
        }

        /// <summary>
        /// Set the Unit of Value No.3
        /// </summary>
        /// <param name="_unit"></param>
        internal void setUnitf3(string _unit)
        {
            fila3.setUnidad(_unit);
        }

        /// <summary>
        /// Set Min Max Value.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        internal void setMinMaxf1(double min, double max)
        {
            fila1.getControl().MinValue = min;
            fila1.getControl().MaxValue = max;
        }

        /// <summary>
        /// Set the Label.
        /// </summary>
        /// <param name="_label"></param>
        internal void setLabel(string _label)
        {
            fila1.setLabel(_label);
        }

        /// <summary>
        /// Set the List of Option of the SegmentControl
        /// </summary>
        /// <param name="_selections"></param>
        internal void setSelectionf2(string[] _selections)
        {
            // Each string becomes one segment, in array order; nothing here removes earlier
            // segments, so a second call adds to those already present.
            foreach (string item in _selections)
            {
                fila2.AddSegment(item);
            }

        }

        /// <summary>
        /// Set Min Max Value.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        internal void setMinMaxf3(double min, double max)
        {
            fila3.MinValue = min;
            fila3.MaxValue = max;
        }

        /// <summary>
        /// Change Value of Value No.1
        /// </summary>
        /// <param name="_value"></param>
        internal void setValuef1(double _value)
        {
            fila1.setValue(_value);
        }

        /// <summary>
        /// Idx
        /// </summary>
        /// <param name="_value"></param>
        internal void setValuef2(int _value)
        {
            // No range check is made here before the integer is handed to the segment control.
            fila2.set(_value);
        }

        /// <summary>
        /// Change value of Value No.3
        /// </summary>
        /// <param name="_value"></param>
        internal void setValuef3(double _value)
        {
            fila3.SetValor(_value);
        }

        /// <summary>
        /// Create a new NumEditRowControl
        /// </summary>
        /// <param name="_label"></param>
        /// <returns></returns>
        protected NumEditRowControl FactoryRow(string _label)
        {
            // Row split 6:4 between label and editor, with the inner editor getting its own 7:3
            // weighting and a font scaled from size 22.
            NumEditRowControl salida = new NumEditRowControl();
            salida.getLabel().BackgroundColor = Color.White;
            salida.BackgroundColor = Color.White;
            salida.setLabel(_label);
            salida.getControl().setColumnsWeights(7, 3);
            salida.getControl().getLabel().FontSize = FontUtils.getRelativeFontSize(22);
            salida.getControl().ActiveAllowed = false;
            salida.setLabelSize(24);
            // The row starts read-only; setting ReadOnly to false on this grid passes false down
            // to it.
            salida.ReadOnly = true;
            salida.setColumnsWeights(6, 4);
            return salida;
        }

        /// <summary>
        /// Create a new SegmentControl
        /// </summary>
        /// <param name="_label"></param>
        /// <returns></returns>
        protected SegmentControl FactoryRow2(string _label)
        {
            SegmentControl salida = new SegmentControl();
            salida.BackgroundColor = Color.White;
            salida.IsEnabled = true;
            salida.setLabelSize(24);
            salida.TintColor = Color.DarkCyan;
            salida.TintTextColor = Color.White;
            return salida;
        }

        /// <summary>
        /// Set All Components Readonly
        /// 
        /// </summary>
        internal bool ReadOnly
        {
            // Write-only, and each control is switched in its own way: fila2 through IsEnabled,
            // fila3 through both ActiveAllowed and setDisabled. A control added to this grid needs
            // its own line here.
            set
            {
                fila1.ReadOnly = value;
                fila2.IsEnabled = !value;
                fila3.ActiveAllowed = !value;
                fila3.setDisabled(value);
            }
        }

        internal void setLabelSize(int _size)
        {
            // fila3 keeps its size; only the first two controls are resized.
            fila1.setLabelSize(_size);
            fila2.setLabelSize(_size);
        }

        internal void setColumnsWeights(int v1, int v2)
        {
            // The second weight is split evenly between the last two columns, so (6, 4) gives
            // widths 6, 2 and 2.
            ColumnDefinitions[0].Width = new GridLength(v1, GridUnitType.Star);
            ColumnDefinitions[1].Width = new GridLength(v2 / 2.0, GridUnitType.Star);
            ColumnDefinitions[2].Width = new GridLength(v2 / 2.0, GridUnitType.Star);
        }
    }
}
