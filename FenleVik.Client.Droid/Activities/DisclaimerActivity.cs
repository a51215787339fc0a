/*
 * Displays a disclaimer page loaded from the view model's URL in a WebView, switching among the
 * loading, page and error layouts by visibility. A custom web client reports Loaded and Error
 * events, and two flags decide whether an error is tolerated or ends in the error layout. The
 * loading layout stays visible until a load is accepted or judged failed.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;
using Build = Android.OS.Build;
using Object = Java.Lang.Object;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        Label = "@string/Disclaimer_Title",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class DisclaimerActivity : ActivityBase<DisclaimerViewModel>
    {
        private WebView webView;
        private WebView WebView => webView ?? (webView = FindViewById<WebView>(Resource.Id.DisclaimerContentWeb));

        private RelativeLayout loadingLayout;
        private RelativeLayout LoadingLayout => loadingLayout ?? (loadingLayout = FindViewById<RelativeLayout>(Resource.Id.DisclaimerMainLayout_Loading));

        private RelativeLayout errorLayout;
        private RelativeLayout ErrorLayout => errorLayout ?? (errorLayout = FindViewById<RelativeLayout>(Resource.Id.DisclaimerMainLayout_Error));

        protected override int LayoutResource => Resource.Layout.Disclaimer;

        protected override bool IsActionBarButtonEnable => true;

        /// <summary>
        /// loadingError marks the load as failed; firstError records that at least one error has
        /// already been reported.
        /// </summary>
        private bool loadingError;
        private bool firstError;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            loadingError = false;
            firstError = false;

            // Only the loading layout shows until the web client reports an outcome.
            WebView.Visibility = ViewStates.Gone;
            ErrorLayout.Visibility = ViewStates.Gone;
            LoadingLayout.Visibility = ViewStates.Visible;

            var webClient = new DroidWebClient();
            webClient.Error += OnWebClientError;
            webClient.Loaded += OnWebClientLoaded;

            WebView.SetWebViewClient(webClient);
            // Pinch zoom stays on while the on-screen zoom buttons are hidden.
            WebView.Settings.BuiltInZoomControls = true;
            WebView.Settings.DisplayZoomControls = false;
            WebView.Settings.JavaScriptEnabled = true;

            WebView.LoadUrl(ViewModel.Url);
        }

        private void OnWebClientLoaded(object sender, EventArgs args)
        {
            // Below Android M (API 23), any earlier error makes the load count as failed. On API
            // 22, Error then Loaded sets firstError, and this call then sets loadingError and
            // shows the error layout; on API 23 the same sequence shows the page.
            if (firstError && Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                OnWebClientError(sender, args);
                return;
            }

            if (loadingError)
            {
                OnWebClientError(sender, args);
                return;
            }

            // RunOnUiThread runs at once on the UI thread and posts the work otherwise, so the
            // swap works whichever thread raises the event.
            RunOnUiThread(() =>
            {
                WebView.Visibility = ViewStates.Visible;
                LoadingLayout.Visibility = ViewStates.Gone;
                ErrorLayout.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// A first error is only noted and tolerated. A second error, or one forwarded from
        /// OnWebClientLoaded after an earlier error, sets loadingError and shows the error layout.
        /// </summary>
        private void OnWebClientError(object sender, EventArgs args)
        {
            if (firstError)
            {
                loadingError = true;
            }

            firstError = true;


            if (loadingError)
            {
                RunOnUiThread(() =>
                {
                    WebView.Visibility = ViewStates.Gone;
                    LoadingLayout.Visibility = ViewStates.Gone;
                    ErrorLayout.Visibility = ViewStates.Visible;
                });
            }
        }
    }
}
