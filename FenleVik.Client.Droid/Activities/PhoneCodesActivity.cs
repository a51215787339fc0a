using Android.App;
using Android.Content.PM;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities
{
    /// <summary>
    /// SingleTop reuses this instance when it is launched again while on top, instead of stacking a
    /// second copy.
    /// </summary>
    [Activity(
        Label = "@string/PhoneCodes_Title",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class PhoneCodesActivity : SubActivityBase<PhoneCodesViewModel>
    {
        protected override int LayoutResource
        {
            get { return Resource.Layout.phone_codes; }
        }
    }
}
