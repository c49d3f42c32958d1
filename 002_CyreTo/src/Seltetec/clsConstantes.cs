#undef DEBUG_SIGNAL
using System;
using System.Collections.Generic;

namespace Seltetec
{
    public class clsConstantes
    {

        
        #region Constantes Generales
        // Constantes Generales
        internal class ID_NAMES
        {
            internal const string DEVICE_NAME_DEFAULT = "CYMEVIA-X00-TX";
            internal const string DEVICE_NAME_700 = "CYMEVIA-700-TR";
            internal const string DEVICE_NAME_600 = "CYMEVIA-600-T";
        }
        public const double RAIZ_DE_2 = 1.41421356237;
        public const int FREQ_NONE = 0;
        public const int FREQ_BUS1 = 1;
        public const int FREQ_BUS2 = 2;
        public const int FREQ_DC = 3;

        public class Languages
        {
            public const int ENGLISH = 0;
            public const int SPANISH = 1;
        }
        #endregion


        #region Envio Recogida y errores
         // Códigos de error (genéricos)
        public class ERRORS
        {

            /// <summary>
            /// Listed in the status table, so GetError(225) returns "Error!. Code:225".
            /// </summary>
            public const uint CODE_ERROR_LOCK = 225; // Error lock-out
        }

        // Códigos de error del STATUS       
        public class ERRORS_OR_STATUS_CODE
        {
            public const byte ERROR_CMD = 22;
            public const byte TIMEOUT_TCE = 25;
            public const byte OK_CMD = 26;
            /// <summary>
            /// Keys are the status bytes from the device. GetError looks them up here, not in CODE.
            /// Keys not in this table produce a fixed fallback text.
            /// </summary>
            protected static Dictionary<int, string> table = new Dictionary<int, string>()
             {
                 {0, "----"},
                 {1, "Error During Test"},
                 {2, "Switch Incorrect"},
                 {3, "Test In Progress"},  //el equipo esta ejecutando la función testing
                 {4, "Test Done"},        
                 {5, "Test Aborted"},
                 {6, "Switch Close"},      //el interruptor esta cerrado
                 {7, "Switch Open"},        //el interruptor esta abierto
                 {8, "Waiting Trigger"},          //el equipo esta esperando a un evento secuenciador
                 {9, "Aux1,Volt Mode,Hi"},  //estado voltios del AUX alto
                 {10, "Aux1,Volt Mode,Low"},//estado voltios del AUX bajo
                 {11, "Aux2,Volt Mode,Hi"},//estado voltios del AUX alto
                 {12, "Aux2,Volt Mode,Low"},//estado voltios del AUX bajo
                 {13, "Aux1,Contact Mode"},//estado AUX1 contacto
                 {14, "Aux2,Contact Mode"},//estado AUX2 contacto
                 {15, "Switch Cooling"},//interruptro bajo test
                 {16, "Switch Open Ovld"},//el interruptor esta abierto y saturado
                 {17, "Switch Close Ovld"},//el interruptor esta cerrado y saturado
                 {18, "Aux2 Overload"},//el aux2 esta OVLD
                 {19, "Aux1 Overload"},//el aux1 esta OVLD
                 {20, "Aux1,Aux2 Ovld"},//los dos AUX OVLD 
                 {21, "Fail test"},        
                 {22, "CMD failed"},
                 {23, "Full memory"},  //memoria llena
                 {24, "Error checksum"}, //error de calidad de trasnmisión
                 {25, "Timeout CYMEVIA-TCE"},    //TIMEOUT en función de espera (PING, CMD...)
                 {26, "CMD ok"}, //recepción de un comando correcto
                 {27, "Rec. ok"},
                 {28, "Starting test"}, //test arrancado
                 {29, "Switch Ovl. Close/Trip"}, 
                 {(int)clsConstantes.ERRORS.CODE_ERROR_LOCK,  "Error!. Code:" + clsConstantes.ERRORS.CODE_ERROR_LOCK.ToString()},
                 {255, "internal stop"}             
             };

            /// <summary>
            /// Indexed copy of codes 0 to 29. Entry 29 reads differently from the table, and
            /// nothing shown uses this array.
            /// </summary>
            protected static string[] CODE = { "----", "Error During Test", "Switch Incorrect", "Test In Progress", "Test Done", "Test Aborted",
                                   "Switch Close", "Switch Open", "Waiting Trigger", "Aux1,Volt Mode,Hi", "Aux1,Volt Mode,Low",
                                   "Aux2,Volt Mode,Hi", "Aux2,Volt Mode,Low", "Aux1,Contact Mode", "Aux2,Contact Mode", "Switch Cooling",
                                   "Switch Open Ovld", "Switch Close Ovld", "Aux2 Overload", "Aux1 Overload", "Aux1,Aux2 Ovld", "Fail test", 
                                   "CMD failed", "Full memory", "Error checksum", "Timeout CYMEVIA-TCE", "CMD ok", "Rec. ok", "Starting test", 
                                   "Ovl. Close and Trip"};

            public static string GetError(int code)
            {
                if (table.ContainsKey(code))
                    return table[code];
                else
                    return "Invalid code of Message.";
            }

            /// <summary>
            /// Test Done (4), Test Aborted (5) and Fail test (21) end a function. 255 is checked
            /// separately by IsTestFinishedCode.
            /// </summary>
            public static bool IsEndFunctionCode(int code)
            {
                if (code == 21 || code == 4 || code == 5)
                    return true;
                return false;
            }
            public static bool IsTestDoneCode(int code)
            {
                return code == 4;
            }

            public static bool IsTestFinishedCode(int code)
            {
                return code == 255;
            }

            public static bool IsTestInProgessCode(int code)
            {
                if (code == 3)
                    return true;
                return false;
            }

            /// <summary>
            /// Error During Test (1), Switch Incorrect (2) and Fail test (21).
            /// </summary>
            public static bool IsStopFunctionOrErrorCode(int code)
            {
                if (code == 1 || code == 2 || code == 21)
                    return true;
                return false;
            }

            public static bool IsWaitingforStart(int code)
            {
                if (code == 8)
                    return true;
                else
                    return false;               
            }
            /// <summary>
            /// Both a failed command (22) and a TCE timeout (25) count as command errors.
            /// </summary>
            public static bool IsCMDError(byte code)
            {
                return code == ERRORS_OR_STATUS_CODE.ERROR_CMD || code == ERRORS_OR_STATUS_CODE.TIMEOUT_TCE;
            }
            public static bool IsCMDOk(byte code)
            {
                return code == ERRORS_OR_STATUS_CODE.OK_CMD;
            }
#endregion
        }

        
    }
}
