namespace LANDABEX.Droid
{
    /// <summary>
    /// Resource ids of the app's Android resources (the class the Android build generates from
    /// Resources/). Only the splash logo is read by id; its image is
    /// Resources/drawable/scmfilemanager_100px.png, a blank placeholder.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int scmfilemanager_100px = 0x7f020000;
        }
    }
}
