/*
 * Launcher activity shown while MvvmCross starts, using the splash layout and a progress bar
 * tinted with a white filter. It stays in portrait and keeps no history entry. Logging and metrics
 * setup are marked Conditional, so calls to them stay only when LOG or METRICS is defined.
 */
using System.Diagnostics;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using MvvmCross.Droid.Views;
using NLog.Targets;
using System;
using System.Threading.Tasks;

namespace FenleVik.Client.Droid
{
    /// <summary>
    /// NoHistory drops the activity once it is left, so Back never returns to the splash.
    /// </summary>
    [Activity(
        MainLauncher = true,
        Theme = "@style/FenleVikicketingTheme.Splash",
        NoHistory = true,
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class SplashScreen : MvxSplashScreenActivity
    {
        private ProgressBar progressBar;

        public SplashScreen() : base(Resource.Layout.SplashScreen)
        {
        }

        /// <summary>
        /// Found once on first access and then cached.
        /// </summary>
        private ProgressBar ProgressBar => progressBar ?? (progressBar = FindViewById<ProgressBar>(Resource.Id.SplashProgressBar));

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ProgressBar.IndeterminateDrawable.SetColorFilter(Color.White, PorterDuff.Mode.Multiply);

            Task.Run(() => {
            });
        }

        [Conditional("LOG")]
        private static void SetUpLog()
        {
            // Set log path to external storage (Downloads/FenleVik/Logs)
            Java.IO.File downloadsDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            // Needs an NLog target named file that is a FileTarget; otherwise the cast fails.
            FileTarget target = (FileTarget)NLog.LogManager.Configuration.FindTargetByName("file");
            // Logs go under Downloads in FenleVik/Logs, one file per day named yy-MM-dd.log.
            target.FileName = $"{downloadsDir.AbsolutePath}/FenleVik/Logs/{DateTime.Now:yy-MM-dd}.log";
        }

        [Conditional("METRICS")]
        private void SetUpMetrics()
        {
        }
    }
}
