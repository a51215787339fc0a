/*
 * Asks the server for its current time and keeps AppSettings in step with it. On success it stores
 * the server time, the offset from the local UTC clock, and clears IsConnectionRequired. If the
 * network call fails and no sync was ever stored, it falls back to local time so callers still get
 * a usable value.
 */
using System;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Miscellaneous service
    /// </summary>
    public class MiscService : IMiscService
    {
        /// <summary>
        ///     Logger
        /// </summary>
        private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<MiscService>();

        private readonly IApiService apiService;

        /// <summary>
        ///     Constructor
        /// </summary>
        public MiscService(IApiService apiService)
        {
            this.apiService = apiService;
        }

        /// <summary>
        ///     Retrieves remote server's datetime
        /// </summary>
        /// <returns>Datetime of remote server</returns>
        public async Task<DateTime> GetDateTime()
        {
            // Starts from the last stored sync, which is what is returned when the network call
            // fails after an earlier sync succeeded.
            DateTime dateSync = AppSettings.LastDateTimeSync;

            try
            {
                // Set before the call and cleared only on success or on the first-ever fallback,
                // so a failed call after an earlier sync leaves it true.
                AppSettings.IsConnectionRequired = true;
                dateSync = await apiService.FenleVik.Misc.GetDateTime().ConfigureAwait(false);

                var now = DateTime.UtcNow;

                // Server time minus local UTC time, in milliseconds: server 12:00:05.000 and local
                // 12:00:00.000 give 5000.
                AppSettings.DateTimeDelta = (int)(dateSync - now).TotalMilliseconds;
                AppSettings.LastDateTimeSync = dateSync;
                AppSettings.IsConnectionRequired = false;
            }
            catch (FenleVikNetworkException)
            {
                // Only when no sync has ever been stored does the catch write a fallback, using
                // delta 1 and the local Now time; otherwise the stale value stands.
                if (dateSync == DateTime.MinValue)
                {
                    AppSettings.DateTimeDelta = 1;
                    AppSettings.LastDateTimeSync = dateSync = Now.DateTime;
                    AppSettings.IsConnectionRequired = false;
                }
            }

            return dateSync;
        }
    }
}
