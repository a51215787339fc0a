/*
 * Asks for storage permission when it is not already granted, and reports whether it ends up
 * granted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Core.Loggers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace FenleVik.Core.Helpers
{
    public static class PermissionHelper
    {
        private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor(typeof(PermissionHelper));

        #region Methods
        /// <summary>
        /// Checks the user's storage permission, requesting it when not granted.
        /// </summary>
        /// <returns>The permission.</returns>
        public static async Task<bool> CheckPermissionStorage(TimeSpan timeout = default(TimeSpan), CancellationToken cancellationToken = default(CancellationToken))
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage).ConfigureAwait(false);

            if (status != PermissionStatus.Granted)
            {
                // The request returns a dictionary of results keyed by permission, and only the
                // Storage entry is read.
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage).ConfigureAwait(false))[Permission.Storage];
            }

            // Any status other than Granted after the request, such as denied or unknown, gives
            // false.
            if (status != PermissionStatus.Granted)
            {
                return false;

            }
            return true;
        }
        #endregion
    }
}
