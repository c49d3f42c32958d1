namespace CoreNETStandard.clases.LockData
{
    /// <summary>
    /// Error codes of the lock-data handling; non-zero, as Error treats 0 as OK.
    /// </summary>
    public enum Errors_Codes
    {
        _SYSTEM_ERROR = 100,
        _SERIALNUMBER_ALREADY_EXIST = 101,
        _NO_DATEN_EXIST_FROM_DEVICE = 102
    }
}
