using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using FenleVik.Server;
using MvvmCross.Droid.Views;
using Xunit;

namespace FenleVik.Tests.App
{
    /// <summary>The server in-process, a fresh HOME, and the app launched and driven as stubs/Phone does; what it prints is kept.</summary>
    public sealed class AppHost : IAsyncDisposable
    {
        /// <summary>
        /// HOME and Console.Out are process-wide and are restored in DisposeAsync.
        /// </summary>
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly TextWriter oldOut = Console.Out;
        private readonly StringWriter output = new StringWriter();

        /// <summary>
        /// Port 0 lets the OS pick a free port. BaseUrl holds the real one.
        /// </summary>
        public ServerHost Server { get; } = ServerHost.Start("http://127.0.0.1:0");

        public AppHost()
        {
            // A fresh random directory per host, so settings and files never carry over between
            // tests.
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("FENLEVIK_API", Server.BaseUrl + "api/");
            // The app writes from several threads.
            Console.SetOut(TextWriter.Synchronized(output));
            Launch();
        }

        /// <summary>The view shown last.</summary>
        public static object TopView => (object)Device.TopFragment ?? Device.TopActivity;

        /// <summary>
        /// This is null when the top view is not an MvvmCross view.
        /// </summary>
        public static object ViewModel => (TopView as IMvxAndroidView)?.ViewModel;

        /// <summary>All the app and the phone printed so far.</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>The server's one account.</summary>
        public Account Account => ((List<Account>)typeof(ServerState).GetField("accounts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server.State)).Single();

        /// <summary>The code of the last SMS the server sent.</summary>
        public string SmsCode => Server.State.Otps.Values.Last().Code;

        /// <summary>Starts (or restarts, on the same HOME) the app as stubs/Phone does.</summary>
        public void Launch()
        {
            FenleVik.Phone.Program.Start();
            Device.WaitIdle();
        }

        /// <summary>Types the user's lines into stubs/Phone, one by one, and returns what the phone printed meanwhile.</summary>
        public string Do(params string[] lines)
        {
            // Only output written after this offset is returned.
            int start = output.GetStringBuilder().Length;
            foreach (var line in lines)
            {
                FenleVik.Phone.Program.Do(line);
                Device.WaitIdle();
            }
            lock (output) return output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
        }

        /// <summary>Waits (at most 30 s) for what the app does in the background: Device.WaitIdle can return while one long SQLite call runs.</summary>
        public static void Until(Func<bool> condition)
        {
            // The condition runs on the UI thread. After 30 s the loop gives up without failing,
            // so the caller's assertion reports the state.
            for (var watch = Stopwatch.StartNew(); !Device.Invoke(condition).Result && watch.ElapsedMilliseconds < 30000;)
                Thread.Sleep(50);
        }

        /// <summary>The view model of the view shown last, once it is a T that is ready.</summary>
        public static T Shown<T>(Func<T, bool> ready = null)
        {
            Until(() => ViewModel is T vm && (ready == null || ready(vm)));
            // After a timeout this fails and shows the actual view model.
            return Assert.IsType<T>(ViewModel);
        }

        /// <summary>The objects whose handlers the event <paramref name="name"/> of <paramref name="source"/> holds.</summary>
        public static object[] Listeners(object source, string name) =>
            (source.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source) as Delegate)?.GetInvocationList().Select(d => d.Target).ToArray() ?? new object[0];

        /// <summary>Activates the phone with the SMS code the server sent, and lands on the sign-up choice.</summary>
        public void Activate(string number = "612345678")
        {
            Do($"set PhoneNumber {number}", "tap Next");
            Do($"set Code {SmsCode}", "tap Next");
            // Also wait for the Uuid, which can be stored after the screen appears.
            Shown<FenleVik.Client.Core.ViewModels.User.SignUpAskViewModel>(_ => FenleVik.Core.Helpers.AppSettings.Uuid != null);
        }

        public async ValueTask DisposeAsync()
        {
            Console.SetOut(oldOut);
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Environment.SetEnvironmentVariable("FENLEVIK_API", null);
            await Server.DisposeAsync();
        }
    }
}
