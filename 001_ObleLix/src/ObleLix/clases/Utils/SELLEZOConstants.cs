using Xamarin.Forms;

namespace ObleLix.clases.Utils
{
    /// <summary>
    /// Each group below numbers its states from 0. Equal values in different groups, such as
    /// C_SELECT_ALL and C_ESTADO1, only mean something together with their group.
    /// </summary>
    public class DALBELIO_CONST
    {
        public const bool CONFIG_STATE_2 = false;
        public const bool EXECUTE_STATE_2 = true;
        public const int TEMPORIZADOR = 1;

        //Estados del control NavegadorVertical: Dalbelio
        //SELECCIONER pulsador: C_SELECT_* estado selección de item tabla de la izquierda
        public const int C_SELECT_ALL = 0;
        public const int C_SELECT_VOLTAGE = 1;
        public const int C_SELECT_CURRENT = 2;
        public const int C_DESELECT_ALL = 3;
        //pulsador1 MS-1: C_ESTADO*, seleccion estado actual de los vectores mostrados en graficas Barras 1 y 2
        //graficas Barras 1 y 2
        public const int C_ESTADO1 = 0;
        public const int C_ESTADO2 = 1;
        //ERROR:error en algun dato que llega al dispositivo. La app, informará
        public const int C_ERROR = 2;
        /*Pestanas*/
        public const int CTRL_TRF_IMPEDANCE = 0;
        public const int CTRL_TRF_FAULT = 1;
        public const int CTRL_TRF_POWER = 2;
        public const int CTRL_TRF_SEQUENCE = 3;
        public const int CTRL_TRF_VLINE = 4;
        public const int CTRL_TRF_OPENDELTA = 5;
    }

    public class UIConstant
    {
        public class Colors
        {
            public static Color COLOR_SEGMENT_SELECTED = Color.Lavender;
            public static Color COLOR_TEXT_SEGMENT_SELECTED = Color.Black;
        }

        public const double GRIDINTENAL_FORM_BASE_0 = 9.0;
        public const double GRIDINTENAL_FORM_BASE_1 = 0.8;
        public const double SMCBUTTON_FONTSIZE_1 = 20.0;
    }

}
