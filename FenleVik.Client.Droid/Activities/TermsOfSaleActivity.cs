/*
 * Shows a terms-of-sale page from the view model's Url in a WebView, switching between three
 * exclusive layouts: loading, page and error. OnCreate starts with only the loading layout
 * visible. Events from DroidWebClient then switch to the page on load or to the error layout on
 * failure. Once an error has been seen, later load events are ignored, so the error layout stays
 * until the activity is created again.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
            Label = "@string/TermsOfSale_Title",
            LaunchMode = LaunchMode.SingleTop,
            ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsOfSaleActivity : ActivityBase<TermsOfSaleViewModel>
    {
        // Views
        private WebView webView;
        private RelativeLayout loadingLayout;
        private RelativeLayout errorLayout;

        // attributes
        private bool loadingError;

        #region Properties

        protected override int LayoutResource => Resource.Layout.TermsOfSale;

        protected override bool IsActionBarButtonEnable => true;

        /// <summary>
        /// Lazy lookups: each view is found once by id and cached in its field.
        /// </summary>
        private WebView WebView => webView ?? (webView = FindViewById<WebView>(Resource.Id.webview));

        private RelativeLayout LoadingLayout => loadingLayout ?? (loadingLayout = FindViewById<RelativeLayout>(Resource.Id.layout_loading));

        private RelativeLayout ErrorLayout => errorLayout ?? (errorLayout = FindViewById<RelativeLayout>(Resource.Id.layout_error));

        #endregion

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Cleared on each create so a fresh load is not blocked by an earlier error.
            this.loadingError = false;

            // Reset layout status
            this.WebView.Visibility = ViewStates.Gone;
            this.ErrorLayout.Visibility = ViewStates.Gone;
            this.LoadingLayout.Visibility = ViewStates.Visible;

            var webClient = new DroidWebClient();
            webClient.Error += OnWebClientError;
            webClient.Loaded += OnWebClientLoaded;
            WebView.SetWebViewClient(webClient);
            // Zoom works only by gesture: built-in zoom is on but the on-screen controls are
            // hidden.
            WebView.Settings.BuiltInZoomControls = true;
            WebView.Settings.DisplayZoomControls = false;
            WebView.Settings.JavaScriptEnabled = true;

            WebView.LoadUrl(ViewModel.Url);
        }

        private void OnWebClientLoaded(object sender, System.EventArgs args)
        {
            // A load event after an error would otherwise replace the error layout with the page.
            if (loadingError)
            {
                // This means that the error layout is displayed, just return
                return;
            }

            // Visibility changes go through RunOnUiThread so they are applied on the UI thread,
            // whichever thread raises the client event.
            RunOnUiThread(() =>
            {
                this.WebView.Visibility = ViewStates.Visible;
                this.LoadingLayout.Visibility = ViewStates.Gone;
                this.ErrorLayout.Visibility = ViewStates.Gone;
            });
        }

        private void OnWebClientError(object sender, System.EventArgs args)
        {
            // Set before the UI update so a load event handled afterwards already sees it and
            // returns.
            this.loadingError = true;
            RunOnUiThread(() =>
            {
                this.WebView.Visibility = ViewStates.Gone;
                this.LoadingLayout.Visibility = ViewStates.Gone;
                this.ErrorLayout.Visibility = ViewStates.Visible;
            });
        }
    }
}
