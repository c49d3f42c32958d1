namespace Seltetec.clases
{
    /// <summary>
    /// Error codes of the data pipe socket (Virtual_SerialPort); all non-zero.
    /// </summary>
    public enum ErrorBase
    {
        ERROR_SOCKET_ADDRESS = 10,
        ERROR_SOCKET_NOT_CONNNECTED = 11,
        ERROR_SOCKET_EXCEPTION = 12
    }
}
