/*
 * Drives the screen where the user types, or receives by SMS, the one-time code sent to the number
 * chosen on the previous screen. Initialize receives a PhoneActivationInfo and keeps the raw
 * number for API calls and a formatted copy for display. RequestCode asks the customer service to
 * send a new code. Next validates the typed or extracted code and, on success, stores the
 * formatted number in AppSettings and opens SignUpAskViewModel. Caught service failures are mapped
 * to ErrorType and raised through the Error event on the main thread, while two busy flags track
 * the requests.
 */
using System;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;

using FenleVik.Api.Exceptions.Activation;

using FenleVik.Business.Services;

using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.Models.Navigation;

using FenleVik.Core.Helpers;

using FenleVik.Data;

using FenleVik.Client.Core.ViewModels.Base;

namespace FenleVik.Client.Core.ViewModels.User
{

    /// <summary>
    /// ViewModel for CodeVerification (wait SMS with OTP)
    /// </summary>
	public class CodeVerificationViewModel : InitViewModel<PhoneActivationInfo>, ICancelable
    {

        #region Constructors

        /// <summary>
        /// Code starts empty rather than null because CanNext reads Code.Length; the Code setter
        /// also creates the Next command lazily.
        /// </summary>
        public CodeVerificationViewModel(ICustomerService customerService)
        {
            // Injections
            this.customerService = customerService;

            // Attributes
            Code = string.Empty;
        }

        #endregion



        #region Events

        /// <summary>
        /// Errors reported through Error. The second group are alias names that share the value of
        /// the member they are assigned from, so Loading == WrongNumber is true and a switch cannot
        /// list both as separate cases.
        /// </summary>
        public enum ErrorType
        {
            Unknown,
            Network,
            WrongCode,
            DeviceNotFound,
            DelayExceeded,
            MaxAttemptsExceeded,
            Blacklisted,
            WrongNumber,
            SmsNotSent,
            MaxPvLoginsExceeded,

            Connection = Network,
            Loading = WrongNumber,
            InvalidCode = WrongCode,
            CodeRequestExpired = DelayExceeded,
            MaxCodesExceeded = MaxAttemptsExceeded,
            CodeRequestBlacklisted = Blacklisted,
            PvUserNotFound = DeviceNotFound,
        }
        public event EventHandler<ErrorType> Error;

        #endregion



        #region Attributes

        private readonly ICustomerService customerService;

        private string code;
        /// <summary>
        /// Every change re-queries Next, whose CanExecute is CanNext, and notifies bindings on
        /// CanNext, so a submit button enables as soon as the code reaches CodeSize characters.
        /// </summary>
        public string Code
        {
            get { return code; }
            set
            {
                SetProperty(ref code, value);
                Next.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanNext");
            }
        }

        private bool isRequestingCode;
        /// <summary>
        /// Requests continue after ConfigureAwait(false), possibly off the UI thread, so this
        /// setter and IsValidatingCode's marshal to the main thread before notifying bound views.
        /// </summary>
        public bool IsRequestingCode
        {
            get { return isRequestingCode; }
            private set { InvokeOnMainThread(() => SetProperty(ref isRequestingCode, value)); }
        }

        private bool isValidatingCode;
        public bool IsValidatingCode
        {
            get { return isValidatingCode; }
            private set { InvokeOnMainThread(() => SetProperty(ref isValidatingCode, value)); }
        }

        private string phone;
        public string Phone
        {
            get { return phone; }
            private set { SetProperty(ref phone, value); }
        }

        private Country country;
        public Country Country
        {
            get { return country; }
            private set { SetProperty(ref country, value); }
        }

        #endregion



        #region Commands

        private MvxAsyncCommand requestCode;
        public MvxAsyncCommand RequestCode
        {
            get
            {
                return requestCode
                    ?? (requestCode = new MvxAsyncCommand(RequestCodeImpl));
            }
        }

        private MvxAsyncCommand next;
        public MvxAsyncCommand Next
        {
            get
            {
                return next
                    ?? (next = new MvxAsyncCommand(NextImpl, () => CanNext));
            }
        }


        /// <summary>
        /// Command to stay on the page
        /// </summary>
        private MvxAsyncCommand stayOnPage;
        public MvxAsyncCommand StayOnPage
        {
            get
            {
                return stayOnPage
                    ?? (stayOnPage = new MvxAsyncCommand(StayOnPageImpl));
            }
        }


        /// <summary>
        /// Only the length is checked, and it must match exactly: with CodeSize 6, a five or seven
        /// character code keeps Next disabled.
        /// </summary>
        public bool CanNext
        {
            get { return Code.Length == CodeSize; }
        }
        public int CodeSize
        {
            // A zero setting falls back to 6; a setting of 4 makes CanNext true for four-character
            // codes.
            get { return AppSettings.OtpCodeSize != 0 ? AppSettings.OtpCodeSize : 6; }
        }
        #endregion



        #region Private attributes

        /// <summary>
        /// Raw number from Initialize, sent to the customer service, unlike Phone, which holds the
        /// formatted version.
        /// </summary>
        private string phoneNumberInput;

        #endregion



        #region Public methods

