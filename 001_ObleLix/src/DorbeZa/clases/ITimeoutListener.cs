/*
 * Callback contract reporting a state index and progress as a value against a total.
 */
namespace DorbeZa.clases
{
    interface ITimeoutListener
    {
        void setState(int indexState);
        void setProccess(int _value, int _totalValue);
    }
}
