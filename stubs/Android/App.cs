// Stands in for Android.App: activities (life cycle run by Device on the UI thread), the application, dialogs (printed, buttons pressable) and the download manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        private View content;
        private Menu menu;

        public string Title { get; set; }

        public bool IsFinishing { get; internal set; }

        public MenuInflater MenuInflater { get; } = new MenuInflater();

        public IWindowManager WindowManager => Views.WindowManager.Instance;

        internal bool NoHistory { get; set; }

        internal bool Resumed { get; private set; }

        public void SetTitle(int titleId) => Title = GetString(titleId);

        public void SetContentView(int layoutResID) => content = LayoutInflation.Inflate(this, layoutResID, null);

        public T FindViewById<T>(int id) where T : View => content?.FindViewById<T>(id);

        internal View Content => content;

        public void Finish() => Device.Run(() => Device.Finish(this));

        public void RunOnUiThread(Action action) => Device.Run(action);

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        /// <summary>
        /// savedInstanceState is always null here, so OnCreate never gets saved state. Android
        /// passes that state when it recreates an activity.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);

        internal void PerformResume()
        {
            if (Resumed) return;
            Resumed = true;
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
            OnResume();
            var fragments = (this as FragmentActivity)?.SupportFragmentManager;
            fragments?.Resume();
            if (menu == null) OnCreateOptionsMenu(menu = new Menu());
            Device.RaiseShown(this);
            if (fragments?.Top != null) Device.RaiseShown(fragments.Top);
        }

        internal void PerformPause()
        {
            if (!Resumed) return;
            Resumed = false;
            (this as FragmentActivity)?.SupportFragmentManager.Pause();
            OnPause();
        }

        /// <summary>The activity is gone (finished, or left behind by a NoHistory start): its fragments' views, then OnDestroy.</summary>
        internal void PerformDestroy()
        {
            (this as FragmentActivity)?.SupportFragmentManager.DestroyViews();
            OnDestroy();
        }
    }

    /// <summary>Base of the dialogs: Show prints one line and keeps the dialog open until a button is pressed (Device.Press) or it is cancelled.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal Context Owner;
        internal readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        public event EventHandler CancelEvent;

        public string Title { get; internal set; }

        public string Message { get; internal set; }

        public bool Cancelable { get; private set; } = true;

        public bool IsShowing { get { lock (Device.Sync) return Device.Dialogs.Contains(this); } }

        public void SetTitle(string title) => Title = title;

        public void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>
        /// Ignored in this stub. On Android it sets whether a touch outside the window cancels the
        /// dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void Show()
        {
            lock (Device.Sync) Device.Dialogs.Add(this);
            Console.WriteLine(Line);
        }

        public void Dismiss()
        {
            lock (Device.Sync) Device.Dialogs.Remove(this);
        }

        /// <summary>
        /// The same as Dismiss in this stub, unlike Android, where Hide only hides the window and
        /// leaves the dialog undismissed.
        /// </summary>
        public void Hide() => Dismiss();

        internal void Cancel()
        {
            Dismiss();
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        internal bool Press(string text)
        {
            var button = Buttons.FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button.Text == null) return false;
            Device.Post(() =>
            {
                Dismiss();
                button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            });
            return true;
        }

        protected virtual string Line => $"[dialog] {Title} | {Message} | buttons: {string.Join(", ", Buttons.Select(b => b.Text))}";
    }

    public class AlertDialog : Dialog
    {
        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) => dialog.Owner = context;

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetTitle(int titleId) => SetTitle(Text(titleId));

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(Text(messageId));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -1, handler);

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(Text(textId), -1, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -2, handler);

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(Text(textId), -2, handler);

            public AlertDialog Show()
            {
                var shown = new AlertDialog { Title = dialog.Title, Message = dialog.Message, Owner = dialog.Owner };
                shown.Buttons.AddRange(dialog.Buttons.OrderBy(b => -b.Which));
                shown.Show();
                return shown;
            }

            private Builder Button(string text, int which, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.RemoveAll(b => b.Which == which);
                dialog.Buttons.Add((text, which, handler));
                return this;
            }

            private static string Text(int id) => Content.Res.Resources.Instance.GetString(id);
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) => Owner = context;

        public void SetMessage(string message) => Message = message;

        protected override string Line => $"[progress] {Message}";
    }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
        {
            Owner = context;
            var date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            Title = "date";
            Message = date.ToString("yyyy-MM-dd");
            Buttons.Add(("OK", -1, (s, e) => callBack?.Invoke(this, new DateSetEventArgs(date))));
            Buttons.Add(("Cancel", -2, null));
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) => Date = date;

            public DateTime Date { get; }
        }
    }

    public enum DownloadVisibility { VisibleNotifyCompleted = 1 }

    /// <summary>Downloads in the background into external storage and prints a line when done.</summary>
    public class DownloadManager : Java.Lang.Object
    {
        private static readonly HttpClient Http = new HttpClient();
        private static long lastId;

        public long Enqueue(Request request)
        {
            var id = Interlocked.Increment(ref lastId);
            Device.Busy(1);
            Task.Run(async () =>
            {
                try
                {
                    var message = new HttpRequestMessage(HttpMethod.Get, request.Uri.ToString());
                    foreach (var header in request.Headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using (var response = await Http.SendAsync(message).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        Directory.CreateDirectory(Path.GetDirectoryName(request.Destination));
                        File.WriteAllBytes(request.Destination, await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                    }
                    Console.WriteLine($"[download] {request.Destination}");
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[download failed] {request.Uri}: {e.Message}");
                }
                finally
                {
                    Device.Busy(-1);
                }
            });
            return id;
        }

        public class Request : Java.Lang.Object
        {
            internal readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

            public Request(Net.Uri uri) => Uri = uri;

            internal Net.Uri Uri { get; }

            internal string Destination { get; private set; }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                // As on Android, subPath is an encoded path appended to the folder's URI ("%20" is a space).
                Destination = Path.Combine(OS.Environment.GetExternalStoragePublicDirectory(dirType).AbsolutePath, System.Uri.UnescapeDataString(subPath));
                return this;
            }

            public Request AddRequestHeader(string header, string value)
            {
                Headers[header] = value;
                return this;
            }

            /// <summary>
            /// The visibility is ignored here and no notification appears. Android's
            /// DownloadManager shows one according to this setting.
            /// </summary>
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
        }
    }
}
