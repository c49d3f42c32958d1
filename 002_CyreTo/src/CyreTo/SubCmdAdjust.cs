namespace CyreTo
{
    /// <summary>
    /// Sub-commands of CMD_SEND_ADJUST_COMMAND, the values of LANDABEX.Targets.CONST.ADJ_SUBCMDS.
    /// </summary>
    public enum SubCmdAdjust : byte
    {
        SCMD_BPC_ADJUST_START = LANDABEX.Targets.CONST.ADJ_SUBCMDS.START_ADJUST,
        SCMD_BPC_ADJUST_WRITE_VALUES = LANDABEX.Targets.CONST.ADJ_SUBCMDS.WRITE_START_VALUES_TO_EEPROM
    }
}
