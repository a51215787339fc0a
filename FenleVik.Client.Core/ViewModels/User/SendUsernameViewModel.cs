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
    /// Viewmodel for Request Username
    ///</summary>
    public class SendUsernameViewModel : ViewModelBase, ICancelable
    {
        #region Member Variables

        private readonly ICustomerService customerService;
        private MvxAsyncCommand showLoginScreen;
        private bool sendUsernameSucess = false;
        private string email;
        private bool showLoadingBar;

        #endregion

        #region Events

        public event EventHandler<ErrorType> Error;

        #endregion

        #region Commands

        private MvxAsyncCommand sendUsername;

        /// <summary>
        /// Command to Show loginScreen.
        /// </summary>
        public MvxAsyncCommand ShowLoginScreen
        {
            get { return showLoginScreen ?? (showLoginScreen = new MvxAsyncCommand(ShowLoginScreenImpl)); }
        }

        /// <summary>
        /// Communicates to the View that the Request Username email was sent to
        /// the registered email address
        /// </summary>
        public bool SendUsernameSucess
        {
            get { return sendUsernameSucess; }
            set { SetProperty(ref sendUsernameSucess, value); }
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
        /// Email, required to communicate with the server for sending the username
        /// </summary>
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value);
                // The command and CanSendUsername are refreshed on every edit. A null or empty
                // address keeps sending disabled.
                SendUsername.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanSendUsername);
            }
        }

        public bool CanSendUsername { get { return !string.IsNullOrEmpty(Email); } }

        /// <summary>
        /// Command to Send your username.
        /// </summary>
        public MvxAsyncCommand SendUsername
        {
            get { return sendUsername ?? (sendUsername = new MvxAsyncCommand(SendUsernameImpl,
                () => CanSendUsername)); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SendUsernameViewModel"/> class.
        /// </summary>
        public SendUsernameViewModel(ICustomerService customerService)
        {
            this.customerService = customerService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Send Username Action.
        /// </summary>
        private async Task SendUsernameImpl(CancellationToken cancellationToken)
        {
            // Success below or OnError clears this flag. After a cancellation only CancelCommands
            // resets it.
            ShowLoadingBar = true;
            try
            {
                await Task.Run(async () =>
                {
                    await customerService.SendUsername(Email.ToLower().Trim(), cancellationToken).ConfigureAwait(false);

                }).ConfigureAwait(false);

                // Runs only if SendUsername returned normally, possibly on a pool thread because
                // of ConfigureAwait(false).
                ShowLoadingBar = false;
                SendUsernameSucess = true;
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
                // A MailPasswordResetException here also means the username mail could not be
                // sent, so it shares SendUsernameFailed with unknown API errors.
                OnError(ErrorType.SendUsernameFailed);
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
                // This base API catch has to follow the more specific ones, otherwise they would
                // never be reached.
                OnError(ErrorType.SendUsernameFailed);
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
            // Callers can be on a pool thread, so the UI updates are posted. The bar is hidden
            // before listeners get the error.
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
        /// Different error types occoured when trying to Retreive the Username
        /// </summary>
        public enum ErrorType
        {
            Unknown,
            Network,
            /// <summary>
            /// Also when mail failed to send
            /// </summary>
            SendUsernameFailed,
            CustomerNotFound,
            MultipleCustomersFound,
            InvalidParameter,
            NoPhoneNumberEntered,
            InvalidPhoneNumber,

            /// <summary>
            /// These names are aliases. PhoneNumberNotFound equals CustomerNotFound and
            /// InvalidEmail equals InvalidParameter, so a switch may list only one of each pair.
            /// </summary>
            GeneralError = SendUsernameFailed,
            NetworkError = Network,
            PhoneNumberNotFound = CustomerNotFound,
            InvalidEmail = InvalidParameter,
        }

        #endregion

        /// <summary>
        /// A cancelled request is swallowed silently in SendUsernameImpl, so the bar is reset here.
        /// </summary>
        public void CancelCommands()
        {
            if (SendUsername.IsRunning)
            {
                SendUsername.Cancel();
            }

            ShowLoadingBar = false;
        }
    }
}
