// Stands in for the Android support libraries' app parts: Fragment, FragmentActivity, FragmentManager (fragments in their containers, back stack), ActivityCompat, AppCompatActivity, ActionBar, AlertDialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        private FragmentManager child;
        private bool viewDestroyed;

        /// <summary>
        /// Stored but read nowhere in this stub, whereas on Android a retained fragment survives
        /// the re-creation of its activity.
        /// </summary>
        public bool RetainInstance { get; set; }

        public FragmentActivity Activity => Manager?.Activity;

        public Context Context => Activity;

        public Content.Res.Resources Resources => Content.Res.Resources.Instance;

        public Views.View View { get; private set; }

        public FragmentManager ChildFragmentManager => child ?? (child = new FragmentManager(null, this));

        internal FragmentManager Manager { get; set; }

        internal ViewGroup Container { get; private set; }

        internal bool Resumed { get; private set; }

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        internal void CreateView(ViewGroup container)
        {
            Container = container;
            // OnCreate always gets a null bundle here, whereas Android passes the saved state when
            // a fragment is re-created.
            OnCreate(null);
            View = OnCreateView(LayoutInflater.Instance, container, null);
        }

        internal void PerformResume()
        {
            if (Resumed) return;
            Resumed = true;
            OnResume();
            child?.Resume();
        }

        internal void PerformPause()
        {
            if (!Resumed) return;
            Resumed = false;
            child?.Pause();
            OnPause();
        }

        /// <summary>The view is dropped for good (the fragment is removed, or its activity is destroyed): OnDestroyView runs once.</summary>
        internal void PerformDestroyView()
        {
            if (View == null || viewDestroyed) return;
            viewDestroyed = true;
            child?.DestroyViews();
            OnDestroyView();
        }
    }

    public class FragmentActivity : Activity
    {
        public FragmentActivity() => SupportFragmentManager = new FragmentManager(this, null);

        public FragmentManager SupportFragmentManager { get; }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
        }
    }

    /// <summary>The fragments of an activity (or of a parent fragment) with their views in their containers, and the back stack.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        private readonly Fragment parent;
        private readonly List<Fragment> added = new List<Fragment>();
        private readonly List<Fragment> presented = new List<Fragment>();
        private readonly List<(Fragment Shown, Fragment Replaced)> backStack = new List<(Fragment, Fragment)>();

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            this.activity = activity;
            this.parent = parent;
        }

        /// <summary>The fragment shown last by the presenter and still there.</summary>
        internal Fragment Top => presented.LastOrDefault(added.Contains);

        internal FragmentActivity Activity => activity ?? parent?.Activity;

        private bool Resumed => activity?.Resumed ?? parent.Resumed;

        public bool PopBackStackImmediate()
        {
            if (backStack.Count == 0) return false;
            var (shown, replaced) = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            Remove(shown);
            if (replaced != null && !added.Contains(replaced))
            {
                added.Add(replaced);
                replaced.Container?.AddView(replaced.View);
                if (Resumed) replaced.PerformResume();
            }
            if (Resumed && Top != null) Device.RaiseShown(Top);
            return true;
        }

        /// <summary>Puts the fragment in the container in place of the one there (kept for Back when addToBackStack).</summary>
        internal void Replace(int containerId, Fragment fragment, bool addToBackStack)
        {
            // Replace takes effect at once here, and a missing container throws
            // InvalidOperationException, whereas Android commits replace transactions
            // asynchronously and reports a missing container with IllegalArgumentException.
            var container = Activity.FindViewById<ViewGroup>(containerId) ?? throw new InvalidOperationException($"No view found for id 0x{containerId:x} for fragment {fragment.GetType().Name}");
            var old = added.LastOrDefault(f => f.Container == container);
            if (old != null)
            {
                added.Remove(old);
                old.PerformPause();
                container.RemoveView(old.View);
            }
            Add(fragment, container);
            presented.Add(fragment);
            if (addToBackStack) backStack.Add((fragment, old));
            else old?.PerformDestroyView();
            if (Resumed) Device.RaiseShown(fragment);
        }

        internal void Add(Fragment fragment, ViewGroup container)
        {
            fragment.Manager = this;
            added.Add(fragment);
            fragment.CreateView(container);
            if (fragment.View != null) container?.AddView(fragment.View);
            if (Resumed) fragment.PerformResume();
        }

        internal void Remove(Fragment fragment)
        {
            if (!added.Remove(fragment)) return;
            fragment.PerformPause();
            fragment.Container?.RemoveView(fragment.View);
            fragment.PerformDestroyView();
        }

        internal IEnumerable<Fragment> Fragments => added.ToList();

        internal void Resume()
        {
            foreach (var f in added.ToList()) f.PerformResume();
        }

        internal void Pause()
        {
            foreach (var f in added.ToList()) f.PerformPause();
        }

        /// <summary>Drops the views of the fragments shown and of those kept for Back, as when the activity is destroyed.</summary>
        internal void DestroyViews()
        {
            foreach (var f in added.Concat(backStack.Select(b => b.Replaced)).Where(f => f != null).Distinct().ToList()) f.PerformDestroyView();
        }
    }

    public static class ActivityCompat
    {
        /// <summary>Every permission is granted; the activity gets the result as on a phone.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Device.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing in this stub, whereas on Android it shows the up arrow in the action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }
    }

    public class AppCompatActivity : V4.App.FragmentActivity
    {
        /// <summary>
        /// Never null here, whereas AppCompat's SupportActionBar is null when the theme has no
        /// action bar and no toolbar was set.
        /// </summary>
        public ActionBar SupportActionBar { get; } = new ActionBar();

        /// <summary>
        /// Ignores the toolbar, whereas AppCompat makes it the activity's action bar.
        /// </summary>
        public void SetSupportActionBar(V7.Widget.Toolbar toolbar)
        {
        }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context)
            {
            }
        }
    }
}
