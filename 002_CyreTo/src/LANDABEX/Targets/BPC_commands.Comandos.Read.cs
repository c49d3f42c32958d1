/* 
    Funciones que solicitan datos a un dispositivo remoto
*/

using Seltetec.clases;
using System;

using static LANDABEX.Targets.BPC_commands;

namespace LANDABEX.Targets
{
    public partial class BPC_commands
    {
        /// <summary>
        /// Reply codes kept as named constants for matching device answers.
        /// </summary>
        public class ASW_COMMAND
        {
            /**
            ASW Commands
            */
            public const byte ASW_RD_VAR_RAM = 0x11;
            public const byte ASW_CONTACT_STATUS = 0x13;
            public const byte ASW_MESSAGE_RECEIVED = 0x2A;
            public const byte ASW_SERIAL_NUMBER_DEVICE = 0x2B;
            public const byte ANSW_GENERIC_READ = 0x2B;
            public const byte ASW_FIRMWARE_VERSION_MAIN_CONTROLLER = 0x2F;
            public const byte ASW_BATTERY_INFO = 0x31;
            public const byte BPCOUT_ASW_DATA_LOCKED = 0x37;

            // Modo WIFI
            public const byte BPCOUT_ASW_WINC1500_DATA = 0x3A;
            public const byte BPCout_ASW_MACADDRESS_ETHERNET = 0x3B;

            public const byte BPCIN_ASW_STATUS_BLOQUEO = 0x3D;

            public const byte ASW_MICROCONTROLLER_INFO = 0x3E;

        }

        /// <summary>
        /// Requests one RAM variable by sending only the id, high byte first, e.g. Get(51) sends
        /// [0x00, 0x33]. Unlike WriteRam there is no type or length byte. The method returns
        /// nothing, so the value is not delivered to the caller here.
        /// </summary>
        public void Get(ushort _id)
        {
            // Preparamos la cabecera
            CyreTo.SELLEZOCommand smccmd = CyreTo.SELLEZOCommand.FactoryGeneric(LANDABEX.Targets.BPC_commands.CMD_CALL);

            smccmd.Command = CMD_RD_VAR_RAM;

            byte[] Estructura = new byte[2];
            Estructura[0] = (byte)((_id >> 8) & 0xFF);
            Estructura[1] = (byte)((_id & 0xFF));
            smccmd.DataBuffer = Estructura;

            smccmd.Write();
        }

        /* 
         * Funciones con las configuraciones
         * */

        public bool SendAllConfiguration(VBDataStruct.HAD_CON_GEN.Ensayos_Comprimidos _ensayo)
        {

            return true;
        }

        /// <summary>
        /// Ids 1 to 6 are requested one at a time. The gain reads below use ids 51 to 54, the same
        /// ids the SendWrite*Gain methods write, so a written gain can be read back.
        /// </summary>
        public void ReadCALLOFFSET_I()
        {
            Get(1);
        }

        public void ReadCALLOFFSET_V()
        {
            Get(2);
        }
        public void ReadCALL_V()
        {
            Get(3);
        }

        public void ReadCALL_I()
        {
            Get(4);
        }

        public void ReadCALL_ITRIP()
        {
            Get(5);
        }

        public void ReadCALL_ICLOSE()
        {
            Get(6);
        }
        /// <summary>
        /// Id 51 is the variable written by both SendWriteVRefGain overloads.
        /// </summary>
        public void ReadGainVRef()
        {
            Get(51);
        }

        public void ReadGainISense()
        {
            Get(52);
        }

        public void ReadGainIClose()
        {
            Get(53);
        }
        public void ReadGainITrip()
        {
            Get(54);
        }




