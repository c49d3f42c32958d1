/* 
    Funciones que escriben en un dispositivo remoto
*/

using System.Linq;

using static LANDABEX.Targets.BPC_commands;
using LANDABEX.classes.Settings;
using VBDataStruct;
using Seltetec.clases;


namespace LANDABEX.Targets
{
    public partial class BPC_commands
    {

        /// <summary>
        /// Sends a RAM write whose payload is the frame from ParserData.getBytes: id high, id low,
        /// type, data length, data bytes. It returns false and sends nothing when getBytes returns
        /// null, which happens when converting _data throws, e.g. a value above 255 for type 1. The
        /// cause is then in ParserData.Error. True only means the frame was passed to Write, not
        /// that the device accepted it.
        /// </summary>
        public bool WriteRam(ushort _id, byte _type, object _data)
        {
            CyreTo.SELLEZOCommand smccmd = CyreTo.SELLEZOCommand.FactoryGeneric(LANDABEX.Targets.BPC_commands.CMD_CALL);
            smccmd.Command = CMD_WR_VAR_RAM;

            byte[] Estructura = ParserData.getBytes(_id, _type, _data);

            if (Estructura != null)
            {
                /* Enviamos los datos */
                smccmd.DataBuffer = Estructura;
                smccmd.Write();
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Comandos Operacion

        public void SendStartFunction()
        {
            // Action 4 with payload [4, 0, 0]; the overload puts the target id in byte 1 and a
            // zero in byte 2.
            SendCmdAction(4);
        }

        public void SendStartFunction(byte idToStarts)
        {
            SendCmdAction(4, idToStarts, 0); //0 no Tiempo de Retardo
        }

        public void SendStopFunction()
        {
            SendCmdAction(4);
        }

        public void SendStopFunction(byte idToStarts)
        {
            SendCmdAction(4, idToStarts, 0); //0 no Tiempo de Retardo
        }
        #endregion

        #region Auxiliar from CD700_1 fuse

        /// <summary>
        /// e from 0 to 2 becomes the third action byte; any other value sends nothing. The shared
        /// CYMEVIADevice instance is used, not this object.
        /// </summary>
        public void SendConfiguracionAux1(int e)
        {
            switch (e)
            {
                case 0:
                    // The second byte 0 selects Aux01, and SendConfiguracionAux2 sends the same
                    // frames with 1.
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.SendCmdAction(3, 0, 0); // Aux01 is ON
                    break;
                case 1:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.SendCmdAction(3, 0, 1);// Aux01 is Off
                    break;
                case 2:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.SendCmdAction(3, 0, 2);// Aux01 is PTP
                    break;
            }
        }

        /// <summary>
        /// Builds the byte for RAM variable 42: bit 4 carries ModeAnalogInput (0 normal, 1 adjust)
        /// and bit 0 the enable flag. In adjust mode, e = 1 writes 0x10 | 1 = 0x11. Any e other
        /// than 0 or 1 writes nothing. The write goes through the shared BPC700 instance, not this
        /// object, and its result is ignored.
        /// </summary>
        public void SendConfiguracionActivateInput(byte e)
        {
            byte mmm = (byte)(Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.hardwareStatus.ModeAnalogInput << 4);
            switch (e)
            {
                case 0:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(42, 1, (mmm | 0));
                    break;
                case 1:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(42, 1, (mmm | 1));
                    break;
            }
        }

        /// <summary>
        /// Writes the same variable 42 as SendConfiguracionActivateInput, but ORs _activate in
        /// unmasked, so any bits set in it besides bit 0 are sent too. Returns the WriteRam result.
        /// </summary>
        public bool SendEnabledMeasures(byte _activate)
        {
            bool b = true;

            byte mmm = (byte)(Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.hardwareStatus.ModeAnalogInput<<4);

            b = WriteRam(42, 1, (object)(mmm|_activate));

            if (!b)
                return false;

            return b;
        }

        /// <summary>
        /// e = 1 and e = 2 both enable the input first and then write 1 or 2 to variable 56. e = 0
        /// only disables the input, and other values do nothing.
        /// </summary>
        public void SendConfiguracionInput(byte e)
        {
            switch (e)
            {
                case 0:
                    SendConfiguracionActivateInput(0);
                    break;
               
                case 2:
                    SendConfiguracionActivateInput(1);
                    // Campo para seleccion de modo analogico
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(56, 1, (byte)0x02);
                    break;
                case 1:
                    SendConfiguracionActivateInput(1);
                    // Campo para seleccion de modo analogico
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(56, 1, (byte)0x01);
                    break;
            }
        }
        #endregion

        #region InputCalibrationSettings

        /// <summary>
        /// Variable 55 gets bit 4 set unless Input_ACDC_Measure is 0 (DC), and gets the range in
        /// bit 0. AC with e = 1 writes 0x11, and DC with e = 0 writes 0x00. Other e values write
        /// nothing.
        /// </summary>
        public void SendConfiguracionRangeInput(byte e)
        {
            // Esto para ajustar la posicion del Bit de modo ajuste.
            byte mmm = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.hardwareStatus.IsDCMeasure?(byte)0:(byte)0x10;
            switch (e)
            {
                case 0:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(55, 1, (mmm | 0));
                    break;
                case 1:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(55, 1, (mmm | 1));
                    break;
            }
        }

        /// <summary>
        /// _rango 1 writes variable 63, and any other value, not only 0, writes 64. The value is
        /// sent as a type 3 four-byte float.
        /// </summary>
        public bool SendInputCalibrationOffset(float _offset, byte _rango)
        {
            bool b = true;

            if (_rango == 1)
                b = WriteRam(63, 3, (object)_offset);
            else
                b = WriteRam(64, 3, (object)_offset);

            if (!b)
                return false;

            return b;
        }

        /// <summary>
        /// Same split as the offset: _rango 1 goes to variable 61, and anything else goes to 62.
        /// </summary>
        public bool SendInputCalibrationGain(float _offset, byte _rango)
        {
            bool b = true;

            if (_rango == 1)
                b = WriteRam(61, 3, (object)_offset);
            else
                b = WriteRam(62, 3, (object)_offset);

            if (!b)
                return false;

            return b;
        }
        #endregion

       
        #region ENCODER

        /// <summary>
        /// Writes two variables in order. Variable 38 gets 0 when e is 0, the configured
        /// EncoderDigOrAnalog when e is 1, and 1 for any other e. Variable 57 is then written by
        /// SendConfiguracionRangoEncoderForTest, which runs for every e, including 0.
        /// </summary>
        public void SendConfiguracionEncoder(byte e)
        {
            // Es Off
            if (e == 0)
            {
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(38, 1, e);
            }
            else
            {
                byte rr = 0;
                // Firmware 
                if (e == 1)
                {
                    // The setting is cast to a byte, and its value is sent unchanged as a type 1
                    // write.
                    rr = (byte)Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.encoderSettings.EncoderDigOrAnalog;
                }
                else
                {
                    // Forzado en modo analogico como parece ser que funciona el firmware actualmente
                    rr = 1;
                }
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(38, 1, rr);
            }

            // Siempre lo hacemos
            SendConfiguracionRangoEncoderForTest(e);
        }

        /// <summary>
        /// Variable 57 becomes 1 for e 0 or 1. For any other e, it is 1 when
        /// encoderSettings.IsAnalogRangeHigh is true and 0 otherwise.
        /// </summary>
        internal void SendConfiguracionRangoEncoderForTest(byte e)
        {
            // Es Off
            if (e == 0)
            {
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(57, 1, (byte)1);
                return;
            }

            byte fd = 1;

            // En modo firmware
            if (e == 1)
                fd = 1;
            else
            {
                fd = (byte)( (Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.encoderSettings.IsAnalogRangeHigh == true)?1:0);
            }

            Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.WriteRam(57, 1, fd);
        }
        #endregion


        #region Otros

        /// <summary>
        /// Sends [3, 1, e] for e from 0 to 2 through the shared BPC700 instance; any other e sends
        /// nothing.
        /// </summary>
        public void SendConfiguracionAux2(int e)
        {
            switch (e)
            {
                case 0:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.SendCmdAction(3, 1, 0); // Aux02 is ON
                    break;
                case 1:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.SendCmdAction(3, 1, 1);// Aux02 is Off
                    break;
                case 2:
                    Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.SendCmdAction(3, 1, 2);// Aux02 is PTP
                    break;
            }
        }
        #endregion


        #region Comandos Calibracion
        /// <summary>
        /// Both calibration commands use command byte CMD_SEND_ADJUST_COMMAND with the SubCmdAdjust
        /// value in payload byte 0, followed by two zero bytes.
        /// </summary>
        public void SendStartAdjustCommand()
        {
            SendCmdFunctionForAdjust(BPC_commands.CMD_SEND_ADJUST_COMMAND, (byte)CyreTo.SubCmdAdjust.SCMD_BPC_ADJUST_START);
        }

        public void SendWriteValuesFromRAMToEEPromCommand()
        {
            SendCmdFunctionForAdjust(BPC_commands.CMD_SEND_ADJUST_COMMAND, (byte)CyreTo.SubCmdAdjust.SCMD_BPC_ADJUST_WRITE_VALUES);
        }

        #endregion
    }
}
