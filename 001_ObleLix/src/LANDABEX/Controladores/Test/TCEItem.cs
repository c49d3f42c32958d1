using VBDataStruct;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// One test stored on the instrument (CYMEVIA-TCE), as the list of the TCE pages shows it
    /// (Text and Detail are read by SELLEZOFontSizeImageCell). Sector is the first memory page of
    /// the test, the number the load and erase functions take. Ensayo holds the test as the legacy
    /// format decodes it: at first only its names and parameters, and its samples (DatosBin) once
    /// it has been loaded.
    /// </summary>
    public class TCEItem
    {
        public byte Sector { get; set; }
        public HAD_CON_GEN.Ensayos_Comprimidos Ensayo { get; set; }
        public string Text { get; set; }
        public string Detail { get; set; }
    }
}