        /// <summary>
        /// Handles an incoming SMS: ignores it unless its sender starts with AppSettings.SmsSender,
        /// then extracts the code and submits it through Next only if the extracted code has the
        /// expected length.
        /// </summary>
        public async Task SetAndValidateCode(TextMessage msg)
        {
            // Initial set
            IsValidatingCode = true;

            // Check if the SMS comes from us
            var sender = AppSettings.SmsSender;
            // The prefix match ignores case, so a configured sender abc accepts a message from
            // ABC-INFO; an empty setting rejects every message.
            if (string.IsNullOrEmpty(sender) || !msg.Sender.ToUpperInvariant().StartsWith(sender.ToUpperInvariant()))
            {
                // Clearing the flag before returning keeps the screen from staying in its
                // validating state for an ignored message.
                IsValidatingCode = false;
                return;
            }

            // Extract SMS code
            Code = PhoneHelper.ExtractCode(msg.Content);

            // Send request
            if (Next.CanExecute())
                await Next.ExecuteAsync().ConfigureAwait(false);

            // Final set
            IsValidatingCode = false;
        }

        /// <summary>
        /// Stop command's running
        /// </summary>
        public void CancelCommands()
        {
            // Each running command is cancelled through its token, its busy flag is cleared, and
            // the other command's CanExecute is re-queried so bound buttons refresh.
            if (Next.IsRunning)
            {
                Next.Cancel();
                IsValidatingCode = false;
                RequestCode.RaiseCanExecuteChanged();
            }

            if (RequestCode.IsRunning)
            {
                RequestCode.Cancel();
                IsRequestingCode = false;
                Next.RaiseCanExecuteChanged();
            }
        }

        #endregion



        #region Private methods

        /// <summary>
        /// RequestCodeImpl and Validate send Country.PhoneCode and phoneNumberInput, so Initialize
        /// must run before either command.
        /// </summary>
        protected override void Initialize(PhoneActivationInfo param)
        {
            phoneNumberInput = param.PhoneNumber;
            Country = param.Country;
            Phone = PhoneHelper.Format(param.Country.PhoneCode, param.PhoneNumber);
        }

        /// <summary>
        /// Sends the request on the thread pool. Blacklisted and wrong-number errors get their own
        /// ErrorType, any other FenleVikApiException becomes Unknown, cancellation is swallowed
        /// without an event, and other exception types propagate; the finally block clears
        /// IsRequestingCode in every case.
        /// </summary>
        private async Task RequestCodeImpl(System.Threading.CancellationToken cancellationToken)
        {
            // Initial set
            IsRequestingCode = true;

            try
            {
                // Send request
                await Task.Run(async () =>
                {
                    // Send request
                    await customerService.RequestOtp(Country.PhoneCode, phoneNumberInput, cancellationToken).ConfigureAwait(false);
                }, cancellationToken).ConfigureAwait(false);
            }
            catch (BlacklistedException ex)
            {
                OnError(ErrorType.Blacklisted);
            }
            catch (WrongPhoneNumberException ex)
            {
                OnError(ErrorType.WrongNumber);
            }
            catch (Api.Exceptions.FenleVikApiException ex)
            {
                OnError(ErrorType.Unknown);
            }
            catch (TaskCanceledException)
            {
                // Fail safe
            }
            finally
            {
                // Final set
                IsRequestingCode = false;
            }
        }

        /// <summary>
        /// Validate the code and open the next page on success
        /// </summary>
        private async Task NextImpl(System.Threading.CancellationToken cancellationToken)
        {
            // Initial set
            IsValidatingCode = true;

            // Send request
            if (await Task.Run(async () => await Validate(cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false))
            {
                // Open next page
                ShowViewModel<SignUpAskViewModel>();
            }

            // Final set
            IsValidatingCode = false;
        }

        /// <summary>
        /// Validates the code via service. On success, phone number is saved in AppSettings.
        /// </summary>
        /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
        private async Task<bool> Validate(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // AppSettings.PhoneNumber is written only after ValidateOtp returns without throwing,
            // and it stores the formatted Phone, not the raw input; MyProfileViewModel later
            // copies this value into the customer.
            try
            {
                await Task.Run(async () =>
                {
                    // Validate code
                    await customerService.ValidateOtp(Country.PhoneCode, phoneNumberInput, Code, cancellationToken).ConfigureAwait(false);
                }, cancellationToken).ConfigureAwait(false);

                // Save AppSettings
                AppSettings.PhoneNumber = Phone;

                return true;
            }
            catch (ValidationDelayException ex)
            {
                OnError(ErrorType.DelayExceeded);
            }
            catch (ValidationAttemptsException ex)
            {
                OnError(ErrorType.MaxAttemptsExceeded);
            }
            catch (BlacklistedException ex)
            {
                OnError(ErrorType.Blacklisted);
            }
            catch (WrongOtpCodeException ex)
            {
                OnError(ErrorType.WrongCode);
            }
            catch (DeviceNotFoundException ex)
            {
                OnError(ErrorType.DeviceNotFound);
            }
            catch (Api.Exceptions.FenleVikApiException ex)
            {
                OnError(ErrorType.Unknown);
            }
            catch (TaskCanceledException)
            {
                // Fail safe
            }

            // Reached after any caught failure, including cancellation, so NextImpl does not
            // navigate.
            return false;
        }


        /// <summary>
        /// Stays on the page when an errors occurs
        /// </summary>
        private async Task StayOnPageImpl()
        {
            // Opens this view model type again through navigation.
            ShowViewModel<CodeVerificationViewModel>();
        }


        private void OnError(ErrorType error)
        {
            // Callers get here after ConfigureAwait(false), so handlers are invoked on the main
            // thread where they may touch the UI; with no subscriber nothing is raised.
            InvokeOnMainThread(() => Error?.Invoke(this, error));
        }

        #endregion
    }
}
