/*
 * Handles the screen that sends a forgotten username. Validation and lookup errors from the view
 * model go into an inline error card, and network errors go into a toast. A change of the success
 * property opens a confirmation dialog, and a change of the loading flag toggles a progress
 * layout. Back, up and the dialog's OK each return to the login screen through the view model.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Platform.WeakSubscription;
using System;
using Android.Support.V7.Widget;
using FenleVik.Client.Core;

namespace FenleVik.Client.Droid.Activities.Customer
{
    /// <summary>
    /// Same launch setup as the password-reset screen: portrait only, resized for the soft
    /// keyboard, one instance on top and no back-stack entry.
    /// </summary>
    [Activity(Label = "@string/SendUsername_Title", LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class SendUsernameActivity : ActivityBase<SendUsernameViewModel>
    {
        private TextView errorTextView;
        private CardView errorLayout;
        /// <summary>
        /// The fields keep the weak subscriptions from OnCreate alive; if these tokens were
        /// dropped, the success and loading-bar handlers could stop firing.
        /// </summary>
        private IDisposable sucessToken;
        private IDisposable showLoadingBarToken;

        protected override int LayoutResource => Resource.Layout.SendUsernameActivity;
        protected override bool IsActionBarButtonEnable => true;
        /// <summary>
        /// Lets a close message from elsewhere finish this activity; the base class subscribes in
        /// its OnCreate.
        /// </summary>
        protected override bool CanBeClearedFromHistory => true;

        /// <summary>
        /// Whatever item is selected, the login-screen command is started on a background task, and
        /// the item is reported handled right away.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // When the icon in the action bar is clicked go back to the last Screen
            System.Threading.Tasks.Task.Run(async () =>
            {
                await ViewModel.ShowLoginScreen.ExecuteAsync().ConfigureAwait(false);
            });
            
            return true;
        }

        /// <summary>
        /// Looked up once and cached; reading it before the layout is set in base.OnCreate would
        /// find nothing.
        /// </summary>
        private TextView ErrorTextView => errorTextView ?? (errorTextView = FindViewById<TextView>(Resource.Id.SendUsername_Error));

        private CardView ErrorLayout => errorLayout ?? (errorLayout = FindViewById<CardView>(Resource.Id.SendUsername_ErrorLayout));

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.Error += OnViewModelError;
            // The success dialog opens on any change notification for SendUsernameSucess; the
            // value itself is not checked.
            sucessToken = ViewModel.WeakSubscribe(() => ViewModel.SendUsernameSucess, (s, e) => ShowSucessMessage());
            showLoadingBarToken = ViewModel.WeakSubscribe(() => ViewModel.ShowLoadingBar, (s, e) => ShowLoadingBar());
        }

        /// <summary>
        /// Replaces the default back behaviour with navigation to the login screen, started off the
        /// UI thread.
        /// </summary>
        public override void OnBackPressed()
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                await ViewModel.ShowLoginScreen.ExecuteAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// For example, PhoneNumberNotFound writes Error_PhoneNumberNotFound into the card and
        /// shows it. NetworkError is the one case that uses a long toast and skips the card, and
        /// values not listed fall back to the general message.
        /// </summary>
        private void OnViewModelError(object sender, SendUsernameViewModel.ErrorType error)
        {
            int errorMessage;
            switch (error)
            {
                case SendUsernameViewModel.ErrorType.GeneralError:
                    errorMessage = Resource.String.Common_Error_General;
                    break;
                case SendUsernameViewModel.ErrorType.NetworkError:
                    ErrorNotifier.ShowToast(this, Resource.String.Common_Error_Network, ToastLength.Long);
                    return;
                case SendUsernameViewModel.ErrorType.NoPhoneNumberEntered:
                    errorMessage = Resource.String.Error_NoPhoneNumberEntered;
                    break;
                case SendUsernameViewModel.ErrorType.PhoneNumberNotFound:
                    errorMessage = Resource.String.Error_PhoneNumberNotFound;
                    break;
                case SendUsernameViewModel.ErrorType.InvalidPhoneNumber:
                    errorMessage = Resource.String.Error_InvalidPhoneNumber;
                    break;
                case SendUsernameViewModel.ErrorType.InvalidEmail:
                    errorMessage = Resource.String.Error_InvalidEmail;
                    break;
                case SendUsernameViewModel.ErrorType.MultipleCustomersFound:
                    errorMessage = Resource.String.SendUsername_MultipleEmail;
                    break;
                default:
                    errorMessage = Resource.String.Common_Error_General;
                    break;
            }

            ErrorTextView.Text = this.Resources.GetString(errorMessage);
            ErrorLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Shows a success dialog; its OK runs the login-screen command only if CanExecute allows
        /// it.
        /// </summary>
        private void ShowSucessMessage()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            string title = this.Resources.GetString(Resource.String.Common_Success_Title);
            string message = this.Resources.GetString(Resource.String.SendUsername_Success);

            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetPositiveButton("OK", async (s, args) =>
            {
                if (ViewModel.ShowLoginScreen.CanExecute())
                {
                    await ViewModel.ShowLoginScreen.ExecuteAsync().ConfigureAwait(false);
                }
            });

            builder.Show();
        }

        /// <summary>
        /// Reads ShowLoadingBar at each call, so the layout always matches the latest value:
        /// visible when true, Gone when false.
        /// </summary>
        private void ShowLoadingBar()
        {
            LinearLayout loadingBar = FindViewById<LinearLayout>(Resource.Id.ProgressBarLayout);

            if (ViewModel.ShowLoadingBar)
            {
                loadingBar.Visibility = ViewStates.Visible;
            }
            else
            {
                loadingBar.Visibility = ViewStates.Gone;
            }
        }
    }
}
