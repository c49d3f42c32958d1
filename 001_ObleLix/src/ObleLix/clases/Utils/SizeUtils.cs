/*
 * Scales a design size from the 1024 by 767 reference screen to the display, each axis separately.
 */
namespace ObleLix.clases.Utils
{
  public class SizeUtils: Utils
  {
    public static double RequestHeight(double _size)
    {
        return _size * (displayHeight / StandarHeightScreen);
    }

    public static double RequestWidth(double _width)
    {
        return _width * (displayWidth / StandarWidthScreen);
    }
  }
}
