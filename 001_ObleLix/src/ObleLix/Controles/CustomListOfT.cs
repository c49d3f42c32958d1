using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// List of database rows of type T (stations, breakers, test plans, tests).
    /// </summary>
    public class CustomList<T> : ListView
    {
    }
}
