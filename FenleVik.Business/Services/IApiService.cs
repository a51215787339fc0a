using FenleVik.Api.Clients;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Api service
    /// </summary>
    public interface IApiService
    {
        /// <summary>
        ///     Gets the FenleVik Api model
        /// </summary>
        FenleVikApi FenleVik { get; }

        /// <summary>
        ///     Gets the user agent to use in requests
        /// </summary>
        /// <returns>User agent</returns>
        string GetUserAgent();

        /// <summary>
        ///     Gets the application name
        /// </summary>
        /// <returns>Application name</returns>
        string GetApplicationName();

        /// <summary>
        ///     Gets the application version
        /// </summary>
        /// <returns>Application version</returns>
        string GetApplicationVersion();
    }
}
