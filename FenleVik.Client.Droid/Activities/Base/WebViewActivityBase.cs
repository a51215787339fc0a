using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Droid.Helpers;
using System;

namespace FenleVik.Client.Droid.Activities.Base
{
    /// <summary>
    /// Shows a loading layout until the page loads, or an error layout once the client reports an
    /// error.
    /// </summary>
    public abstract class WebViewActivityBase<TViewModel> : ActivityBase<TViewModel> where TViewModel : ViewModelBase
    {
        private WebView webView;
        private RelativeLayout loadingLayout;
        private RelativeLayout errorLayout;
        private TextView errorText;
        private TextView loadingText;
        private bool loadingError;

        protected abstract string Url { get; }

        protected abstract string ErrorMessage { get; }

        protected abstract string LoadingMessage { get; }

        protected override int LayoutResource => Resource.Layout.WebViewActivity;

        protected override bool IsActionBarButtonEnable => true;

        #region Accessor

        /// <summary>
        /// A null lookup is not cached, so it is retried on the next access.
        /// </summary>
        protected virtual WebView WebView => webView ?? (webView = FindViewById<WebView>(Resource.Id.WebView_Webview));

        protected virtual RelativeLayout LoadingLayout => loadingLayout ?? (loadingLayout = FindViewById<RelativeLayout>(Resource.Id.WebView_LoadingLayout));

        protected virtual RelativeLayout ErrorLayout => errorLayout ?? (errorLayout = FindViewById<RelativeLayout>(Resource.Id.WebView_ErrorLayout));

        protected virtual TextView ErrorText => errorText ?? (errorText = FindViewById<TextView>(Resource.Id.WebView_ErrorText));

        protected virtual TextView LoadingText => loadingText ?? (loadingText = FindViewById<TextView>(Resource.Id.WebView_LoadingText));

        #endregion

        #region Activity Override

        /// <summary>
        /// Every menu item simply finishes the activity, without going through the view model.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // When the icon in the action bar is clicked go back to the last Screen
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Reset on each creation, because the flag decides whether later Loaded events may
            // reveal the page.
            loadingError = false;

            // Show loading layout at start
            WebView.Visibility = ViewStates.Gone;
            ErrorLayout.Visibility = ViewStates.Gone;
            LoadingLayout.Visibility = ViewStates.Visible;

            // Set loading and error text
            ErrorText.Text = ErrorMessage;
            LoadingText.Text = LoadingMessage;

            // Handlers are attached before LoadUrl so that events from the first load are not
            // missed.
            var webClient = new DroidWebClient();
            webClient.Error += OnWebClientError;
            webClient.Loaded += OnWebClientLoaded;
            webClient.UriChanged += (s,e) => OnUriChanged(e);

            WebView.SetWebViewClient(webClient);
            WebView.Settings.BuiltInZoomControls = true;
            WebView.Settings.DisplayZoomControls = false;
            WebView.Settings.JavaScriptEnabled = true;
            WebView.LoadUrl(Url);
        }

        #endregion

        #region Protected

        /// <summary>
        /// This method is called when the webview is loaded and shows the webview
        /// </summary>
        protected virtual void OnWebClientLoaded(object sender, EventArgs args)
        {
            //do nothing when a loading error occurred
            if (loadingError)
            {
                // Once an error is shown it stays, since the flag is only cleared in OnCreate,
                // even if a later navigation succeeds.
                return;
            }

            // View changes must happen on the UI thread, and the client events may arrive on
            // another thread.
            RunOnUiThread(() =>
            {
                WebView.Visibility = ViewStates.Visible;
                LoadingLayout.Visibility = ViewStates.Gone;
                ErrorLayout.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// This method is called when an error occurs while loading the webview and shows an error message
        /// </summary>
        protected virtual void OnWebClientError(object sender, EventArgs args)
        {
            // Set before posting the UI change so that a Loaded event arriving after the error
            // cannot hide the error layout.
            loadingError = true;

            RunOnUiThread(() =>
            {
                WebView.Visibility = ViewStates.Gone;
                LoadingLayout.Visibility = ViewStates.Gone;
                ErrorLayout.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Override this method to get notified whenever the webview url has changed.
        /// </summary>
        /// <param name="url">The url that the webview navigated to</param>
        protected virtual void OnUriChanged(string url)
        {
        }

        #endregion
    }
}
