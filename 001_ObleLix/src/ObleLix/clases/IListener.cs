/*
 * Callback contract for logging text and reporting a state with a value.
 */
namespace ObleLix.clases
{
    public interface IListener
    {
        void Settext2logger(string _text);
        void setState(int state, int value);
    }
}
