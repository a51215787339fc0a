using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Helpers;
using MvvmCross.Core.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.User
{
    /// <summary>
    /// Viewmodel for Request Password Reset
    ///</summary>
    public class ResetPasswordViewModel : ViewModelBase, ICancelable
    {
        #region Member Variables
        private readonly ICustomerService customerService;
        private MvxAsyncCommand showLoginScreen;
        private bool resetPasswordSucess = false;
        private string email;
        private bool showLoadingBar;

        #endregion

        #region Events

        /// <summary>
        /// Password Request Error event
        /// </summary>
        public event EventHandler<ErrorType> Error;

        #endregion

        #region Commands

        private MvxAsyncCommand resetPassword;

        /// <summary>
        /// Command to Show loginScreen.
        /// </summary>
        public MvxAsyncCommand ShowLoginScreen
        {
            get { return showLoginScreen ?? (showLoginScreen = new MvxAsyncCommand(ShowLoginScreenImpl)); }
        }

        /// <summary>
        /// Communicates to the View that the Reset Password email was sent
        /// </summary>
        public bool ResetPasswordSucess
        {
            get { return resetPasswordSucess; }
            set { SetProperty(ref resetPasswordSucess, value); }
        }

        /// <summary>
        /// Communicates to the View if a request is in progress
        /// </summary>
        public bool ShowLoadingBar
        {
            get { return showLoadingBar; }
            set { SetProperty(ref showLoadingBar, value); }
        }

        /// <summary>
        /// Email, required to communicate with the server for password reset
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                SetProperty(ref email, value);
                // Refreshes both the command and the bound flag so the button follows the field. A
                // null or empty Email disables the reset.
                ResetPassword.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanResetPassword);
            }
        }

        public bool CanResetPassword { get { return !string.IsNullOrEmpty(Email); } }

        /// <summary>
        /// Command to Reset your password.
        /// </summary>
        /// <value>The reset password.</value>
        public MvxAsyncCommand ResetPassword
        {
            get
            {
                return resetPassword ?? (resetPassword = new MvxAsyncCommand(ResetPasswordImpl,
                () => CanResetPassword));
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordViewModel"/> class.
        /// </summary>
        public ResetPasswordViewModel(ICustomerService customerService)
        {
            this.customerService = customerService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forgot Password Action.
        /// </summary>
        private async Task ResetPasswordImpl(CancellationToken cancellationToken)
        {
            // This flag is cleared below on success or by OnError on failure. On cancellation it
            // stays set here, and CancelCommands clears it.
            ShowLoadingBar = true;
            try
            {
                await Task.Run(async () =>
                {
                    // Email is non-null here because the command only runs while CanResetPassword
                    // is true. Lowercasing and trimming make case and surrounding spaces in the
                    // field irrelevant.
                    await customerService.ResetPassword(Email.ToLower().Trim(), cancellationToken).ConfigureAwait(false);

                }).ConfigureAwait(false);

                // Reached only when the request finished without throwing. After
                // ConfigureAwait(false) these setters may run on a pool thread.
                ShowLoadingBar = false;
                ResetPasswordSucess = true;
            }
            catch (FenleVikNetworkException)
            {
                OnError(ErrorType.Network);
            }
            catch (InvalidParameterException)
            {
                OnError(ErrorType.InvalidParameter);
            }
            catch (MailPasswordResetException)
            {
                // A mail failure and any other API failure are both reported as ResetPassword.
                OnError(ErrorType.ResetPassword);
            }
            catch (CustomerNotFoundException)
            {
                OnError(ErrorType.CustomerNotFound);
            }
            catch (MultipleCustomersException)
            {
                OnError(ErrorType.MultipleCustomersFound);
            }
            catch (FenleVikApiException)
            {
                // This catch must stay after the specific customer exceptions so each of them
                // keeps its own ErrorType.
                OnError(ErrorType.ResetPassword);
            }
            catch (TaskCanceledException)
            {
                // Request was cancelled. Don't do anything.
            }
        }

        /// <summary>
        /// Updates view depending on the error type
        /// </summary>
        /// <param name="error">Error.</param>
        private void OnError(ErrorType error)
        {
            // Both updates are posted to the main thread because the caller may be on a pool
            // thread. The loading bar is hidden before the Error event is raised, so the user can
            // resend.
            InvokeOnMainThread(() =>
            {
                //User able to resend
                ShowLoadingBar = false;
            });

            InvokeOnMainThread(() =>
            {
                Error?.Invoke(this, error);
            });
        }

        /// <summary>
        /// Show login screen
        /// </summary>
        private async Task ShowLoginScreenImpl(CancellationToken cancellationToken)
        {
            ShowViewModel<LogInViewModel>();
        }
        #endregion

        #region ErrorType

        /// <summary>
        /// GeneralError and NetworkError share their values with ResetPassword and Network. A
        /// handler receives only the underlying value and cannot tell the names apart.
        /// </summary>
        public enum ErrorType
        {
            Unknown,
            Network,
            ResetPassword,
            CustomerNotFound,
            MultipleCustomersFound,
            InvalidParameter,
            NoPasswordEntered,
            NoCodeEntered,
            InvalidCode,
            InvalidPassword,

            GeneralError = ResetPassword,
            NetworkError = Network,
        }

        #endregion

        /// <summary>
        /// Cancelling ends the request in the TaskCanceledException catch, which does nothing. That
        /// is why this method clears the loading bar itself.
        /// </summary>
        public void CancelCommands()
        {
            if (ResetPassword.IsRunning)
            {
                ResetPassword.Cancel();
            }

            ShowLoadingBar = false;
        }
    }
}
