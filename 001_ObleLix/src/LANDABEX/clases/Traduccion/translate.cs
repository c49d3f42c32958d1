using LANDABEX.Droid.traduccion;

namespace LANDABEX.clases.Traduccion
{
    /// <summary>
    /// Texts of the app by number: text N is the resource "s" + N in five digits (s00039 for 39)
    /// of the Resource table. The helpers give the common button and title words.
    /// </summary>
    public static class translate
    {
        public static string get(int _index)
        {
            return Resource.ResourceManager.GetString("s" + _index.ToString("00000"), Resource.Culture);
        }

        public static string getOk()
        {
            return get(20);
        }

        public static string getYes()
        {
            return get(24);
        }

        public static string getNo()
        {
            return get(25);
        }

        public static string getWarning()
        {
            return get(22);
        }

        public static string getExit()
        {
            return get(39);
        }

        public static string getClose()
        {
            return get(TEXT_CLOSE);
        }

        public static string getError()
        {
            return get(TEXT_ERROR);
        }

        public static string getCancel()
        {
            return get(TEXT_CANCEL);
        }

        // Words that no numbered call of the code names; they take numbers after the table's own.
        const int TEXT_CLOSE = 650;
        const int TEXT_ERROR = 651;
        const int TEXT_CANCEL = 652;
    }
}
