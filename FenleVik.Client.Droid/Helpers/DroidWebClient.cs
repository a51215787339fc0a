/*
 * Turns WebView callbacks into three events: Loaded when a page finishes, Error when a load fails,
 * and UriChanged when navigation is about to happen. Both the request-based overloads and the
 * deprecated ones are overridden, so each Android version raises the same events. The
 * request-based error overloads ignore failures for favicon.ico.
 */
using System;
using Android.Webkit;

namespace FenleVik.Client.Droid.Helpers
{
    public class DroidWebClient : WebViewClient
    {
        /// <summary>
        /// Compared with the request's last path segment, so only a request whose path ends in
        /// /favicon.ico is filtered.
        /// </summary>
        private const string FAVICON = "favicon.ico";

        public event EventHandler Error;

        public event EventHandler Loaded;

        public event EventHandler<string> UriChanged;

        public override void OnPageFinished(WebView view, string url) {
            OnLoaded();
            base.OnPageFinished(view, url);
        }

        [Android.Annotation.TargetApi(Value = 23)]
        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            // A failed favicon request is dropped silently and the base is not called; a URL with
            // no path segment does not equal the constant, so its error is reported.
            if (!FAVICON.Equals(request.Url.LastPathSegment)) {
                OnError();
                base.OnReceivedError(view, request, error);
            }
        }

        public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
            if (!FAVICON.Equals(request.Url.LastPathSegment)) {
                OnError();
                base.OnReceivedHttpError(view, request, errorResponse);
            }
        }

        [Obsolete("Deprecated")]
        public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
            // This overload receives no request object, so there is no favicon filter here.
            OnError();
            base.OnReceivedError(view, errorCode, description, failingUrl);
        }

        [Android.Annotation.TargetApi(Value = 24)]
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            // UriChanged fires before the base decision, and the base result is returned
            // unchanged.
            OnUriChanged(request.Url.ToString());
            return base.ShouldOverrideUrlLoading(view, request);
        }

        [Obsolete("deprecated")]
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            OnUriChanged(url);
            return base.ShouldOverrideUrlLoading(view, url);
        }

        private void OnLoaded()
        {
            // The null-conditional invoke makes a missing subscriber a no-op.
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        private void OnError()
        {
            Error?.Invoke(this, EventArgs.Empty);
        }

        private void OnUriChanged(string uri)
        {
            UriChanged?.Invoke(this, uri);
        }
    }
}
