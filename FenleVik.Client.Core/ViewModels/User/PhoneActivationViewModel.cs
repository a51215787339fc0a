/*
 * Drives the screen where the user picks a country and types a phone number to receive a one-time
 * code. Next rechecks the number, refreshes parameters through the parameter service and, only if
 * that succeeds, asks the customer service to send the code, then opens CodeVerificationViewModel
 * with the chosen country and the raw number. Caught failures become a PhoneActivationError raised
 * through the Error event on the main thread, and IsBusy is cleared after each of them.
 */
using System;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;

using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Activation;

using FenleVik.Business.Services;

using FenleVik.Client.Core.Models.Navigation;
using FenleVik.Core.Helpers;
using FenleVik.Data;
using FenleVik.Client.Core.ViewModels.Base;

namespace FenleVik.Client.Core.ViewModels.User
{

    /// <summary>
    /// ViewModel for phone activation
    /// </summary>
	public class PhoneActivationViewModel : ViewModelBase, ICancelable
    {

        #region Constructors

        public PhoneActivationViewModel(ICustomerService customerService, IParameterService parameterService)
        {
            // Injections
            this.customerService = customerService;
            this.parameterService = parameterService;

            // Attributes
            Country = new Country("France", "FR", "+33", 9, 9);
            PhoneNumber = string.Empty;
        }

        #endregion



        #region Events

        /// <summary>
        /// Raised by NextImpl for an invalid number and by UpdateParameters and RequestCode for
        /// service failures.
        /// </summary>
        public enum PhoneActivationError
        {
            None,
            Network,
            Unknown,
            WrongNumber,
            SmsNotSent,
            Blacklisted,
        }
        public event EventHandler<PhoneActivationError> Error;

        #endregion



        #region Attributes

        private readonly ICustomerService customerService;
        private readonly IParameterService parameterService;

        private Country country;
        public Country Country
        {
            get { return country; }
            private set { SetProperty(ref country, value); }
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                // Each change re-queries Next and notifies CanNext, so the button follows
                // PhoneHelper.IsValid as the user types.
                SetProperty(ref phoneNumber, value);
                Next.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanNext");
            }
        }

        #endregion



        #region Commands

        private IMvxCommand selectPhoneCodes;
        public IMvxCommand SelectPhoneCodes
        {
            get
            {
                // Opens PhoneCodesViewModel as a sub view model whose Country result is delivered
                // to OnPhoneCodesResult.
                return selectPhoneCodes ?? (selectPhoneCodes = new MvxCommand(() => ShowSubViewModel<PhoneCodesViewModel, Country>(OnPhoneCodesResult)));
            }
        }

        /// <summary>
        /// Command called by the next button in view.
        /// </summary>
        private MvxAsyncCommand next;
        public MvxAsyncCommand Next
        {
            get
            {
                return next
                       ?? (next = new MvxAsyncCommand(NextImpl, () => CanNext));
            }
        }

        public bool CanNext
        {
            get { return PhoneHelper.IsValid(PhoneNumber, Country); }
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

        #endregion



        #region Public methods

        /// <summary>
        /// Stop command's running
        /// </summary>
        public void CancelCommands()
        {
            // Cancels a running Next through its token and always clears IsBusy, even when nothing
            // was running.
            if (Next.IsRunning)
            {
                Next.Cancel();
            }

            IsBusy = false;
        }

        #endregion



        #region Private methods

        private void OnPhoneCodesResult(Country result)
        {
            // A null result keeps the current country.
            if (result != null)
            {
                Country = result;
            }
        }


        /// <summary>
        /// Submit, update parameters and request verification code.
        /// </summary>
        private async Task NextImpl(System.Threading.CancellationToken cancellationToken)
        {
            // Check validity of phone number
            if (!PhoneHelper.IsValid(PhoneNumber, Country))
                OnError(PhoneActivationError.WrongNumber);
            else
                await Task.Run(async () =>
                {
                    // Parameters are refreshed first, and the code is requested only when
                    // UpdateParameters reports success, so a failed update never sends a code
                    // request.
                    if (await UpdateParameters(cancellationToken).ConfigureAwait(false))
                        await RequestCode(cancellationToken).ConfigureAwait(false);
                }, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Update parameters via service; returns false when the update failed.
        /// </summary>
        private async Task<bool> UpdateParameters(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // JSON and other API errors map to Unknown and network errors to Network; each resets
            // IsBusy and falls through to return false, while other exception types propagate.
            try
            {
                // Send request
                await parameterService.Update(cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (FenleVikJsonException ex)
            {
                OnError(PhoneActivationError.Unknown);
                IsBusy = false;
            }
            catch (FenleVikNetworkException ex)
            {
                OnError(PhoneActivationError.Network);
                IsBusy = false;
            }
            catch (FenleVikApiException ex)
            {
                OnError(PhoneActivationError.Unknown);
                IsBusy = false;
            }
            return false;
        }


        /// <summary>
        /// Request the verification code and open the code verification page on success
        /// </summary>
        private async Task RequestCode(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Initial set
            IsBusy = true;
            // Stays false for every caught error, including cancellation, so navigation happens
            // only after RequestOtp returns without throwing.
            var success = false;

            try
            {
                // Send request
                await customerService.RequestOtp(Country.PhoneCode, PhoneNumber, cancellationToken).ConfigureAwait(false);
                success = true;
            }
            catch (BlacklistedException ex)
            {
                OnError(PhoneActivationError.Blacklisted);
            }
            catch (WrongPhoneNumberException ex)
            {
                OnError(PhoneActivationError.WrongNumber);
            }
            catch (FenleVikNetworkException ex)
            {
                OnError(PhoneActivationError.Network);
            }
            catch (FenleVikApiException ex)
            {
                OnError(PhoneActivationError.Unknown);
            }
            catch (TaskCanceledException)
            {
                // Fail safe
            }

            // Final set
            IsBusy = false;

            // IsBusy is already cleared before navigating; the next page receives the raw
            // PhoneNumber, which CodeVerificationViewModel formats in its Initialize.
            if (success)
            {
                // ViewModel's parameters
                var info = new PhoneActivationInfo(Country, PhoneNumber);

                // On success, go to next view
                ShowViewModelParam<CodeVerificationViewModel, PhoneActivationInfo>(info);
            }
        }


        private void OnError(PhoneActivationError error)
        {
            // NextImpl does its work inside Task.Run, so handlers are invoked on the main thread
            // where they may touch the UI.
            InvokeOnMainThread(() => Error?.Invoke(this, error));
        }


        /// <summary>
        /// Stays on the page when an errors occurs
        /// </summary>
        private async Task StayOnPageImpl()
        {
            // Opens this view model type again through navigation.
            ShowViewModel<PhoneActivationViewModel>();
        }

        #endregion
    }
}
