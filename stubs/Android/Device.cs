// Stands in for the phone itself: one UI thread with a work queue, the activity stack, open dialogs, and the small driver API (Launch, WaitIdle, Back, Press, Menu, Texts).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Android.Util;

namespace Android.App
{
    public static class Device
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        internal static readonly object Sync = new object();
        private static Thread thread;
        private static int pending, busy, ran;
        private static Assembly appAssembly;
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly DisplayMetrics Metrics = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920 };

        static Device() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        /// <summary>Raised on the UI thread each time an activity or a presented fragment comes to the front.</summary>
        public static event Action<object> Shown;

        /// <summary>The app's assembly: the one holding the Setup class.</summary>
        public static Assembly AppAssembly
        {
            get => appAssembly ?? (appAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => SafeTypes(a).Any(t => t.Name == "Setup" && t.BaseType?.Name == "MvxAndroidSetup")));
            private set => appAssembly = value;
        }

        public static Activity TopActivity { get { lock (Sync) return Stack.LastOrDefault(); } }

        public static Fragment TopFragment => (TopActivity as FragmentActivity)?.SupportFragmentManager.Top;

        public static Dialog Dialog { get { lock (Sync) return Dialogs.LastOrDefault(); } }

        internal static bool IsUiThread => Thread.CurrentThread == thread;

        /// <summary>Starts the app's [Activity(MainLauncher = true)] activity on the UI thread, after closing what a previous launch left open.</summary>
        public static void Launch(Assembly app)
        {
            AppAssembly = app;
            // The app's Personal folder exists on a phone.
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
            var main = SafeTypes(app).First(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Post(() =>
            {
                TopActivity?.PerformPause();
                lock (Sync)
                {
                    Stack.ForEach(a => a.IsFinishing = true);
                    Stack.Clear();
                    Dialogs.Clear();
                }
                Start(main, null);
            });
        }

        public static void Post(Action action)
        {
            lock (Sync)
            {
                if (thread == null)
                {
                    thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                    thread.Start();
                }
            }
            Interlocked.Increment(ref pending);
            Queue.Add(action);
        }

        public static Task<T> Invoke<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Run(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        /// <summary>Waits until the UI queue is empty, no HTTP request, page or download is in flight, the UI thread ran nothing
        /// and the thread pool at most one item (the host's own periodic work) for a short while.</summary>
        public static bool WaitIdle(int timeoutMs = 30000)
        {
            var watch = Stopwatch.StartNew();
            int quiet = 0, lastRan = -1;
            long lastPool = -1, poolWork = 0;
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                var pool = ThreadPool.CompletedWorkItemCount + ThreadPool.PendingWorkItemCount;
                poolWork += pool - lastPool;
                bool calm = pending == 0 && busy == 0 && ran == lastRan && lastPool >= 0 && poolWork <= 1;
                quiet = calm ? quiet + 1 : 0;
                if (!calm) poolWork = 0;
                if (quiet >= 5) return true;
                lastRan = ran;
                lastPool = pool;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>The back key: cancels the open dialog if it can be cancelled, else goes back in the top activity.</summary>
        public static void Back() => Post(() =>
        {
            var dialog = Dialog;
            if (dialog != null)
            {
                if (dialog.Cancelable) dialog.Cancel();
                return;
            }
            TopActivity?.OnBackPressed();
        });

        /// <summary>Presses the button with this text of the newest open dialog that has one.</summary>
        public static bool Press(string text)
        {
            List<Dialog> open;
            lock (Sync) open = Dialogs.ToList();
            return open.AsEnumerable().Reverse().Any(d => d.Press(text));
        }

        /// <summary>The visible text views of the top activity that hold a text, as "id: text".</summary>
        public static List<string> Texts() => Invoke(() => Texts(TopActivity?.Content).ToList()).Result;

        /// <summary>Taps the item with this title in the top activity's navigation menu.</summary>
        public static bool Menu(string title) => Invoke(() => Support.Design.Widget.NavigationView.In(TopActivity?.Content).Any(n => n.Select(title))).Result;

        private static IEnumerable<string> Texts(Views.View view)
        {
            if (view == null || view.Visibility != Views.ViewStates.Visible) yield break;
            if (view is Widget.TextView text && !string.IsNullOrEmpty(text.Text))
                yield return $"{(view.Id == -1 ? "-" : Content.Res.Resources.Name("id", view.Id))}: {text.Text}";
            if (view is Views.ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var line in Texts(group.GetChildAt(i)))
                        yield return line;
        }

        internal static void Run(Action action)
        {
            if (IsUiThread) action();
            else Post(action);
        }

        internal static void Busy(int delta) => Interlocked.Add(ref busy, delta);

        internal static void RaiseShown(object view) => Shown?.Invoke(view);

        internal static void Start(Type type, Action<Activity> init)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            activity.NoHistory = attribute?.NoHistory ?? false;
            activity.Title = Content.Res.Resources.Text(attribute?.Label);
            init?.Invoke(activity);
            var top = TopActivity;
            top?.PerformPause();
            activity.PerformCreate();
            if (activity.IsFinishing)
            {
                activity.PerformDestroy();
                top?.PerformResume();
                return;
            }
            bool dropped;
            lock (Sync)
            {
                Stack.Add(activity);
                dropped = top != null && top.NoHistory && Stack.Remove(top);
                if (dropped) Gone(top);
            }
            if (dropped) top.PerformDestroy();
            activity.PerformResume();
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            bool wasTop;
            lock (Sync)
            {
                wasTop = Stack.LastOrDefault() == activity;
                Gone(activity);
                if (!Stack.Remove(activity)) return;
            }
            if (wasTop) activity.PerformPause();
            activity.PerformDestroy();
            if (wasTop) TopActivity?.PerformResume();
        }

        /// <summary>A finished activity takes its dialogs with it.</summary>
        private static void Gone(Activity activity)
        {
            activity.IsFinishing = true;
            lock (Sync) Dialogs.RemoveAll(d => d.Owner == activity);
        }

        internal static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.WriteLine("[crash] " + e); }
                finally
                {
                    Interlocked.Increment(ref ran);
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        /// <summary>Counts HTTP requests in flight (any HttpClient of the process) as work WaitIdle waits for.</summary>
        private sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }

            public void OnNext(KeyValuePair<string, object> e) => Busy(e.Key.EndsWith(".Start") ? 1 : e.Key.EndsWith(".Stop") ? -1 : 0);

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        private sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; }).Wait();
        }
    }
}
