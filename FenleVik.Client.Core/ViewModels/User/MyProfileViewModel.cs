/*
 * Backs the profile editing screen. Init first loads the available profiles into Profiles, then
 * loads the current customer into SignUpInfo and preselects its first profile. Save checks
 * mandatory fields, the email format and the birth date in that order, stopping at the first
 * failure, then sends the updated customer, logs in again with the stored password and navigates
 * to a platform-dependent page. Failures are exposed through two properties assigned on the main
 * thread: SignUpInfoError for form checks and UpdateCustomerError for service errors. SaveImpl
 * writes into SignUpInfo.Customer, which in this class is assigned only by
 * LoadCustomerInformation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Plugin.DeviceInfo;

using MvvmCross.Core.ViewModels;

using FenleVik.Business.Services;

using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Customer;


using FenleVik.Data;
using FenleVik.Data.Offer;
using FenleVik.Data.User;
using FenleVik.Client.Core.ViewModels.Base;

using FenleVik.Core.Helpers;
using FenleVik.Core.Extensions;

namespace FenleVik.Client.Core.ViewModels.User
{
    public class MyProfileViewModel : ViewModelBase, ICancelable
    {

        #region Constructors

        public MyProfileViewModel(ICustomerService customerService)
        {
            // Injections
            this.customerService = customerService;

            // Attributes
            SignUpInfo = new SignUpInfoViewModel();
            // The collection instance is kept for the view model's lifetime and only cleared and
            // refilled, so bindings to it stay attached.
            Profiles = new ObservableCollection<Profile>();
            ProfileLoaded = null;
        }

        #endregion



        #region Attributes

        private readonly ICustomerService customerService;

        /// <summary>
        /// Holds the editable customer, the selected profile and the form fields; SaveImpl reads
        /// and writes it directly.
        /// </summary>
        public SignUpInfoViewModel SignUpInfo { get; }

        private Profile profileLoaded;
        public Profile ProfileLoaded
        {
            get { return profileLoaded; }
            set { SetProperty(ref profileLoaded, value); RaisePropertyChanged(() => ProfileLoaded); }
        }

        public ObservableCollection<Profile> Profiles { get; }

        private bool isTermsAccepted;
        public bool IsTermsAccepted
        {
            get { return isTermsAccepted; }
            set { SetProperty(ref isTermsAccepted, value); Save.RaiseCanExecuteChanged(); }
        }

        private bool isEmailValid;
        public bool IsEmailValid
        {
            get { return isEmailValid; }
            set { SetProperty(ref isEmailValid, value); Save.RaiseCanExecuteChanged(); }
        }

        /// <summary>
        /// Last service error, assigned through SetErrorOnUi; views react to its change
        /// notification.
        /// </summary>
        private UpdateCustomerError updateCustomerError;
        public UpdateCustomerError UpdateCustomerError
        {
            get { return updateCustomerError; }
            set { SetProperty(ref updateCustomerError, value); RaisePropertyChanged(() => UpdateCustomerError); }
        }

        /// <summary>
        /// Last form validation error, assigned through SetFormErrorOnUi by the check methods.
        /// </summary>
        private SignUpInfoError signUpInfoError;
        public SignUpInfoError SignUpInfoError
        {
            get { return signUpInfoError; }
            set { SetProperty(ref signUpInfoError, value); }
        }

        #endregion



        #region Commands

        private MvxAsyncCommand save;
        public MvxAsyncCommand Save
        {
            get
            {
                return save
                    ?? (save = new MvxAsyncCommand(SaveImpl));
            }
        }

        /// <summary>
        /// Receives the profile the user picks and changes only SignUpInfo.Profile, which SaveImpl
        /// later sends as the customer's single profile.
        /// </summary>
        private MvxCommand<Profile> profileChanged;
        public MvxCommand<Profile> ProfileChanged
        {
            get
            {
                return profileChanged
                       ?? (profileChanged = new MvxCommand<Profile>(ProfileChangedImpl));
            }
        }

        private IMvxCommand showTermsOfSale;
        public IMvxCommand ShowTermsOfSale
        {
            get
            {
                return showTermsOfSale
                       ?? (showTermsOfSale = new MvxCommand(() => ShowViewModel<TermsOfSaleViewModel>()));
            }
        }


        #endregion



        #region Initialization / UI Events

        /// <summary>
        /// Runs in sequence, so the profile request finishes before the customer request starts; an
        /// error caught inside LoadProfiles does not stop LoadCustomerInformation.
        /// </summary>
        public async Task Init()
        {
            await LoadProfiles().ConfigureAwait(false);
            await LoadCustomerInformation().ConfigureAwait(false);
        }

        private async Task LoadProfiles()
        {
            IList<Profile> profiles = null;

            try
            {
                // The service call runs on the thread pool, and the result is copied into a list
                // before fillProfiles hands it to the UI thread.
                profiles = (await Task.Run(async () => await customerService.GetProfiles()
                                                                            .ConfigureAwait(false))
                                      .ConfigureAwait(false)).ToList();
            }
            catch (ProfileNotFoundException ex)
            {
                // A missing profile is reported as NetworkException, and JSON or other API errors
                // as AccessDeniedException; in each case profiles stays null and the existing list
                // is left unchanged.
                SetErrorOnUi(UpdateCustomerError.NetworkException);
            }
            catch (FenleVikJsonException ex)
            {
                SetErrorOnUi(UpdateCustomerError.AccessDeniedException);
            }
            catch (FenleVikApiException ex)
            {
                // Fail safe
                SetErrorOnUi(UpdateCustomerError.AccessDeniedException);
            }

            // Check errors
            if (profiles != null)
            {
                fillProfiles(profiles);
            }
        }

        private async Task LoadCustomerInformation()
        {
            Customer customer = null;

            // Get information
            try
            {
                // Only CustomerNotFoundException and AccessDeniedException are caught here; any
                // other exception propagates out of Init.
                customer = await customerService.GetCustomer().ConfigureAwait(false);
            }
            catch (CustomerNotFoundException ex)
            {
                SetErrorOnUi(UpdateCustomerError.UserNotFound);
            }
            catch (AccessDeniedException ex)
            {
                SetErrorOnUi(UpdateCustomerError.AccessDeniedException);
            }

            // Check errors
            if (customer == null)
                return;

            // Init UI elements
            customer.Phone = AppSettings.PhoneNumber;
            // The customer becomes the form's source after its Phone has been replaced by
            // AppSettings.PhoneNumber, the formatted number stored when the code was verified.
            SignUpInfo.Customer = customer;
            // Both the form and ProfileLoaded start on the customer's first profile; with a null
            // or empty Profiles list both become null.
            SignUpInfo.Profile = customer.Profiles?.FirstOrDefault();
            ProfileLoaded = customer.Profiles?.FirstOrDefault();
        }

        private void ProfileChangedImpl(Profile profile)
        {
            SignUpInfo.Profile = profile;
        }

        #endregion



        #region Private methods

        /// <summary>
        /// Each validation step reports one SignUpInfoError and returns, so only the first failing
        /// check is shown. After a successful update the user is logged in again with Username and
        /// the stored password, and navigation happens only if that login succeeds.
        /// </summary>
        private async Task SaveImpl()
        {
            bool success = false;

            if (!checkMandatoryFields())
                return;

            // Check the email validity
            if (!checkEmailValidity(SignUpInfo.Mail))
            {
                return;
            }

            // Check the age of the customer
            if (!checkBirthDateValidity(SignUpInfo.Birthdate))
            {
                return;
            }

            // Prepare CustomerInfo
            SignUpInfo.Customer.Profiles = new List<Profile> { SignUpInfo.Profile };
            // The update replaces the customer's profile list with just the selected profile and
            // sends the password kept in AppSettings.
            SignUpInfo.Customer.Password = AppSettings.Password;
            SignUpInfo.Mail = SignUpInfo.Mail.ToLower().Trim();

            // Send update
            try
            {
                // Each service exception maps to an UpdateCustomerError; success stays false for
                // all of them, which skips the login and navigation.
                await customerService.UpdateCustomer(SignUpInfo.Customer).ConfigureAwait(false);

                success = true;
            }
            catch (CustomerNotFoundException ex)
            {
                SetErrorOnUi(UpdateCustomerError.UserNotFound);
            }
            catch (DuplicateUserNameException ex)
            {
                SetErrorOnUi(UpdateCustomerError.UserNameAlreadyExists);
            }
            catch (DuplicateEmailException ex)
            {
                SetErrorOnUi(UpdateCustomerError.EmailAlreadyExists);
            }
            catch (MissingPasswordException ex)
            {
                SetErrorOnUi(UpdateCustomerError.MissingPassword);
            }
            catch (MissingParameterException ex)
            {
                SetErrorOnUi(UpdateCustomerError.MissingParameterException);
            }
            catch (FenleVikNetworkException ex)
            {
                SetErrorOnUi(UpdateCustomerError.NetworkException);
            }
            catch (FenleVikApiException ex)
            {
                SetErrorOnUi(UpdateCustomerError.AccessDeniedException);
            }

            // Open new page
            if (success)
            {
                var loginSuccess = false;

                try
                {
                    // Login to server
                    await customerService.LogIn(SignUpInfo.Username, AppSettings.Password).ConfigureAwait(false);
                    loginSuccess = true;
                }
                catch (AccessDeniedException)
                {
                    // When we are redirected to login page, login information are not available and we don't need to notify exception to user
                    NotifyUnauthorizedException();
                }
                catch (FenleVikJsonException ex)
                {
                    // JSON and other API errors during login are shown as AccessDeniedException
                    // and leave loginSuccess false, so no page opens.
                    SetErrorOnUi(UpdateCustomerError.AccessDeniedException);
                }
                catch (FenleVikApiException ex)
                {
                    SetErrorOnUi(UpdateCustomerError.AccessDeniedException);
                }

                if (loginSuccess)
                {
                    // iOS goes straight to MainViewModel; Android and every other platform go
                    // through AppInitializationViewModel.
                    switch (CrossDeviceInfo.Current.Platform)
                    {
                        case Plugin.DeviceInfo.Abstractions.Platform.iOS:
                            ShowViewModel<MainViewModel>();
                            break;

                        case Plugin.DeviceInfo.Abstractions.Platform.Android:
                        default:
                            ShowViewModel<AppInitializationViewModel>();
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Checks the mandatory fields
        /// </summary>
        private bool checkMandatoryFields()
        {
            // Whitespace-only values count as missing: a first name of three spaces trims to an
            // empty string and sets MissingFirstName. Checks stop at the first missing field, in
            // the order first name, last name, mail.
            if (SignUpInfo.FirstName == null || SignUpInfo.FirstName.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.MissingFirstName);
                return false;
            }

            if (SignUpInfo.LastName == null || SignUpInfo.LastName.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.MissingLastName);
                return false;
            }

            if (SignUpInfo.Mail == null || SignUpInfo.Mail.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.MailMissing);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Checks the age of the customer.
        /// </summary>
        /// <returns>The birth date validity.</returns>
        /// <param name="birthday">Birthday.</param>
        public bool checkBirthDateValidity(DateTime birthday)
        {

            var result = true;

            //Birthday must be before today
            if (DateTime.Compare(birthday, DateTime.Today) >= 0) //bd > td, bd = td
            {
                // DateTime.Compare gives 0 for today at midnight and a positive value for any
                // later moment, including a time later today, so only birth dates before today
                // pass.
                result = false;
                SetFormErrorOnUi(SignUpInfoError.BirthdateNonValid);
            }

            return result;
        }

        /// <summary>
        /// Checks the email.
        /// </summary>
        /// <returns>The email validity.</returns>
        /// <param name="emailaddress">Email address.</param>
        public bool checkEmailValidity(string emailaddress)
        {

            // Remove blank spaces at the beginning and at the end of the string
            if (emailaddress.StartsWith(" ") || emailaddress.EndsWith(" "))
            {
                // Only leading or trailing space characters trigger the trim, and the trimmed
                // value is written back to SignUpInfo.Mail for later steps. SaveImpl calls this
                // only after checkMandatoryFields has rejected a null or blank Mail.
                emailaddress = emailaddress.Trim();
                SignUpInfo.Mail = emailaddress;
            }

            var emailRegEx = new Regex(
                    @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");

            // IsEmailValid keeps the latest result, and its setter re-queries Save.
            if (emailRegEx.Match(emailaddress).Success)
            {
                IsEmailValid = true;

            }

            else
            {
                IsEmailValid = false;
                SetFormErrorOnUi(SignUpInfoError.MailNotValid);
            }

            return IsEmailValid;
        }

        private void fillProfiles(IList<Profile> profiles)
        {
            // Profiles is bound to the view, so its contents are replaced on the main thread;
            // Clear followed by AddRange swaps the whole list.
            InvokeOnMainThread(() =>
            {
                // Remove all
                Profiles.Clear();

                // Add all
                Profiles.AddRange(profiles);
            });
        }

        /// <summary>
        /// Service calls continue after ConfigureAwait(false), so the bound property is assigned on
        /// the main thread.
        /// </summary>
        private void SetErrorOnUi(UpdateCustomerError error)
        {
            InvokeOnMainThread(() => { UpdateCustomerError = error; });
        }

        private void SetFormErrorOnUi(SignUpInfoError error)
        {
            InvokeOnMainThread(() => { SignUpInfoError = error; });
        }

        #endregion



        #region ICancelable

        public void CancelCommands()
        {
            // Cancels a running save through its token; IsBusy is cleared on the main thread
            // whether or not a save was running.
            if (Save.IsRunning)
            {
                Save.Cancel();
            }

            InvokeOnMainThread(() => { IsBusy = false; });
        }

        #endregion
    }
}
