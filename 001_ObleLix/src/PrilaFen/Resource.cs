namespace PrilaFen
{
    /// <summary>
    /// Resource ids of the PrilaFen file browser's Android resources (the class the Android build
    /// generates from Resources/). The row icons of DataRowView are read by id; their images are
    /// Resources/drawable/directory_icon.png and file_icon.png, blank placeholders.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int directory_icon = 0x7f020001;
            public const int file_icon = 0x7f020002;
        }
    }
}
