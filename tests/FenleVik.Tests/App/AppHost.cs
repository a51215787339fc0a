using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using FenleVik.Server;
using MvvmCross.Droid.Views;
using Xunit;

namespace FenleVik.Tests.App
{
    /// <summary>The server in-process, a fresh HOME, and the app launched as stubs/Phone launches it.</summary>
    public sealed class AppHost : IAsyncDisposable
    {
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

        public ServerHost Server { get; } = ServerHost.Start("http://127.0.0.1:0");

        public AppHost()
        {
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("FENLEVIK_API", Server.BaseUrl + "api/");
            Device.Launch(typeof(FenleVik.Client.Droid.Setup).Assembly);
            Assert.True(Device.WaitIdle());
        }

        /// <summary>The view shown last.</summary>
        public static object TopView => (object)Device.TopFragment ?? Device.TopActivity;

        public static object ViewModel => ((IMvxAndroidView)TopView).ViewModel;

        public async ValueTask DisposeAsync()
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Environment.SetEnvironmentVariable("FENLEVIK_API", null);
            await Server.DisposeAsync();
        }
    }
}
