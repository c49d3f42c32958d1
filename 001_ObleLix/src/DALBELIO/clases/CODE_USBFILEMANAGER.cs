namespace DALBELIO.clases
{
    /// <summary>
    /// Record types (characters 1-2 of a '$'-terminated record, in hex) that the instrument sends on
    /// the USB file manager's pipe.
    /// </summary>
    enum CODE_USBFILEMANAGER : byte
    {
        /// <summary>One file or directory of the listing.</summary>
        SEND_FILE = 0x01,
        /// <summary>The length of the raw bytes (file content or current directory) that follow.</summary>
        FILE_CONTENT = 0x02,
        /// <summary>The instrument asks for a listing.</summary>
        F_COMMANDER_INIT = 0xFC,
        /// <summary>Ready for the next piece of a file being exported.</summary>
        TRANSFER_COMPLETE = 0xFD,
        /// <summary>An operation failed; the text follows.</summary>
        ERRORMSG_FILE_TRANSFER = 0xFE,
        /// <summary>Done: end of a listing, or an operation finished.</summary>
        RESET = 0xFF
    }
}
