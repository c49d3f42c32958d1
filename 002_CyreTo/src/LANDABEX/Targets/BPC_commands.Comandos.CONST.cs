/*
 * Defines the BPC command byte values and the helpers that send short fixed-size command frames.
 * Each helper builds a header with SELLEZOCommand.FactoryGeneric(CMD_CALL) and then overwrites its
 * Command byte, either with a fixed command or with the caller's. It then fills a three-byte
 * DataBuffer, padding unused positions with zeros, and calls Write. Nothing is returned or
 * awaited.
 */
using VBDataStruct;
using static LANDABEX.Targets.CONST;
using LANDABEX.classes.Settings;

using static LANDABEX.Targets.BPC_commands;


namespace LANDABEX.Targets
{
    public partial class BPC_commands
    {
        #region Basic Commands
        /// <summary>
        /// Passed to FactoryGeneric by these helpers and by Get and WriteRam; the request's real
        /// command is set afterwards through the Command property.
        /// </summary>
        public const byte CMD_CALL = 0x7;                 //state read
        /// <summary>
        /// Get sends this command with only a two-byte variable id, while WriteRam sends
        /// CMD_WR_VAR_RAM with the id, type, length and data frame built by ParserData.
        /// </summary>
        public const byte CMD_RD_VAR_RAM = 0x11;
        public const byte CMD_WR_VAR_RAM = 0x12;

        #endregion

        /// <summary>
        /// Command byte for both SendCmdAction overloads; the action code travels in payload byte
        /// 0.
        /// </summary>
        public const byte CMD_WRITE_ACTION = 0x0E;
        
        #region INTERNAL USE ONLY SUBCOMMANDS
        /**
         * NO TOCAR
         * */
        public const byte CMD_SEND_FUNCTION = 0x14;


        /// <summary>
        /// Placed directly in the Command byte through SendCmdFunctionForAdjust by the start-adjust
        /// and write-to-EEPROM calls, with the adjust subcommand in payload byte 0.
        /// </summary>
        public const byte CMD_SEND_ADJUST_COMMAND = 0x24;
        #endregion



        #region Comandos Funciones

        /// <summary>
        /// Payload is [subcmd, 0, 0]; the zeros keep the frame at three bytes.
        /// </summary>
        public void SendCmdFunction(byte subcmd)
        {
            CyreTo.SELLEZOCommand smccmd = CyreTo.SELLEZOCommand.FactoryGeneric(LANDABEX.Targets.BPC_commands.CMD_CALL);
            smccmd.Command = CMD_SEND_FUNCTION;

            byte[] data = new byte[3];
            data[0] = subcmd;
            data[1] = 0;
            data[2] = 0;


            smccmd.DataBuffer = data;
            smccmd.Write();
        }

        /// <summary>
        /// Same frame with data1 in byte 1, e.g. subcmd 5 and data1 2 give [5, 2, 0].
        /// </summary>
        public void SendCmdFunction(byte subcmd, byte data1)
        {
            CyreTo.SELLEZOCommand smccmd = CyreTo.SELLEZOCommand.FactoryGeneric(LANDABEX.Targets.BPC_commands.CMD_CALL);
            smccmd.Command = CMD_SEND_FUNCTION;

            byte[] data = new byte[3];
            data[0] = subcmd;
            data[1] = data1;
            data[2] = 0;

            smccmd.DataBuffer = data;
            smccmd.Write();
        }

        /// <summary>
        /// Unlike SendCmdFunction, the command byte comes from cmd_ and data1 goes to byte 0,
        /// giving Command = cmd_ and payload [data1, 0, 0].
        /// </summary>
        public void SendCmdFunctionForAdjust(byte cmd_, byte data1)
        {
            CyreTo.SELLEZOCommand smccmd = CyreTo.SELLEZOCommand.FactoryGeneric(LANDABEX.Targets.BPC_commands.CMD_CALL);
            smccmd.Command = cmd_;

            byte[] data = new byte[3];
            data[0] = data1;
            data[1] = 0;
            data[2] = 0;

            smccmd.DataBuffer = data;
            smccmd.Write();
        }

        public void SendCmdAction(byte subcmd)
        {
            CyreTo.SELLEZOCommand smccmd = CyreTo.SELLEZOCommand.FactoryGeneric(LANDABEX.Targets.BPC_commands.CMD_CALL);
            smccmd.Command = CMD_WRITE_ACTION;

            byte[] data = new byte[3];
            data[0] = subcmd;
            data[1] = 0;
            data[2] = 0;

            smccmd.DataBuffer = data;
            smccmd.Write();
        }

        /// <summary>
        /// Payload [subcmd, data1, data2]; SendConfiguracionAux1 and SendConfiguracionAux2 call
        /// this with subcmd 3, the output index in data1 and the chosen mode in data2.
        /// </summary>
        public void SendCmdAction(byte subcmd, byte data1, byte data2)
        {
            CyreTo.SELLEZOCommand smccmd = CyreTo.SELLEZOCommand.FactoryGeneric(LANDABEX.Targets.BPC_commands.CMD_CALL);
            smccmd.Command = CMD_WRITE_ACTION;

            byte[] data = new byte[3];
            data[0] = subcmd;
            data[1] = data1;
            data[2] = data2;

            smccmd.DataBuffer = data;
            smccmd.Write();
        }
        #endregion
    }
}
