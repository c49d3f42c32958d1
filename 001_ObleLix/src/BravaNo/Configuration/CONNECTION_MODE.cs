/*
 * Enumerates two connection kinds, with Wifi as 0 and Ethetnet as 1.
 */
namespace BravaNo.Configuration
{
    public enum CONNECTION_MODE
    {
        Wifi = 0, Ethetnet = 1
    }
}
