/*
 * Shows a confirmation dialog as soon as the activity is created. Confirming calls the view
 * model's LogOutImpl, while the negative button or cancelling the dialog finishes the activity.
 * NoHistory keeps the activity off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities
{
    /// <summary>
    /// Asks the user to confirm the log-out, then runs it; cancelling goes back.
    /// </summary>
    [Activity(Label = "@string/LogOut_Title", NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LogoutActivity : ActivityBase<LogoutViewModel>
    {
        protected override int LayoutResource => Resource.Layout.Logout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var dialog = new AlertDialog.Builder(this)
                .SetTitle(Resource.String.LogOut_Title)
                .SetMessage(Resource.String.LogOut_Message)
                .SetPositiveButton(Resource.String.Menu_LogOut, (s, e) => ViewModel.LogOutImpl())
                .SetNegativeButton(Resource.String.No, (s, e) => Finish())
                .Show();
            // Back or a tap outside cancels the dialog; this handler then finishes the activity,
            // so it does not stay open with no dialog.
            dialog.CancelEvent += (s, e) => Finish();
        }
    }
}
