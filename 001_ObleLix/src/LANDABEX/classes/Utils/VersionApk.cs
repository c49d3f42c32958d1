/*
 * Returns the app's version and build strings from Xamarin.Essentials VersionTracking through one
 * lazily created shared instance.
 */
using Android.Content.PM;


namespace LANDABEX.classes.Utils
{
    public class VersionApk
    {
        protected static VersionApk instancia_;

        /// <summary>
        /// Track runs when Instancia first creates the object, before any version is read through
        /// it.
        /// </summary>
        protected VersionApk()
        {
            Xamarin.Essentials.VersionTracking.Track();
        }

        public static VersionApk Instancia
        {
            get
            {
                if (instancia_ == null)
                {
                    instancia_ = new VersionApk();
                }
                return instancia_;
            }
        }

        public string GetVersionName()
        {
            string ret = string.Empty;
            ret = Xamarin.Essentials.VersionTracking.CurrentVersion;
            return ret;
        }

        public string GetVersionBuild()
        {
            string ret = string.Empty;
            ret = Xamarin.Essentials.VersionTracking.CurrentBuild;
            return ret;
        }

        public string Get()
        {
            string ret = string.Empty;
            // Joins both values, so version 1.2 with build 15 gives "1.2- Build:15".
            ret = Xamarin.Essentials.VersionTracking.CurrentVersion + "- Build:" + Xamarin.Essentials.VersionTracking.CurrentBuild;
            return ret;
        }
    }
}
