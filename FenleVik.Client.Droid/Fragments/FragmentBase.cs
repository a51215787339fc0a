/*
 * Base for the app's MvvmCross fragments. It inflates the subclass's layout with bindings and
 * tells the view model when the page becomes visible or hidden. On resume it pushes the page's
 * menu position and title to the hosting MainActivity. Subclasses supply FragmentId and may
 * override MenuPosition and TitleId, where -1 means "leave unchanged".
 */
using Android.Views;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Droid.Activities;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using Android.App;

namespace FenleVik.Client.Droid.Fragments
{
    public abstract class FragmentBase<TViewModel> : MvxFragment<TViewModel> where TViewModel : ViewModelBase
    {
        protected FragmentBase()
        {
            // The instance is kept across configuration changes, so the fragment and its view
            // model survive rotation while the view is rebuilt.
            RetainInstance = true;
        }

        /// <summary>
        /// -1 is the sentinel for "no menu entry"; UpdateFragmentInfo skips the menu update for it.
        /// </summary>
        protected virtual int MenuPosition { get { return -1; } }

        /// <summary>
        /// -1 is the sentinel for "no title"; UpdateFragmentInfo leaves the activity title
        /// unchanged for it.
        /// </summary>
        protected virtual int TitleId { get { return -1; } }

        protected abstract int FragmentId { get; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The base inflation result is discarded; the returned view is the binding-aware
            // inflation of FragmentId with no parent root.
            return this.BindingInflate(FragmentId, null);
        }

        public override void OnResume()
        {
            base.OnResume();
            // OnVisible runs after the base resume and before the host activity's menu and title
            // are updated.
            ViewModel.OnVisible();

            UpdateFragmentInfo();
        }

        public override void OnPause()
        {
            base.OnPause();
            // OnHidden runs on every pause, matching the OnVisible call in OnResume.
            ViewModel.OnHidden();
        }

        private void UpdateFragmentInfo()
        {
            // Only a MainActivity host gets menu and title updates; any other host is left
            // untouched.
            var mainActivity = Activity as MainActivity;
            if (mainActivity == null)
                return;

            if (MenuPosition != -1)
                mainActivity.UpdateMenuPosition(MenuPosition);
            if (TitleId != -1)
                mainActivity.SetTitle(TitleId);
        }
    }
}
