/*
 * Runs the login screen for a LogInViewModel and turns the view model's Error events into feedback
 * on the screen. Credential and lock errors fill an inline error card, NoInternet shows a toast,
 * and PasswordExpired opens a dialog whose OK button runs LogOut. Back presses never close the
 * screen; they run StayOnPage instead. OnResume tells the view model the screen is visible again.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;

namespace FenleVik.Client.Droid.Activities.Customer
{
    /// <summary>
    /// NoHistory keeps this screen out of the back stack once the user leaves it, and SingleTop
    /// reuses an instance already on top instead of creating a new one.
    /// </summary>
    [Activity(Label = "@string/LogIn_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, NoHistory = true)]
    public class LogInActivity : ActivityBase<LogInViewModel>
    {
        private TextView errorTextView;
        private CardView errorLayout;

        protected override int LayoutResource => Resource.Layout.LogInView;
        protected override bool IsActionBarButtonEnable => true;
        protected override bool CanBeClearedFromHistory => true;
        protected override int LoadingMessageId => Resource.String.LoginView_LoginInProgress_Message;

        /// <summary>
        /// Looked up on first use and cached in the backing field. A lookup that returns null is
        /// retried on the next access, because the null-coalescing check sees null again.
        /// </summary>
        private TextView ErrorTextView => errorTextView ??
                                          (errorTextView = FindViewById<TextView>(Resource.Id.LogIn_Error_Label));
        private CardView ErrorLayout => errorLayout ??
                                        (errorLayout =
                                            FindViewById<CardView>(Resource.Id.LogIn_Error_Layout));

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ViewModel.Error += OnViewModelError;
            SetActionBarButton(ViewModel.CanChangeUsername);
        }

        private void OnResetPasswordError(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Only the PasswordExpired branch moves to the UI thread through RunOnUiThread; the other
        /// branches set view properties on whichever thread raises Error. WrongAccount reuses the
        /// wrong-password text.
        /// </summary>
        private void OnViewModelError(object sender, LogInViewModel.ErrorType error)
        {
            int message = 0;

            switch (error)
            {
                case LogInViewModel.ErrorType.WrongUsername:
                    message = Resource.String.LoginView_WrongLogin_Message;
                    ErrorTextView.Text = Resources.GetString(message);
                    ErrorLayout.Visibility = ViewStates.Visible;
                    break;

                case LogInViewModel.ErrorType.WrongPassword:
                    message = Resource.String.LoginView_WrongPassword_Message;
                    ErrorTextView.Text = Resources.GetString(message);
                    ErrorLayout.Visibility = ViewStates.Visible;
                    break;

                case LogInViewModel.ErrorType.NoInternet:

                    ErrorNotifier.ShowToast(this, Resource.String.Error_NoInternet, ToastLength.Long);
                    break;

                case LogInViewModel.ErrorType.WrongAccount:
                    message = Resource.String.LoginView_WrongPassword_Message;
                    ErrorTextView.Text = Resources.GetString(message);
                    ErrorLayout.Visibility = ViewStates.Visible;
                    break;

                case LogInViewModel.ErrorType.PasswordExpired:
                    RunOnUiThread(ShowOtpError);
                    break;
                case LogInViewModel.ErrorType.AccountLocked:
                    message = Resource.String.LoginView_AccountLocked_Message;
                    ErrorTextView.Text = Resources.GetString(message);
                    ErrorLayout.Visibility = ViewStates.Visible;
                    break;
                // An unlisted value still shows the wrong-login text and reveals the card before
                // ArgumentOutOfRangeException is thrown back to the code raising Error.
                default:
                    message = Resource.String.LoginView_WrongLogin_Message;
                    ErrorTextView.Text = Resources.GetString(message);
                    ErrorLayout.Visibility = ViewStates.Visible;
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }
        }

        /// <summary>
        /// OK runs LogOut only when its CanExecute allows it. The dialog has no negative button.
        /// </summary>
        private void ShowOtpError()
        {
            var dialog = new AlertDialog.Builder(this);

            string title = Resources.GetString(Resource.String.PasswordExpiredTitle_Label);
            string message = Resources.GetString(Resource.String.PasswordExpiredMessage_Label);

            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetPositiveButton("OK", async (s, args) =>
            {
                if (ViewModel.LogOut.CanExecute())
                    await ViewModel.LogOut.ExecuteAsync();
            });

            dialog.Show();
        }

        /// <summary>
        /// Overrides the default back behaviour, so the activity is not finished here. StayOnPage
        /// runs on a thread-pool task that is not awaited, so any exception it throws stays inside
        /// that task.
        /// </summary>
        public override void OnBackPressed()
        {
            Task.Run(async
                () => await ViewModel.StayOnPage.ExecuteAsync());
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.OnVisible();
        }
    }
}
