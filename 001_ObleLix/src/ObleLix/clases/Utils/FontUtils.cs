/*
 * Scales font sizes by the shared screen factor and adds a strikethrough to text.
 */
namespace ObleLix.clases.Utils
{
  public class FontUtils: Utils
  {

    // Obtención del Factor de Reescalado
    public static int getRelativeFontSize(double _size)
    {
      // Truncates the result: 80 at a factor of 0.78 gives 62.
      return (int)(_size * getFactor());
    }

    public static string ConvertToStrikethrough(string stringToChange)
    {
        string newStr = "";
        foreach(char c in stringToChange)
        {
            newStr += string.Format("{0}\u0336", c);
        }
        return newStr;
    }
  }
}
