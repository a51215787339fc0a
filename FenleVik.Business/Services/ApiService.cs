/*
 * Builds the remote API client on first use and keeps it for later calls. Each request carries a
 * JSON Accept header and a user agent made of the application name, its version and the device's
 * platform, OS version and model. Subclasses can replace the name, the version and the message
 * handler by overriding the virtual methods. The base address comes from the FENLEVIK_API
 * environment variable when it is set, and otherwise from the production constant.
 */
using System.Net.Http;
using System.Text;
using ModernHttpClient;
using FenleVik.Api.Clients;
using FenleVik.Api.Extensions;
using FenleVik.Core.Loggers;
using Plugin.DeviceInfo;
using FenleVik.Core.Helpers;

namespace FenleVik.Business.Services
{
    public class ApiService : IApiService
    {
        private const string FenleVikApiDev = "https://d-mobile-ticketing.transit.example/api/";
        private const string FenleVikApiIntegration = "https://i-mobile-ticketing.transit.example/api/";
        private const string FenleVikApiTesting = "https://r-mobile-ticketing.transit.example/api/";
        private const string FenleVikApiDemo = "https://p-network-mobile-ticketing.transit.example/api/";
        private const string FenleVikApiPreProd = "https://p-network-mobile-ticketing.transit.example/api/";
        private const string FenleVikApiProd = "https://network-mobile-ticketing.transit.example/api/";
        /// <summary>
        /// Fallback base address, used only when the FENLEVIK_API environment variable is unset.
        /// </summary>
        private const string FenleVikApiBaseAddress = FenleVikApiProd;

        static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<ApiService>();

        private FenleVikApi fenleVik;
        /// <summary>
        /// Built by CreateFenleVik on first access and reused afterwards, so any virtual overrides
        /// take effect only if they are in place before that first access.
        /// </summary>
        public FenleVikApi FenleVik => fenleVik ?? (fenleVik = CreateFenleVik());

        public string GetUserAgent()
        {
            // Example: with the default name and version, on a device reporting Android, 10 and
            // Pixel, the result is "FenleVik 0.0 (Android 10; Pixel)".
            var agent = new StringBuilder(GetApplicationName());
            agent.AppendFormat(" {0}", GetApplicationVersion());
            agent.AppendFormat(" ({0} {1}; {2})", CrossDeviceInfo.Current.Platform, CrossDeviceInfo.Current.Version, CrossDeviceInfo.Current.Model);

            return agent.ToString();
        }

        public virtual string GetApplicationName()
        {
            return "FenleVik";
        }

        public virtual string GetApplicationVersion()
        {
            return "0.0";
        }

        /// <summary>
        /// ModernHttpClient's NativeMessageHandler sends requests through the platform's native
        /// networking stack instead of the managed one.
        /// </summary>
        protected virtual HttpClientHandler GetDefaultHandler()
        {
            return new NativeMessageHandler();
        }

        protected virtual FenleVikApi CreateFenleVik()
        {
            var httpClient = new HttpClient(GetDefaultHandler());
            httpClient.AcceptJson();
            httpClient.WithUserAgent(GetUserAgent());

            // The environment variable overrides the compiled-in address.
            return new FenleVikApi(System.Environment.GetEnvironmentVariable("FENLEVIK_API") ?? FenleVikApiBaseAddress, httpClient);
        }
    }
}
