/*
 * Looks up Android string resources through the application context resolved from MvvmCross, by
 * numeric resource ID or by resource name.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;

namespace FenleVik.Client.Droid.Helpers
{
    public static class AppStrings
    {
        public static string Get(int id)
        {
            return Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext.Resources.GetString(id);
        }

        public static string Get(string name)
        {
            var globals = Mvx.Resolve<IMvxAndroidGlobals>();
            var resources = globals.ApplicationContext.Resources;

            // The name is resolved as a string resource in the app's own package; an unknown name
            // yields 0, which is passed on to GetString.
            var id = resources.GetIdentifier(name, "string", globals.ApplicationContext.PackageName);
            return resources.GetString(id);
        }
    }
}