        /// <summary>
        /// Convert.ToSingle parses with the current culture, so "1.5" and "1,5" may give different
        /// results. Null, empty or whitespace text sets code -3 and sends nothing. A parse error is
        /// stored in the returned Error through setError, and a false result from WriteRam sets -1.
        /// </summary>
        public Error SendWriteVRefGain(string _data)
        {
            Error Error = new Error();

            if (!string.IsNullOrEmpty(_data) && !string.IsNullOrWhiteSpace(_data))
            {
                try
                {
                    // WriteRam returns false only when ParserData.getBytes built no frame; the
                    // conversion exception behind that is caught inside getBytes, not here.
                    float fdata = Convert.ToSingle(_data);
                    
                    if (!WriteRam(51, 3, (object)fdata))
                        Error.setErrorCode(-1);
                }
                catch (Exception ex)
                {
                    Error.setError(ex);
                }
            }
            else
            {
                Error.setErrorCode(-3);
            }

            return Error;
        }

        /// <summary>
        /// Float overload with no text check, so only the -1 and exception paths apply. The value
        /// goes out as a type 3 write, four float bytes, to id 51.
        /// </summary>
        public Error SendWriteVRefGain(float fdata)
        {
            Error Error = new Error();

            try
            {
                if (!WriteRam(51, 3, (object)fdata))
                    Error.setErrorCode(-1);
            }
            catch (Exception ex)
            {
                Error.setError(ex);
            }
           
            return Error;
        }

        /// <summary>
        /// Writes id 52, the same variable as SendWriteIGain(float), and returns the same -3, -1
        /// and exception results as the other text overloads.
        /// </summary>
        public Error SendVWriteIGain(string _data)
        {
            Error Error = new Error();

            if (!string.IsNullOrEmpty(_data) && !string.IsNullOrWhiteSpace(_data))
            {
                try
                {
                    float fdata = Convert.ToSingle(_data);
                    
                    if (!WriteRam(52, 3, (object)fdata))
                        Error.setErrorCode(-1);
                }
                catch (Exception ex)
                {
                    Error.setError(ex);
                }
            }
            else
            {
                Error.setErrorCode(-3);
            }

            return Error;
        }

        public Error SendWriteIGain(float fdata)
        {
            Error Error = new Error();

            try
            {
                if (!WriteRam(52, 3, (object)fdata))
                    Error.setErrorCode(-1);
            }
            catch (Exception ex)
            {
                Error.setError(ex);
            }

            return Error;
        }

        /// <summary>
        /// Both overloads for id 53 follow the SendWriteVRefGain pattern, and ReadGainIClose reads
        /// the value back.
        /// </summary>
        public Error SendWriteIGainClose(string _data)
        {
            Error Error = new Error();

            if (!string.IsNullOrEmpty(_data) && !string.IsNullOrWhiteSpace(_data))
            {
                try
                {
                    float fdata = Convert.ToSingle(_data);

                    if (!WriteRam(53, 3, (object)fdata))
                        Error.setErrorCode(-1);
                }
                catch (Exception ex)
                {
                    Error.setError(ex);
                }
            }
            else
            {
                Error.setErrorCode(-3);
            }

            return Error;
        }

        public Error SendWriteIGainClose(float fdata)
        {
            Error Error = new Error();

            try
            {
                 if (!WriteRam(53, 3, (object)fdata))
                    Error.setErrorCode(-1);
            }
            catch (Exception ex)
            {
                Error.setError(ex);
            }
            
            return Error;
        }

        /// <summary>
        /// Id 54 is read back by ReadGainITrip. Empty text gives -3, and unparsable text is stored
        /// as an exception.
        /// </summary>
        public Error SendWriteIGainTrip(string _data)
        {
            Error Error = new Error();

            if (!string.IsNullOrEmpty(_data) && !string.IsNullOrWhiteSpace(_data))
            {
                try
                {
                    float fdata = Convert.ToSingle(_data);
                    if (!WriteRam(54, 3, (object)fdata))
                        Error.setErrorCode(-1);
                }
                catch (Exception ex)
                {
                    Error.setError(ex);
                }
            }
            else
            {
                Error.setErrorCode(-3);
            }

            return Error;
        }

        public Error SendWriteIGainTrip(float fdata)
        {
            Error Error = new Error();

            try
            {
                if (!WriteRam(54, 3, (object)fdata))
                    Error.setErrorCode(-1);
            }
            catch (Exception ex)
            {
                Error.setError(ex);
            }

            return Error;
        } 
    }
}
