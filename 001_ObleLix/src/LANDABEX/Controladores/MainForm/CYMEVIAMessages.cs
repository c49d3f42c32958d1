namespace LANDABEX.Controladores.MainForm
{
    /// <summary>
    /// One entry of the message log: the instrument's status code and its text.
    /// </summary>
    class CYMEVIAMessages
    {
        internal byte code;
        internal string msg;
    }
}
