/*
 * Wraps the location and permission plugins. GetPosition checks the location permission and, only
 * when it is granted, asks the geolocator for one fix. GetPermission prompts the user when the
 * permission is not yet granted. Callers should run GetPermission first, because GetPosition never
 * prompts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Core.Loggers;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace FenleVik.Core.Helpers
{
    public static class GeoLocator
    {
        private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor(typeof(GeoLocator));

        #region Methods

        /// <summary>
        /// Gets the current position.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The operation's result.</returns>
        public static async Task<Position> GetPosition(TimeSpan timeout = default(TimeSpan), CancellationToken cancellationToken = default(CancellationToken))
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).ConfigureAwait(false);

            // Without a granted permission the result is a position at 0,0 rather than an
            // exception, so callers cannot tell it apart from a real fix at that point.
            if (status != PermissionStatus.Granted)
            {
                return new Position
                {
                    Latitude = 0.0,
                    Longitude = 0.0
                };
            }

            // The default TimeSpan means no timeout, so Timeout.Infinite (-1) is passed;
            // otherwise, for example, 30 seconds becomes 30000 milliseconds.
            int timeoutMilliseconds = Timeout.Infinite;
            if (timeout != default(TimeSpan))
            {
                timeoutMilliseconds = (int)timeout.TotalMilliseconds;
            }

            IGeolocator locator = CrossGeolocator.Current;
            // The accuracy is set on the shared plugin instance, so it stays in effect for any
            // other code using CrossGeolocator.Current.
            locator.DesiredAccuracy = 1000f;

            try
            {
                // Any failure, including a timeout or a cancellation, is caught and turned into
                // the same 0,0 position.
                return await locator.GetPositionAsync(timeoutMilliseconds, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return new Position
                {
                    Latitude = 0.0,
                    Longitude = 0.0
                };
            }
        }

        private static String PositionToString(this Position position)
        {
            return $"GPS: {position.Latitude}, {position.Longitude} (-+ {position.Accuracy}m); A: {position.Altitude} (+-{position.AltitudeAccuracy}m); H: {position.Heading}; S: {position.Speed}";
        }

        /// <summary>
        /// Gets the permission.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        public static async Task GetPermission(CancellationToken cancellationToken = default(CancellationToken))
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).ConfigureAwait(false);

            if (status != PermissionStatus.Granted)
            {
                // The rationale check's result is not used; the request returns a dictionary keyed
                // by permission, read here for Location.
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location).ConfigureAwait(false);
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location).ConfigureAwait(false))[Permission.Location];
            }
        }
        #endregion
    }
}
