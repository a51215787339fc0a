// Stands in for the Plugin.DeviceInfo package (Xam.Plugin.DeviceInfo): describes this machine as the app's Android device.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS
    }
}

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        /// <summary>Stable id of this machine (from /etc/machine-id, else the machine name), 16 hex digits like an Android id.</summary>
        public string Id { get; } = MakeId();

        public Platform Platform => Platform.Android;

        public string Version => Environment.OSVersion.Version.ToString();

        public string Model => Environment.MachineName;

        private static string MakeId()
        {
            string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
            return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
        }
    }
}
