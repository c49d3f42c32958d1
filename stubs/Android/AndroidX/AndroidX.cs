// Stand-in for AndroidX: the AppCompat activity; the Core namespaces are named by the app's usings
// only (a namespace exists for another assembly only through a type in it).
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat { }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat { }
}
