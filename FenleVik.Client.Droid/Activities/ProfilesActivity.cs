/*
 * Declares the portrait, single-top cart profiles screen, which inflates the Profiles layout and
 * leaves all behaviour to SubActivityBase and ProfilesViewModel.
 */
using Android.App;
using Android.Content.PM;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        Label = "@string/CartProfiles_Title",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProfilesActivity : SubActivityBase<ProfilesViewModel>
    {
        protected override int LayoutResource
        {
            get { return Resource.Layout.Profiles; }
        }
    }
}
