/*
 * Drives the log-in screen. Init seeds the username from AppSettings and reads whether it may be
 * edited, and the Username and Password setters keep the LogIn command's enabled state current.
 * LogIn runs either a sign-in followed by a log-in or a plain log-in, depending on
 * CanChangeUsername. Service calls use ConfigureAwait(false), so failures are mapped to ErrorType
 * values and raised through the Error event on the main thread. On success the screen moves to
 * AppInitializationViewModel; LogOut stops timed updates, logs out hard and returns to
 * PhoneActivationViewModel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Helpers;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Customer;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.User
{
    public class LogInViewModel : ViewModelBase, ICancelable
    {
        private readonly ICustomerService customerService;

        private string username;
        private string password;
        private bool canChangeUsername;
        private MvxAsyncCommand logIn;
        private MvxAsyncCommand resetPassword;
        private MvxAsyncCommand forgotLogin;
        private MvxAsyncCommand logOut;
        private MvxAsyncCommand stayOnPage;

        /// <summary>
        /// The last five members are aliases that share the value of an earlier member, so a
        /// handler comparing against WrongPassword also matches AuthError and WrongAccount matches
        /// Unknown; they add no distinct cases.
        /// </summary>
        public enum ErrorType
        {
            Unknown,
            Network,
            AuthError,
            OtpError,
            ResetPassword,
            UsernameError,
            AccountLocked,

            NoInternet = Network,
            WrongPassword = AuthError,
            PasswordExpired = OtpError,
            WrongUsername = UsernameError,
            WrongAccount = Unknown
        }

        public LogInViewModel(ICustomerService customerService)
        {
            this.customerService = customerService;
        }

        public void Init()
        {
            // Only a stored non-null username replaces the current one, and going through the
            // property setter also refreshes LogIn's enabled state.
            if (AppSettings.Username != null)
            {
                Username = AppSettings.Username;
            }
            CanChangeUsername = AppSettings.CanChangeUserName;

        }

        public event EventHandler<ErrorType> Error;

        public MvxAsyncCommand LogIn
        {
            get
            {
                // Created once on first access; the predicate lets LogIn execute only while
                // CanLogIn is true, that is, while both fields are non-empty.
                return logIn ?? (logIn = new MvxAsyncCommand(LogInImpl, () => CanLogIn));
            }
        }

        public MvxAsyncCommand ResetPassword
        {
            get
            {
                return resetPassword ?? (resetPassword = new MvxAsyncCommand(ResetPasswordImpl));
            }
        }

        public MvxAsyncCommand ForgotLogin
        {
            get
            {
                return forgotLogin ?? (forgotLogin = new MvxAsyncCommand(ForgotLoginImpl));
            }
        }

        public MvxAsyncCommand LogOut
        {
            get
            {
                return logOut ?? (logOut = new MvxAsyncCommand(LogOutImpl));
            }
        }

        public MvxAsyncCommand StayOnPage
        {
            get
            {
                return stayOnPage ?? (stayOnPage = new MvxAsyncCommand(StayOnPageImpl));
            }
        }

        public string Username
        {
            get { return username; }
            set
            {
                SetProperty(ref username, value);
                // CanLogIn is computed and raises no notification of its own, so the commands and
                // the CanLogIn binding are re-evaluated here on each change.
                LogIn.RaiseCanExecuteChanged();
                ResetPassword.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanLogIn);
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                SetProperty(ref password, value);
                LogIn.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanLogIn);
            }
        }

        public bool CanChangeUsername
        {
            get { return canChangeUsername; }
            private set
            {
                SetProperty(ref canChangeUsername, value);
            }
        }

        /// <summary>
        /// Inverse view of the same backing field as CanChangeUsername; it keeps no separate state.
        /// </summary>
        public bool CanNotChangeUsername
        {
            get { return !canChangeUsername; }
            private set
            {
                SetProperty(ref canChangeUsername, !value);
            }
        }


        public bool CanLogIn
        {
            get
            {
                // Null and empty are treated alike: Username "ann" with Password "" gives false.
                return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
            }
        }


        /// <summary>
        /// Only a running LogIn is cancelled, and IsBusy is cleared in every case, even when
        /// nothing was running.
        /// </summary>
        public void CancelCommands()
        {
            if (LogIn.IsRunning)
            {
                LogIn.Cancel();
            }

            IsBusy = false;
        }

        private async Task LogOutImpl(CancellationToken cancellationToken)
        {
            try
            {
                // Timed updates are stopped before the hard log-out; a cancelled log-out is
                // swallowed and skips the navigation.
                TimedUpdateService.Stop();
                await customerService.LogOutHard().ConfigureAwait(false);
                ShowViewModel<PhoneActivationViewModel>();
            }
            catch (TaskCanceledException) { }
        }

        private void OnError(ErrorType error)
        {
            // Handlers are invoked on the main thread because OnError is reached after awaits with
            // ConfigureAwait(false), which may resume on a pool thread.
            InvokeOnMainThread(() =>
            {
                Error?.Invoke(this, error);
            });
        }

        private async Task LogInImpl(CancellationToken cancellationToken = default(CancellationToken))
        {
            // IsBusy is set before either path and cleared after it. IsSignUpRequired is cleared
            // and navigation happens only when the chosen path returns true.
            IsBusy = true;
            bool success;
            // When the username is editable, the customer is first signed in with the entered
            // credentials and then logged in; otherwise only the log-in is attempted.
            if ( CanChangeUsername)
            {
                success = await SignInCustomer(cancellationToken).ConfigureAwait(false);
            }
            else
            {
                success = await LogInCustomer(cancellationToken).ConfigureAwait(false);
            }

            IsBusy = false;

            if (success)
            {
                AppSettings.IsSignUpRequired = false;
                ShowViewModel<AppInitializationViewModel>();
            }
        }

        private async Task<bool> SignInCustomer(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Sign-in requires a checked phone and a non-empty Uuid in AppSettings; without them
            // no service call is made and OtpError is raised.
            if(AppSettings.IsPhoneChecked &&  AppSettings.Uuid != null && !AppSettings.Uuid.Equals(""))
            { 
                try
                {
                    // Each catch below maps one failure to an ErrorType and returns false. Network
                    // failures give Network. Bad credentials, invalid parameters and an unknown
                    // customer give AuthError. Access denied and the Uuid and signature failures
                    // give OtpError. Any other FenleVikApiException, and cancellation, give
                    // Unknown. Any of these that derive from FenleVikApiException must stay above
                    // that catch, since C# rejects a derived catch after its base.
                    await Task.Run(async () => await customerService.SignIn(Username, Password, cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false);
                }
                catch (FenleVikNetworkException)
                {
                    OnError(ErrorType.Network);
                    return false;
                }
                catch (BadCredentialsException)
                {
                    OnError(ErrorType.AuthError);
                    return false;
                }
                catch (InvalidParameterException)
                {
                    OnError(ErrorType.AuthError);
                    return false;
                }
                catch (AccessDeniedException)
                {
                    OnError(ErrorType.OtpError);
                    return false;
                }
                catch (UuidNotFoundException)
                {
                    OnError(ErrorType.OtpError);
                    return false;
                }
                catch (InvalidUuidException)
                {
                    OnError(ErrorType.OtpError);
                    return false;
                }
                catch (SignatureErrorException)
                {
                    OnError(ErrorType.OtpError);
                    return false;
                }
                catch (CustomerNotFoundException)
                {
                    OnError(ErrorType.AuthError);
                    return false;
                }
                catch (FenleVikApiException )
                {
                    OnError(ErrorType.Unknown);
                    return false;
                }
                catch (TaskCanceledException)
                {
                    OnError(ErrorType.Unknown);
                    return false;
                }

                // Sign-in alone does not finish the flow; its result is whatever the following
                // log-in returns.
                return await LogInCustomer(cancellationToken).ConfigureAwait(false);
            }
            else
            {
                OnError(ErrorType.OtpError);
                return false;
            }
        }

        private async Task<bool> LogInCustomer(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // IsSignUpRequired is cleared here as well, so both paths leave it false on
                // success.
                await Task.Run(async () => await customerService.LogIn(Username, Password, cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false);
                AppSettings.IsSignUpRequired = false;
                return true;
            }
            catch (FenleVikNetworkException)
            {
                OnError(ErrorType.Network);
            }
            catch (AccessDeniedException)
            {
                // Unlike in sign-in, access denied during log-in is reported as AuthError rather
                // than OtpError.
                OnError(ErrorType.AuthError);
            }
            catch (FenleVikApiException)
            {
                OnError(ErrorType.Unknown);
            }
            catch (TaskCanceledException) { }

            // Reached only after a caught failure; a cancellation gets here without raising Error,
            // so the view shows no message for it.
            return false;
        }

        private async Task ResetPasswordImpl(CancellationToken cancellationToken)
        {
            ShowViewModel<ResetPasswordViewModel>();
        }

        private async Task ForgotLoginImpl(CancellationToken cancellationToken)
        {
            ShowViewModel<SendUsernameViewModel>();
        }

        private async Task StayOnPageImpl()
        {
            ShowViewModel<LogInViewModel>();
        }
        
    }
}
