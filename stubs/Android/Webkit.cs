// Stands in for Android.Webkit: a WebView that loads its URL over HTTP, follows redirects and meta refreshes itself, and reports each page, redirect and error to its WebViewClient on the UI thread.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Webkit
{
    public enum ClientError { HostLookup = -2, Connect = -6, Timeout = -8 }

    public interface IWebResourceRequest
    {
        Net.Uri Url { get; }

        bool IsForMainFrame { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(ClientError errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public ClientError ErrorCode { get; }

        public string Description { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        internal WebResourceResponse(int statusCode) => StatusCode = statusCode;

        public int StatusCode { get; }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool BuiltInZoomControls { get; set; }

        public bool DisplayZoomControls { get; set; }

        /// <summary>
        /// Turning this on runs no script here. Pages are only fetched as text, and only a meta
        /// refresh is followed.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        /// <summary>
        /// Returns false without calling the string overload. Android's default passes the
        /// request's URL on to that overload.
        /// </summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        [Obsolete]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        /// <summary>As on Android 6+: a main-frame error is also reported through the older overload.</summary>
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            if (request.IsForMainFrame) OnReceivedError(view, error.ErrorCode, error.Description, request.Url.ToString());
        }

        [Obsolete]
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
        }
    }

    public class WebView : View
    {
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
        private WebViewClient client = new WebViewClient();
        private CancellationTokenSource loading;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The page shown (or being loaded).</summary>
        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url)
        {
            loading?.Cancel();
            var cancel = loading = new CancellationTokenSource();
            Device.Busy(1);
            Task.Run(() => Load(url, cancel.Token)).ContinueWith(t => Device.Busy(-1));
        }

        private async Task Load(string url, CancellationToken cancel)
        {
            for (int hop = 0; hop < 20 && url != null && !cancel.IsCancellationRequested; hop++)
            {
                var request = new Request(url);
                if (hop > 0 && await Device.Invoke(() => client.ShouldOverrideUrlLoading(this, request))) return;
                await Device.Invoke(() =>
                {
                    Url = url;
                    // The favicon is always null here.
                    client.OnPageStarted(this, url, null);
                    return 0;
                });
                HttpResponseMessage response;
                string html;
                try
                {
                    response = await Http.GetAsync(url, cancel);
                    html = await response.Content.ReadAsStringAsync();
                }
                catch (Exception e) when (!cancel.IsCancellationRequested)
                {
                    var code = e is TaskCanceledException ? ClientError.Timeout
                        : e.InnerException is SocketException s && (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.TryAgain) ? ClientError.HostLookup : ClientError.Connect;
                    await Device.Invoke(() =>
                    {
                        client.OnReceivedError(this, request, new WebResourceError(code, e.Message));
                        client.OnPageFinished(this, url);
                        return 0;
                    });
                    return;
                }
                var status = (int)response.StatusCode;
                if (status >= 300 && status < 400 && response.Headers.Location != null)
                {
                    url = new Uri(new Uri(url), response.Headers.Location).ToString();
                    continue;
                }
                await Device.Invoke(() =>
                {
                    if (status >= 400) client.OnReceivedHttpError(this, request, new WebResourceResponse(status));
                    client.OnPageFinished(this, url);
                    return 0;
                });
                url = MetaRefresh(html, url);
            }
        }

        /// <summary>The target of &lt;meta http-equiv="refresh" content="0;url=..."&gt;, or null.</summary>
        private static string MetaRefresh(string html, string baseUrl)
        {
            foreach (Match meta in Regex.Matches(html ?? "", @"<meta\b[^>]*>", RegexOptions.IgnoreCase))
            {
                if (!Regex.IsMatch(meta.Value, @"http-equiv\s*=\s*[""']?refresh", RegexOptions.IgnoreCase)) continue;
                var target = Regex.Match(meta.Value, @"content\s*=\s*[""'][^""']*?url\s*=\s*'?([^""'>]+)", RegexOptions.IgnoreCase);
                if (target.Success) return new Uri(new Uri(baseUrl), WebUtility.HtmlDecode(target.Groups[1].Value.Trim())).ToString();
            }
            return null;
        }

        private sealed class Request : IWebResourceRequest
        {
            public Request(string url) => Url = Net.Uri.Parse(url);

            public Net.Uri Url { get; }

            /// <summary>
            /// Only main-frame requests are made here. The images, scripts and frames of a page are
            /// never fetched.
            /// </summary>
            public bool IsForMainFrame => true;
        }
    }
}
