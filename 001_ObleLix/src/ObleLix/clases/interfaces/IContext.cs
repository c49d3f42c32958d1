/*
 * Contract for supplying an Android Context to callers.
 */
using Android.Content;




namespace ObleLix.clases.interfaces
{
    public interface IContext
    {
        Context getContext();
    }
}
