/*
 * Drives the send-username screen. It turns view-model error, success and loading-bar
 * notifications into an inline error card, a toast, a success dialog and a progress layout. The up
 * button, the back button and the success dialog's OK all lead to the view model's login-screen
 * command. base.OnCreate must run first, since it inflates the layout that the lazily found views
 * come from.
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
    /// NoHistory keeps this screen off the back stack once it is left, and SingleTop reuses an
    /// instance already on top instead of starting a second one.
    /// </summary>
    [Activity(Label = "@string/ResetPassword_Title", LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class ResetPasswordActivity : ActivityBase<ResetPasswordViewModel>
    {
        private TextView errorTextView;
        private CardView errorLayout;
        /// <summary>
        /// Tokens for the weak property subscriptions made in OnCreate. Holding them in fields
        /// keeps those subscriptions alive, since a weak subscription ends once its token is
        /// disposed or collected.
        /// </summary>
        private IDisposable sucessToken;
        private IDisposable showLoadingBarToken;

        protected override int LayoutResource => Resource.Layout.ResetPasswordActivity;
        protected override bool IsActionBarButtonEnable => true;
        /// <summary>
        /// True makes the base class listen for close messages, so another screen can finish this
        /// one.
        /// </summary>
        protected override bool CanBeClearedFromHistory => true;

        /// <summary>
        /// Every menu item, not only the up arrow, goes to the login screen. The command runs on a
        /// pool thread so the UI thread is not held, and true is returned at once to mark the item
        /// handled.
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
        /// Found on first use and cached, so it is valid only after base.OnCreate has set the
        /// content view.
        /// </summary>
        private TextView ErrorTextView => errorTextView ?? (errorTextView = FindViewById<TextView>(Resource.Id.ResetPassword_Error));

        private CardView ErrorLayout => errorLayout ?? (errorLayout = FindViewById<CardView>(Resource.Id.ResetPassword_ErrorLayout));

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.Error += OnViewModelError;
            // The handler runs on each change notification for the property, without reading the
            // new value.
            sucessToken = ViewModel.WeakSubscribe(() => ViewModel.ResetPasswordSucess, (s, e) => ShowSucessMessage());
            showLoadingBarToken = ViewModel.WeakSubscribe(() => ViewModel.ShowLoadingBar, (s, e) => ShowLoadingBar());
        }

        /// <summary>
        /// Base is not called, so back does not just finish the activity; it runs the login-screen
        /// command off the UI thread, as the menu handler does.
        /// </summary>
        public override void OnBackPressed()
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                await ViewModel.ShowLoginScreen.ExecuteAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Maps each error to a string resource shown in the error card. For example, InvalidCode
        /// puts Error_InvalidCode in the card and makes it visible. NetworkError shows only a long
        /// toast and returns early, leaving the card as it was. Any unlisted value falls back to
        /// the general message.
        /// </summary>
        private void OnViewModelError(object sender, ResetPasswordViewModel.ErrorType error)
        {
            int errorMessage;
            switch (error)
            {
                case ResetPasswordViewModel.ErrorType.GeneralError:
                    errorMessage = Resource.String.Common_Error_General;
                    break;
                case ResetPasswordViewModel.ErrorType.NetworkError:
                    ErrorNotifier.ShowToast(this, Resource.String.Common_Error_Network, ToastLength.Long);
                    return;
                case ResetPasswordViewModel.ErrorType.NoPasswordEntered:
                    errorMessage = Resource.String.Error_NoPasswordEntered;
                    break;
                case ResetPasswordViewModel.ErrorType.NoCodeEntered:
                    errorMessage = Resource.String.Error_NoCodeEntered;
                    break;
                case ResetPasswordViewModel.ErrorType.InvalidCode:
                    errorMessage = Resource.String.Error_InvalidCode;
                    break;
                case ResetPasswordViewModel.ErrorType.InvalidPassword:
                    errorMessage = Resource.String.Error_InvalidPassword;
                    break;
                case ResetPasswordViewModel.ErrorType.CustomerNotFound:
                    errorMessage = Resource.String.ResetPassword_EmailNotFound;
                    break;
                case ResetPasswordViewModel.ErrorType.MultipleCustomersFound:
                    errorMessage = Resource.String.ResetPassword_MultipleEmail;
                    break;
                case ResetPasswordViewModel.ErrorType.InvalidParameter:
                    errorMessage = Resource.String.ResetPassword_InvalidParameter;
                    break;
                default:
                    errorMessage = Resource.String.Common_Error_General;
                    break;
            }

            ErrorTextView.Text = this.Resources.GetString(errorMessage);
            ErrorLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// OK checks CanExecute first, so a disabled command just closes the dialog without
        /// navigating.
        /// </summary>
        private void ShowSucessMessage()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            string title = this.Resources.GetString(Resource.String.Common_Success_Title);
            string message = this.Resources.GetString(Resource.String.ResetPassword_Success);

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
        /// Finds the progress layout on every call and sets it from the view model's current flag:
        /// true shows it, false sets it to Gone, so it takes no space.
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
