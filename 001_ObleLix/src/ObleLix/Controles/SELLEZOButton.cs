using ObleLix.clases.Utils;
using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// The app's button: a Forms button that remembers its main colour (the renderer restores it
    /// after a press) and can be made by Factory with text, font size and image.
    /// </summary>
    public class SELLEZOButton : Button
    {
        public enum ENUM_TYPE_IMG
        {
            png = 0
        }

        public Color MainColor { get; private set; }

        /// <summary>
        /// The colour the button takes while what it switches is on.
        /// </summary>
        public Color ColorON { get; set; }

        /// <summary>
        /// True when the button's size is set by the control or page that holds it (menus set it
        /// before giving the button its width and height).
        /// </summary>
        public bool TamañoModificable { get; set; }

        public SELLEZOButton()
        {
            FontSize = FontUtils.getRelativeFontSize(UIConstant.SMCBUTTON_FONTSIZE_1);
        }

        public void setMainColor(Color _color)
        {
            MainColor = _color;
            BackgroundColor = _color;
        }

        /// <summary>
        /// A big button takes a taller height than a small one. The image name gets the extension
        /// of its type, e.g. "home" with png gives "home.png".
        /// </summary>
        public static SELLEZOButton Factory(string text, int fontSize, string image = "", bool idBig = true, ENUM_TYPE_IMG imgType = ENUM_TYPE_IMG.png)
        {
            SELLEZOButton b = new SELLEZOButton
            {
                Text = text,
                FontSize = fontSize,
                HeightRequest = SizeUtils.RequestHeight(idBig ? 60 : 40)
            };
            if (!string.IsNullOrEmpty(image))
                b.ImageSource = image + "." + imgType.ToString();
            return b;
        }
    }
}
