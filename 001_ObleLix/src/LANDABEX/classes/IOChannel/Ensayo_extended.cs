namespace LANDABEX.classes.IOChannel
{
    /// <summary>
    /// A test as the app keeps it. Model is the instrument model the test was made on (500, 600
    /// or 700); the test data itself comes with the test-run issues.
    /// </summary>
    public partial class Ensayo_extended
    {
        public ushort Model { get; set; }
    }
}
