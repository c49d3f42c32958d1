using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// Button that shows only an image. ImageName is the image's name without extension, like the
    /// images of SELLEZOButton.Factory ("goback24" shows "goback24.png").
    /// </summary>
    public class SELLEZOImageButton : Button
    {
        string imageName;

        public string ImageName
        {
            get { return imageName; }
            set
            {
                imageName = value;
                ImageSource = value + "." + SELLEZOButton.ENUM_TYPE_IMG.png.ToString();
            }
        }
    }
}
