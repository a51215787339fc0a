/*
 * Gives the shared API service the Android app's fixed name and its installed version.
 */
using Android.Content;
using Android.Content.PM;
using FenleVik.Business.Services;

namespace FenleVik.Client.Droid.Services
{
    public class DroidApiService : ApiService
    {
        public override string GetApplicationName()
        {
            return "FenleVik-Droid";
        }

        public override string GetApplicationVersion()
        {
            // The version is read from the package of the current activity, so an activity must be
            // current when this is called.
            Context current = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            return current.PackageManager.GetPackageInfo(current.PackageName, 0).VersionName;
        }
    }
}
