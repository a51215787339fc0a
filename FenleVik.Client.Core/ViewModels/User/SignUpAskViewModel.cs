/*
 * Presents three choices: sign up, log in, or skip. Skip creates an account through the customer
 * service, logs in with the credentials stored in AppSettings, clears the sign-up-required flag
 * and navigates to app initialization. Failures are reported through the SkipError event, and
 * CancelCommands aborts a running skip and clears the busy state.
 */
using System;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using System.Threading;
using FenleVik.Data.User;
using FenleVik.Data;
using FenleVik.Core.Helpers;
using FenleVik.Api.Exceptions;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Api.Exceptions.Customer;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.User
{
    public class SignUpAskViewModel : ViewModelBase, ICancelable
    {
        /// <summary>
        /// The aliases share values, so ImplicitAccessNotEnabled equals Unknown and
        /// WrongStoreConfiguration equals Network, and handlers cannot tell each pair apart.
        /// </summary>
        public enum ErrorType
        {
            Unknown,
            Network,

            ImplicitAccessNotEnabled = Unknown,
            WrongStoreConfiguration = Network
        }

        #region private
        private readonly ICustomerService customerService;

        IMvxCommand signUp;
        IMvxCommand logIn;
        MvxAsyncCommand skip;
        IMvxCommand reset;
        #endregion

        public SignUpAskViewModel(ICustomerService customerService)
        {
            this.customerService = customerService;
        }

        public event EventHandler<ErrorType> SkipError;

        public IMvxCommand SignUp
        {
            get
            {
                return signUp ?? (signUp = new MvxCommand(() =>
                {
                    ShowViewModel<SignUpViewModel>();
                })
                );
            }
        }

        public IMvxCommand LogIn
        {
            get
            {
                return logIn ?? (logIn = new MvxCommand(() =>
                {
                    ShowViewModel<LogInViewModel>();
                })
                );
            }
        }

        public MvxAsyncCommand Skip
        {
            get
            {
                return skip ?? (skip = new MvxAsyncCommand(
                    SkipImpl));
            }
        }

        public IMvxCommand Reset
        {
            get
            {
                return reset ?? (reset = new MvxCommand(() =>
                {
                    // Reset does no navigation itself; it calls NotifyUnauthorizedException from
                    // the base view model.
                    NotifyUnauthorizedException();
                })
                );
            }
        }

        /// <summary>
        /// Only Skip is cancellable. IsBusy is cleared here as well, so the view stops showing
        /// progress immediately.
        /// </summary>
        public void CancelCommands()
        {
            if (Skip.IsRunning)
            {
                Skip.Cancel();
            }

            IsBusy = false;
        }

        void OnSkipError(ErrorType error)
        {
            // Raised on the main thread because SkipImpl resumes after ConfigureAwait(false) and
            // may be off the main thread when it fails.
            InvokeOnMainThread(() =>
            {
                SkipError?.Invoke(this, error);
            });
        }

        private async Task SkipImpl(CancellationToken cancellationToken)
        {
            IsBusy = true;
            try
            {
                // LogIn runs only after SignUp completes, using the Username and Password read
                // from AppSettings at that moment.
                await customerService.SignUp(cancellationToken)
                    .ConfigureAwait(false);

                await customerService.LogIn(AppSettings.Username,
                    AppSettings.Password, cancellationToken)
                        .ConfigureAwait(false);

            }
            catch (FenleVikNetworkException e)
            {
                // Each failure returns early, so IsSignUpRequired stays unchanged and no
                // navigation happens.
                OnSkipError(ErrorType.Network);
                return;
            }
            catch (FenleVikApiException e)
            {
                OnSkipError(ErrorType.Unknown);
                return;
            }
            catch (TaskCanceledException)
            {
                return;
            }
            finally
            {
                // Runs on every path, including errors and cancellation, so the busy indicator is
                // always cleared.
                IsBusy = false;
            }

            // Reached only when both SignUp and LogIn have succeeded.
            AppSettings.IsSignUpRequired = false;

            ShowViewModel<AppInitializationViewModel>();
        }
    }
}
