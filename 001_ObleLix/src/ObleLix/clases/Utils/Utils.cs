/*
 * Holds the shared screen measurements used for scaling. Init stores the display size with the
 * longer side as width, and getFactor gives the ratio of display height to the 767-unit reference
 * height.
 */
using System;

namespace ObleLix.clases.Utils
{
    public class Utils
    {

        public static Boolean IsPortrait = false;
        public static double LandscapeFactor = 1.0;
        public const float CUATRO_TERCIOS_PROPORCION = 4.0f / 3.0f;
        protected static int   newSize = 1;
        public static double   displayHeight = 0;
        public static double   displayWidth = 0;
        public static double   DPS { get; set; }
        public static double   DPSasInt
        {
            get { return (int)DPS; }
        }
        protected const int     LABEL_FONT_SIZE = 12;
        protected const double  StandarWidthScreen = 1024.0;
        protected const double  StandarHeightScreen = 767.0;
        protected static double factorScreen = -1;

        public static void Init(double _width, double _height) 
        {
            double oheight = 0;
            double owidth = 0;

            // Orientation is ignored: 600 by 1024 is stored as width 1024 and height 600, giving a
            // factor of 600/767, about 0.78.
            owidth = _width >= _height ? _width : _height;
            oheight = _width < _height ? _width : _height;

            displayHeight =  oheight;
            displayWidth = owidth;
            factorScreen = displayHeight / StandarHeightScreen;
        }

        protected static double getFactor()
        {
            // Before Init, displayHeight is 0, so the cached factor becomes 0 and stays 0 until
            // Init recomputes it.
            if(factorScreen == -1)
            {
                factorScreen = displayHeight / StandarHeightScreen;
            }
            return factorScreen;
        }

        public static double HeightFactor()
        {
            return getFactor();
        }

        public static Boolean IsLargeFactor
        {
            get { return false; }
        }

        public static double FactorForma
        {
            // Before Init this is 0/0, which gives NaN for doubles.
            get { return displayHeight / displayWidth; }
        }


    }
}
