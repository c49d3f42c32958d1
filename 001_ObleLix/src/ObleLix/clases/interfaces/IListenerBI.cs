/*
 * Contract receiving a status update as an integer mask value.
 */
namespace ObleLix.clases.interfaces
{
    public interface IListenerBI
    {
        void UpdateStatusBI(int maskValue);


    }
}
