// Stands in for the Plugin.Geolocator package (Xam.Plugin.Geolocator): this machine has no GPS and reports the fixed position (0, 0).
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }

        Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken cancellationToken);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new FixedGeolocator();

        private class FixedGeolocator : IGeolocator
        {
            public double DesiredAccuracy { get; set; } = 100;

            public Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The timeout is ignored and the result comes at once, unlike the package, which
                // waits for a fix; Accuracy echoes DesiredAccuracy.
                return Task.FromResult(new Position { Accuracy = DesiredAccuracy });
            }
        }
    }
}
