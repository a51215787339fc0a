/*
 * Drives the sign-up form. It binds a progress indicator to the view model's IsBusy and reacts to
 * three view model properties: SignUpError for server results, SignUpInfoError for form validation
 * and ShowRules for the password rules dialog. Each reaction shows an inline field error, an alert
 * or both, then writes the property back to its neutral value (Success or false) so the next
 * result starts from a clean state. The birthdate row opens a date picker that writes straight
 * into SignUpInfo.Birthdate. A wrong implicit data result offers an OK button that runs the view
 * model's LogOut command.
 */
using System;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;
using FenleVik.Core.Helpers;
using FenleVik.Data.User;
using MvvmCross.Platform.WeakSubscription;
using Exception = System.Exception;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        Label = "@string/SignUp_Title",
        LaunchMode = LaunchMode.SingleTop,
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SignUpActivity : ActivityBase<SignUpViewModel>
    {
        /// <summary>
        /// Progress indicator created in OnCreate and tied to IsBusy, kept in a field for the
        /// activity's lifetime.
        /// </summary>
        private BindableProgress progress;
        /// <summary>
        /// Tokens for the weak subscriptions made in OnCreate; holding them keeps each handler
        /// attached while the activity lives.
        /// </summary>
        private IDisposable signUpErrorToken;
        private IDisposable signUpInfoErrorToken;
        private IDisposable showRulesToken;

        protected override int LayoutResource => Resource.Layout.SignUp;

        protected override bool IsActionBarButtonEnable => true;

        protected override bool CanBeClearedFromHistory => true;

        /// <summary>
        /// Every options item, including the up button enabled above, simply closes the form
        /// without signing up.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            progress = BindableProgress.CreateAutoCancelable<SignUpActivity, SignUpViewModel>(this, ViewModel, x => x.IsBusy);
            signUpErrorToken = ViewModel.WeakSubscribe(() => ViewModel.SignUpError, (s, e) => ShowErrorMessage());
            signUpInfoErrorToken = ViewModel.WeakSubscribe(() => ViewModel.SignUpInfoError, (s, e) => ShowFormError());            
            showRulesToken = ViewModel.WeakSubscribe(() => ViewModel.ShowRules, (s, e) => ShowPasswordRules());            

            // Birthdate
            FindViewById<LinearLayout>(Resource.Id.signup_layout_birthdate).Click += OnBirthdateClick;

            //Hide button 
            ViewModel.IsValidatedWereCaptcha = AppSettings.CustomerIsVisibleValidateWereCaptchaButtom;
            // The same AppSettings flag both seeds IsValidatedWereCaptcha in the view model and
            // decides whether this button is shown, so the two agree when the screen opens.
            var button = FindViewById<Button>(Resource.Id.ValidateWereCaptchaButton);
            button.Visibility = AppSettings.CustomerIsVisibleValidateWereCaptchaButtom ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Seeds the picker with the current birthdate. DatePickerDialog counts months from 0, so a
        /// stored March (3) is passed as 2.
        /// </summary>
        private void OnBirthdateClick(object sender, EventArgs eventArgs)
        {
            var dialog = new DatePickerDialog(this, OnDatePicked,
                ViewModel.SignUpInfo.Birthdate.Year, ViewModel.SignUpInfo.Birthdate.Month - 1, ViewModel.SignUpInfo.Birthdate.Day);
            dialog.Show();
        }

        /// <summary>
        /// args.Date is the picked day as a DateTime, so no month correction is needed on the way
        /// back.
        /// </summary>
        private void OnDatePicked(object sender, DatePickerDialog.DateSetEventArgs args)
        {
            ViewModel.SignUpInfo.Birthdate = args.Date;
        }

        /// <summary>
        /// Maps a server sign-up result to dialog text, and Success gives null, which the caller
        /// treats as nothing to show. For a phone or email already in use it also focuses that
        /// field and sets its inline error, so calling it has visible effects before any dialog.
        /// The three wrong token or code results share one message, and unknown values fall back to
        /// the generic error.
        /// </summary>
        private string GetErrorText(SignUpError error)
        {
            var phone = FindViewById<EditText>(Resource.Id.signup_phone);
            var email = FindViewById<EditText>(Resource.Id.signup_email);
            switch (error)
            {
                case SignUpError.Success:
                    return null;

                case SignUpError.WrongWcToken:
                case SignUpError.WrongCustomerCode:
                case SignUpError.WrongSecretCode:
                    return Resources.GetString(Resource.String.SignUp_WrongImplicitData);

                case SignUpError.PhoneHasBeenUsed:
                    phone.RequestFocus();
                    phone.SetError(Resources.GetString(Resource.String.SignUp_ErrorPhoneInUse), null);
                    return Resources.GetString(Resource.String.SignUp_ErrorPhoneInUse);

                case SignUpError.EmailHasBeenUsed:
                    email.RequestFocus();
                    email.SetError(Resources.GetString(Resource.String.SignUp_ErrorEmailInUse), null);
                    return Resources.GetString(Resource.String.SignUp_ErrorEmailInUse);

                case SignUpError.DuplicateUsername:
                    return Resources.GetString(Resource.String.SignUp_ErrorDuplicateUserName);

                default:
                    return Resources.GetString(Resource.String.APP_GenericError);
            }
        }

        /// <summary>
        /// Handler for SignUpError changes. GetErrorText runs first and returns null for Success,
        /// so a reset to Success that comes back through the subscription ends at the early return.
        /// Phone and email conflicts already got their inline error from GetErrorText and only need
        /// the reset; other results open an alert.
        /// </summary>
        private void ShowErrorMessage()
        {
            var dialogMessage = GetErrorText(ViewModel.SignUpError);
            var title = Resources.GetString(Resource.String.NewOrderError_Title);
            if (string.IsNullOrEmpty(dialogMessage))
            {
                return;
            }

            switch (ViewModel.SignUpError)
            {
                case SignUpError.Success:
                    break;

                // No dialog here: the inline error set by GetErrorText is the whole feedback.
                case SignUpError.EmailHasBeenUsed:
                    ViewModel.SignUpError = SignUpError.Success;
                    break;

                case SignUpError.PhoneHasBeenUsed:
                    ViewModel.SignUpError = SignUpError.Success;
                    break;

                // Duplicate user names get a plain alert with the text from GetErrorText under the
                // NewOrderError_Title title; the empty OK handler just closes it.
                case SignUpError.DuplicateUsername:
                    new Android.App.AlertDialog.Builder(this).SetTitle(title).SetMessage(dialogMessage).SetPositiveButton("OK", (s, args) => { }).Show();
                    ViewModel.SignUpError = SignUpError.Success;
                    break;

                case SignUpError.WrongWcToken:
                case SignUpError.WrongCustomerCode:
                case SignUpError.WrongSecretCode:
                // Any result not handled above, not only the three wrong-data ones, shows the
                // wrong implicit data message rather than dialogMessage.
                default:
                    // Problem, alert and redirect to login page
                    var builder = new Android.App.AlertDialog.Builder(this);
                    builder.SetTitle(title);
                    builder.SetMessage(Resources.GetString(Resource.String.SignUp_WrongImplicitData));
                    // OK logs the user out through the view model when the command allows it.
                    // Nothing runs after the await, so ConfigureAwait(false) leaves no UI work on
                    // another thread.
                    builder.SetPositiveButton("OK", async (s, args) =>
                    {
                        if (ViewModel.LogOut.CanExecute())
                        {
                            await ViewModel.LogOut.ExecuteAsync().ConfigureAwait(false);
                        }
                    });
                    builder.Show();
                    // The reset runs right after Show, not when OK is pressed, because Show does
                    // not wait for the user.
                    ViewModel.SignUpError = SignUpError.Success;
                    break;
                   
            }
        }

        /// <summary>
        /// Handler for SignUpInfoError changes. Field-level problems focus the offending EditText
        /// and set its inline error. Problems without a field (terms, privacy policy, missing user
        /// name, birthdate, unknown) open an alert built from the shared builder. The value is
        /// reset to Success at the end in every case.
        /// </summary>
        private void ShowFormError()
        {
            int messageId;
            var errorTitle = Resources.GetString(Resource.String.NewOrderError_Title);
            // Created up front but shown only by the cases that need an alert; the other cases
            // leave it unused.
            var builder = new Android.App.AlertDialog.Builder(this);

            var name = FindViewById<EditText>(Resource.Id.signup_name);
            var lastName = FindViewById<EditText>(Resource.Id.signup_last_name);
            var phone = FindViewById<EditText>(Resource.Id.signup_phone);
            var email = FindViewById<EditText>(Resource.Id.signup_email);
            var password = FindViewById<EditText>(Resource.Id.signup_password);
            var confirmPassword = FindViewById<EditText>(Resource.Id.signup_confirmar_password);
            
            switch (ViewModel.SignUpInfoError)
            {
                case SignUpInfoError.NameShouldNotBeEmpty:
                    
                    name.RequestFocus();
                    name.SetError(Resources.GetString(Resource.String.SignUp_ErrorUserNameRequired), null);
                    break;

                case SignUpInfoError.LastNameShouldNotBeEmpty:
                    lastName.RequestFocus();
                    lastName.SetError(Resources.GetString(Resource.String.SignUp_ErrorUserLastNameRequired), null);
                    break;

                case SignUpInfoError.PhoneIncorrect:
                    phone.RequestFocus();
                    phone.SetError(Resources.GetString(Resource.String.SignUp_ErrorPhoneIncorrect), null);
                    break;

                case SignUpInfoError.PhoneShouldNotBeEmpty:
                    phone.RequestFocus();
                    phone.SetError(Resources.GetString(Resource.String.SignUp_ErrorPhoneRequired), null);
                    break;

                case SignUpInfoError.EmailIncorrect:
                    email.RequestFocus();
                    email.SetError(Resources.GetString(Resource.String.SignUp_ErrorEmailIncorrect), null);
                    break;
                   
                case SignUpInfoError.EmailShouldNotBeEmpty:
                    email.RequestFocus();
                    email.SetError(Resources.GetString(Resource.String.SignUp_ErrorEmailRequired), null);
                    break;

                case SignUpInfoError.PasswordIncorrect:
                    password.RequestFocus();
                    password.SetError(Resources.GetString(Resource.String.SignUp_ErrorPasswordSize), null);
                    break;

                case SignUpInfoError.ConfirmationPasswordIncorrect:
                    confirmPassword.RequestFocus();
                    confirmPassword.SetError(Resources.GetString(Resource.String.SignUp_ErrorPasswordConfirmation), null);
                    break;

                // An empty password gets both the inline error and the rules alert, so the user
                // also sees the required length.
                case SignUpInfoError.PasswordShouldNotBeEmpty:
                    password.RequestFocus();
                    password.SetError(Resources.GetString(Resource.String.SignUp_ErrorPasswordRequired), null);
                    messageId = Resource.Plurals.SignUp_PasswordRulesDesc;

                    // CustomerPasswordSize is passed twice: once as the count that picks the
                    // plural form and once as the format argument. For example, 8 selects the form
                    // for 8 and puts 8 into the text.
                    var rulesMessage = Resources.GetQuantityString(
                        messageId,
                        AppSettings.CustomerPasswordSize,
                        AppSettings.CustomerPasswordSize);
                    builder.SetTitle(errorTitle);
                    builder.SetMessage(rulesMessage);
                    builder.SetPositiveButton("OK", (s, e) => { });
                    builder.Show();
                    break;

                case SignUpInfoError.ConfirmationPasswordShouldNotBeEmpty:
                    confirmPassword.RequestFocus();
                    confirmPassword.SetError(Resources.GetString(Resource.String.SignUp_ErrorPasswordConfirmationRequired), null);
                    break;

                case SignUpInfoError.TermsAndConditionsShouldBeAccepted:
                    messageId = Resource.String.SignUp_ErrorTermsAndConditionsNotAccepted;
                    builder.SetTitle(errorTitle);
                    builder.SetMessage(Resources.GetString(messageId));
                    builder.SetPositiveButton("OK", (s, e) => { });
                    builder.Show();
                    break;

                case SignUpInfoError.MissingUserName:
                    messageId = Resource.String.SignUp_ErrorMissingUserName;
                    builder.SetTitle(errorTitle);
                    builder.SetMessage(Resources.GetString(messageId));
                    builder.SetPositiveButton("OK", (s, e) => { });
                    builder.Show();
                    break;

                case SignUpInfoError.InvalidBirthDate:
                    messageId = Resource.String.SignUp_ErrorInvalidBirthDate;
                    builder.SetTitle(errorTitle);
                    builder.SetMessage(Resources.GetString(messageId));
                    builder.SetPositiveButton("OK", (s, e) => { });
                    builder.Show();
                    break;

                case SignUpInfoError.PrivacyPolicyShouldBeAccepted:
                    messageId = Resource.String.SignUp_ErrorPrivacyPolicyNotAccepted;
                    builder.SetTitle(errorTitle);
                    builder.SetMessage(Resources.GetString(messageId));
                    builder.SetPositiveButton("OK", (s, e) => { });
                    builder.Show();
                    break;

                // Success leaves the form untouched, so the reset below changes nothing for it.
                case SignUpInfoError.Success:
                    break;

                default:
                    messageId = Resource.String.APP_GenericError;
                    builder.SetTitle(errorTitle);
                    builder.SetMessage(Resources.GetString(messageId));
                    builder.SetPositiveButton("OK", (s, e) => { });
                    builder.Show();
                    break;
            }
            // Put back to Success after every case, so the next validation starts from Success
            // rather than from the last error.
            ViewModel.SignUpInfoError = SignUpInfoError.Success;

        }

        /// <summary>
        /// Reacts only when ShowRules turns true, then sets it back to false. If a change is raised
        /// for that reset, it comes back here and falls through the if. The plural count and format
        /// argument are used as in ShowFormError.
        /// </summary>
        private void ShowPasswordRules()
        {
            if (ViewModel.ShowRules)
            {
                var title = Resources.GetString(Resource.String.SignUp_PasswordRulesTitle);
                var rulesMessage = Resources.GetQuantityString(
                    Resource.Plurals.SignUp_PasswordRulesDesc,
                    AppSettings.CustomerPasswordSize,
                    AppSettings.CustomerPasswordSize);

                var builder = new Android.App.AlertDialog.Builder(this);
                builder.SetTitle(title);
                builder.SetMessage(rulesMessage);
                builder.SetPositiveButton("OK", (s, e) => { });
                builder.Show();

                ViewModel.ShowRules = false;
            }
        }
    }
}
