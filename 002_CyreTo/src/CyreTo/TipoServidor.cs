namespace CyreTo
{
    /// <summary>
    /// Link mode of ConnectionAgent. ETHERNET must be 0: the agent checks a field that is never
    /// assigned against it.
    /// </summary>
    public enum TipoServidor
    {
        ETHERNET = 0
    }
}
