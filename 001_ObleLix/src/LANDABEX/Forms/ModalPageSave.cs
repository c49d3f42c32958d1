namespace LANDABEX.Forms
{
    /// <summary>
    /// The page that asks for a test's data when it is saved. The test pages import it; a save
    /// takes the data the run's settings already hold, so nothing of it is used yet.
    /// </summary>
    public class ModalPageSave
    {
    }
}
