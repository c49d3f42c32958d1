/*
 * Contract receiving a scroll value as a double.
 */
namespace ObleLix.customcontrols
{
   
    interface ILIstenerScroll
    {
        void setscroll(double _value);
    }


}
