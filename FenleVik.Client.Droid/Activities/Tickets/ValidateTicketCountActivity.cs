/*
 * Declares the ticket-count screen for ValidateTicketCountViewModel with its layout and an
 * action-bar button. Unlike the validation screen, it does not set NoHistory, so it keeps its
 * back-stack entry.
 */
using Android.App;
using Android.OS;
using Android.Views;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(Label = "@string/ValidateTicketCount_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, 
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ValidateTicketCountActivity : ActivityBase<ValidateTicketCountViewModel>
    {
        protected override int LayoutResource => Resource.Layout.ValidateTicketCountView;
        protected override bool IsActionBarButtonEnable => true;
        protected override bool CanBeClearedFromHistory => true;

        /// <summary>
        /// Any menu item, including the up button, finishes the activity.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }
    }
}
