namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// The tests stored on the instrument (CYMEVIA-TCE). A test page hands it the command answers
    /// (codes 22 and 25 failed, 26 ok); the stored-test pages that show them come with the TCE
    /// issue, so until then an answer has nowhere to go.
    /// </summary>
    public class ControladorTCE
    {
        internal void setEvent(byte _status)
        {
        }
    }
}
