/*
 * Shows the screen where the user enters a verification code for a phone number, and displays that
 * number formatted for the chosen country. OnCreate connects the screen to the view model.
 * Property subscriptions reformat the number whenever Country or Phone changes, and two progress
 * dialogs follow the view model's busy flags. Its Error event becomes either a long toast or an OK
 * dialog, depending on the error kind. Pressing Done on the keyboard runs the view model's Next
 * command.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Telephony;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;
using FenleVik.Core.Helpers;
using MvvmCross.Platform.WeakSubscription;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        Label = "@string/CodeVerification_Title",
        LaunchMode = LaunchMode.SingleTop,
        NoHistory = false,
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class CodeVerificationActivity : ActivityBase<CodeVerificationViewModel>
    {
        /// <summary>
        /// Kept in fields so the dialogs bound to IsValidatingCode and IsRequestingCode stay
        /// referenced for the activity's lifetime.
        /// </summary>
        private BindableProgress nextProgress;
        private BindableProgress requestProgress;
        /// <summary>
        /// Weak-subscription tokens; holding them here keeps the Country and Phone subscriptions
        /// alive, since a dropped token lets its subscription be collected.
        /// </summary>
        private IDisposable countryToken;
        private IDisposable phoneToken;

        private TextView phoneNumber;
        /// <summary>
        /// Looked up once on first access and then cached; FindViewById finds nothing before the
        /// content view is set, so read these only after base.OnCreate.
        /// </summary>
        private TextView PhoneNumber => phoneNumber ?? (phoneNumber = FindViewById<TextView>(Resource.Id.Code_Phone));

        private EditText codeEditText;
        private EditText CodeEditText => codeEditText ?? (codeEditText = FindViewById<EditText>(Resource.Id.Code_TEXT));

        protected override bool IsActionBarButtonEnable => true;

        protected override int LayoutResource => Resource.Layout.Code;

        protected override bool CanBeClearedFromHistory => true;

        /// <summary>
        /// Any menu item, including the enabled action-bar button, simply closes the screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            countryToken = ViewModel.WeakSubscribe(() => ViewModel.Country, (s, e) => UpdatePhoneNumberFormatting());
            phoneToken = ViewModel.WeakSubscribe(() => ViewModel.Phone, (s, e) => UpdatePhoneNumberFormatting());

            // The subscriptions fire only on later changes, so format once now for the initial
            // values.
            UpdatePhoneNumberFormatting();

            ViewModel.Error += OnViewModelError;

            nextProgress = BindableProgress.CreateAutoCancelable(this, ViewModel, vm => vm.IsValidatingCode)
                .SetMessage(Resource.String.CodeVerification_WaitForValidation);

            requestProgress = BindableProgress.CreateAutoCancelable(this, ViewModel, vm => vm.IsRequestingCode)
                .SetMessage(Resource.String.CodeVerification_WaitForRequest);

            CodeEditText.EditorAction += OnCodeEditTextEditorAction;

            // Caps typed input at CodeSize characters; with a CodeSize of 6, a seventh character
            // is rejected. SetFilters replaces any filters declared in the layout.
            var inputSizeFilter = new InputFilterLengthFilter(ViewModel.CodeSize);
            CodeEditText.SetFilters(new IInputFilter[] { inputSizeFilter });
        }

        private async void OnCodeEditTextEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Other IME actions stay unhandled and keep their default keyboard behavior.
            if (e.ActionId != ImeAction.Done)
            {
                return;
            }

            // Set before awaiting, because the event returns to Android at the first await and
            // Handled is read then; this suppresses the default Done handling.
            e.Handled = true;

            await ViewModel.Next.ExecuteAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Transient failures become long toasts, while expired, exceeded and blacklisted code
        /// requests get a dialog the user must dismiss with OK.
        /// </summary>
        private void OnViewModelError(object sender, CodeVerificationViewModel.ErrorType error)
        {
            switch (error)
            {
                case CodeVerificationViewModel.ErrorType.Connection:
                    ErrorNotifier.ShowToast(this, Resource.String.ErrorType_NotConnected, ToastLength.Long);
                    break;

                case CodeVerificationViewModel.ErrorType.Loading:
                case CodeVerificationViewModel.ErrorType.Unknown:
                    ErrorNotifier.ShowToast(this, Resource.String.ErrorType_GenericError, ToastLength.Long);
                    break;

                case CodeVerificationViewModel.ErrorType.InvalidCode:
                    ErrorNotifier.ShowToast(this, Resource.String.CodeVerification_ErrorMessage, ToastLength.Long);
                    break;

                case CodeVerificationViewModel.ErrorType.CodeRequestExpired:
                    ErrorNotifier.ShowErrorDialog(this, Resource.String.CodeVerification_ErrorMessageCodeExpired, Resource.String.OK);
                    break;

                case CodeVerificationViewModel.ErrorType.MaxCodesExceeded:
                    ErrorNotifier.ShowErrorDialog(this, Resource.String.CodeVerification_ErrorMessageMaxCodesExceeded, Resource.String.OK);
                    break;

                case CodeVerificationViewModel.ErrorType.CodeRequestBlacklisted:
                    // The resource string takes the blacklisting duration as its single format
                    // argument; an OtpBlacklistingMinutes of 30 is inserted as 30.
                    var blacklistedErrorMessage = Resources.GetString(Resource.String.CodeVerification_ErrorMessageCodeRequestBlacklisted);
                    ErrorNotifier.ShowErrorDialog(this, string.Format(blacklistedErrorMessage, AppSettings.OtpBlacklistingMinutes), Resource.String.OK);
                    break;

                case CodeVerificationViewModel.ErrorType.MaxPvLoginsExceeded:
                    ErrorNotifier.ShowToast(this, Resource.String.CodeVerification_ErrorMessageMaxPvLoginsExceeded, ToastLength.Long);
                    break;

                case CodeVerificationViewModel.ErrorType.PvUserNotFound:
                    ErrorNotifier.ShowToast(this, Resource.String.MobilityScript_NotRegisterParticipant, ToastLength.Long);
                    break;

                // Any error kind not mapped above throws, so a new ErrorType value needs its own
                // case here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }
        }

        /// <summary>
        /// Formats with the country's region code, such as "US", through Android's
        /// PhoneNumberUtils; with no code, the raw phone string is shown unchanged.
        /// </summary>
        private void UpdatePhoneNumberFormatting()
        {
            var country = ViewModel.Country.Code;

            PhoneNumber.Text = !string.IsNullOrEmpty(country) ?
                PhoneNumberUtils.FormatNumber(ViewModel.Phone, country) :
                ViewModel.Phone;
        }
    }
}
