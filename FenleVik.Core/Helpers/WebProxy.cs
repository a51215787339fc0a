using System;
using System.Net;

namespace FenleVik.Core.Helpers
{
    /// <summary>
    /// Make it easier to cache an HttpClient with a specific proxy.
    /// </summary>
    public class WebProxy : IWebProxy
    {
        private readonly Uri proxyUri;
        public ICredentials Credentials { get; set; }

        public WebProxy(Uri proxyUri, ICredentials credentials)
        {
            this.proxyUri = proxyUri;
            Credentials = credentials;
        }

        /// <summary>
        /// Every destination goes through the same proxy.
        /// </summary>
        public Uri GetProxy(Uri destination)
        {
            return proxyUri;
        }

        /// <summary>
        /// No host is ever bypassed, including local addresses.
        /// </summary>
        public bool IsBypassed(Uri host)
        {
            return false;
        }
    }
}
