/*
 * Holds, in static fields, the device model and main board model reported by the hardware, plus
 * the microcontroller ID and revision. setDevicelModel and setHardwareBoardModel take single reply
 * bytes, and the properties answer model checks from the stored enum. All of this state is shared
 * across the process.
 */
using Seltetec.clases;

namespace Seltetec
{
    public class Versiones_hardware
    {
        public const int INDEX_DEVICEMODEL = 5;
        public const int INDEX_HARDWAREBOARDMODEL = 6;

        protected const short NO_BOARD_DEFINED = -1;

        private static Error error = new Error();

        private static byte data = 0;

        public static Models Model_device = Models.NONE;

        private static short modelBoard = NO_BOARD_DEFINED; // No Board defined
        public static void setDevicelModel(byte _data)
        {
            data = _data;
            try
            {
                
                // Casting a byte to an enum does not throw, so a value such as 3 is stored as it
                // is and matches none of the named models.
                Model_device = (Models)_data;
            }
            catch(System.Exception _e)
            {
                error.setError(_e);
                Model_device = Models.NONE;
            }

        }
        /// <summary>
        /// Returns "HAH" only for CYMEVIA600. LANDABEX, NONE and any other value give "HAG".
        /// </summary>
        public static string ModelDeviceStringByLockDAta
        {
            get
            {
                string imodel = "HAG";
                if (Model_device == Models.LANDABEX)
                {
                    imodel = "HAG";
                }
                else if (Model_device == Models.CYMEVIA600)
                {
                    imodel = "HAH";
                }

                else
                {
                    imodel = "HAG";
                }

                return imodel;
            }
        }
        /// <summary>
        /// Tests for LANDABEX, which CYMEVIA_700 aliases to the value 7.
        /// </summary>
        public static bool Is700Model
        {
            get
            {
                return Model_device == Models.LANDABEX;
            }
        }

        public static bool Is600Model
        {
            get
            {
                return Model_device == Models.CYMEVIA600;
            }
        }

        public static void ResetHardwareBoardModel()
        {
            modelBoard = NO_BOARD_DEFINED;
        }
        /// <summary>
        /// The byte widens to a short in 0 to 255, so the -1 set by ResetHardwareBoardModel cannot
        /// come from a reply.
        /// </summary>
        public static void setHardwareBoardModel(byte _data)
        {
            modelBoard = _data;
        }
        public static short MainBoardModel
        {
            get
            {
                return modelBoard;
            }
        }
        public class MicroController
        {
            internal static int ID;

            internal static int REV;


            public static void Reset()
            {
                ID = 0;
                REV = 0;
            }

            public static void setData(ref byte[] data)
            {
                // Bytes 1 to 4 are little-endian: 78 56 34 12 give ID 0x12345678, and byte 5 is
                // the revision. A byte of 0x80 or more at offset 4 makes ID negative.
                ID = ((data[4] << 24) | (data[3] << 16) | (data[2] << 8) | (data[1]));
                REV = data[5];
            }

            public static string GetID()
            {
                // Formats as eight uppercase hex digits, so 0x1A2B gives "00001A2B"; SetID parses
                // the same hex text back.
                return System.Convert.ToString(ID, 16).PadLeft(8,'0').ToUpper();
            }
            public static void SetID(string _id)
            {
                ID = System.Convert.ToInt32(_id,16);
            }

            public static string GetREV()
            {
                return System.Convert.ToString(REV);
            }
        }

        /// <summary>
        /// The CYMEVIA_ names carry the same values as NONE, LANDABEX and CYMEVIA600, so they
        /// compare equal to them.
        /// </summary>
        public enum Models
        {
            NONE = 0,
            LANDABEX = 7,
            CYMEVIA600 = 6,
            CYMEVIA_default = NONE,
            CYMEVIA_700 = LANDABEX,
            CYMEVIA_600 = CYMEVIA600
        }
    }

}
