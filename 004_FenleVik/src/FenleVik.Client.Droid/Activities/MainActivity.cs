using Android.App;
using Android.Content.PM;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities
{
    /// <summary>
    /// Host of the main pages (home, catalog, cart in <c>pages</c>; tickets, orders, profile in <c>content_frame</c>).
    /// </summary>
    [Activity(Label = "@string/app_name", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : ActivityBase<MainViewModel>
    {
        protected override int LayoutResource => Resource.Layout.Main;

        /// <summary>
        /// Position in the main menu of the page shown.
        /// </summary>
        public int MenuPosition { get; private set; } = -1;

        public void UpdateMenuPosition(int position)
        {
            MenuPosition = position;
        }
    }
}
