/*
 * Button with separate background and text colors for pressed and released states, plus a bindable
 * Elevation, all read by MaterialButtonRenderer. The bindable default is 4, but the constructor
 * sets 35. The color properties are plain fields with no change notification; only FontColorUp
 * also applies TextColor at once.
 */
using Xamarin.Forms;

namespace ObleLix.controles
{
    public class ShadowButton : Button
    {
         const int ELEVATION_DEFAULT = 35;
       
        Color colorDown = Color.Gray;
        Color colorDown2 = Color.DarkRed;
        Color colorup2 = Color.Black;
        Color colorup = Color.Gray;

        public ShadowButton()
        {
     
            ColorUp =Color.DarkCyan;
            ColorDown = Color.Gainsboro;
            Elevation = ELEVATION_DEFAULT;
        }

        public static BindableProperty ElevationProperty =
            BindableProperty.Create("Elevation",
                typeof(float),
                typeof(ShadowButton),
                4.0f);

        public float Elevation
        {
            get
            {
                return (float)GetValue(ElevationProperty);
            }
            set
            {
                SetValue(ElevationProperty, value);
            
            }
        }
        public Color ColorDown
        {
            get { return colorDown; }
            set { colorDown = value; }
        }
        public Color FontColorDown
        {
            get { return colorDown2; }
            set { colorDown2 = value; }
        }
        public Color FontColorUp
        {
            get { return colorup2; }
            set { colorup2= value;
                  this.TextColor= colorup2;
            }
        }
        public Color ColorUp
        {
            get { return colorup;}
            set { colorup = value;}
        }
    }
}
