/*
 * Runs the sign-up form. The constructor pre-fills the phone number and re-evaluates Save whenever
 * any field of SignUpInfo changes, and Init loads the selectable profiles and preselects the
 * default one. Save validates the form, registers the customer and then logs in with the same
 * credentials. Validation failures set SignUpInfoError and service failures set SignUpError, both
 * assigned on the main thread because code after an awaited call may resume elsewhere. A
 * successful log-in clears IsSignUpRequired and moves to AppInitializationViewModel, while LogOut
 * stops timed updates, logs out hard and returns to PhoneActivationViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FenleVik.Core.Extensions;
using FenleVik.Client.Core.ViewModels.User;
using MvvmCross.Core.ViewModels;
using System.Collections.ObjectModel;
using FenleVik.Data.Offer;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Helpers;
using FenleVik.Data;
using Plugin.DeviceInfo;
using Plugin.Connectivity;
using FenleVik.Data.User;
using System.Text.RegularExpressions;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Customer;

namespace FenleVik.Client.Core.ViewModels.User
{
    public class SignUpViewModel : ViewModelBase, ICancelable
    {
        private readonly ICustomerService customerService;

        private MvxAsyncCommand save;
        private IMvxCommand showTermsOfSale;
        private MvxCommand showPasswordRules;
        private MvxCommand<Profile> profileChanged;
        private MvxAsyncCommand logOut;
        private bool isTermsAccepted;
        private bool isPasswordMatch;
        private bool isPasswordValid;
        private bool isEmailValid;
        private bool isLoginValid;
        private bool isBusy;
        private bool showRules;
        private SignUpError signUpError;
        private SignUpInfoError signUpInfoError;

        public SignUpViewModel(ICustomerService customerService)
        {
            this.customerService = customerService;
            this.SignUpInfo = new SignUpInfoViewModel
            {
                Phone = AppSettings.PhoneNumber
            };

            // Any property change on SignUpInfo, whichever field it is, refreshes the Save command
            // and the CanSave binding, so no per-field wiring is needed here.
            SignUpInfo.PropertyChanged += (s, e) =>
            {
                Save.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanSave);
            };

            Profiles = new ObservableCollection<Profile>();

            // Starts with no service error shown.
            SignUpError = SignUpError.NO_ERROR;
        }

        public SignUpInfoViewModel SignUpInfo { get; }

        public SignUpError SignUpError
        {
            get { return signUpError; }
            set
            {
                SetProperty(ref signUpError, value);
            }
        }

        public SignUpInfoError SignUpInfoError
        {
            get { return signUpInfoError; }
            set
            {
                SetProperty(ref signUpInfoError, value);
            }
        }
        
        public MvxAsyncCommand Save
        {
            get
            {
                // Created once on first access with no can-execute predicate, so the bindable
                // CanSave property is what reflects whether the form is complete.
                return save ?? (save = new MvxAsyncCommand(SaveImpl));
            }
        }

        public MvxCommand<Profile> ProfileChanged
        {
            get
            {
                return profileChanged ?? (profileChanged = new MvxCommand<Profile>(ProfileChangedImpl));
            }
        }

        public IMvxCommand ShowTermsOfSale
        {
            get
            {
                return showTermsOfSale ?? (showTermsOfSale = new MvxCommand(() => ShowViewModel<TermsOfSaleViewModel>()));
            }
        }

        public MvxCommand ShowPasswordRules
        {
            get
            {
                return showPasswordRules ?? (showPasswordRules = new MvxCommand(ShowPasswordRulesImpl));
            }
        }
        
        public MvxAsyncCommand LogOut
        {
            get
            {
                return logOut ?? (logOut = new MvxAsyncCommand(LogOutImpl));
            }
        }

        public ObservableCollection<Profile> Profiles { get; }

        public bool IsTermsAccepted
        {
            get { return isTermsAccepted; }
            set
            {
                SetProperty(ref isTermsAccepted, value);
                Save.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanSave);
            }
        }

        public bool ShowRules
        {
            get { return showRules; }
            set { SetProperty(ref showRules, value); }
        }

        public bool IsPasswordMatch
        {
            get { return isPasswordMatch; }
            set { SetProperty(ref isPasswordMatch, value); }
        }

        public bool IsEmailValid
        {
            get { return isEmailValid; }
            set { SetProperty(ref isEmailValid, value);
                Save.RaiseCanExecuteChanged();
            }
        }

        public bool IsLoginValid
        {
            get { return isLoginValid; }
            set { SetProperty(ref isLoginValid, value);
                Save.RaiseCanExecuteChanged();
            }
        }

        public bool IsPasswordValid
        {
            get { return isPasswordValid; }
            set { SetProperty(ref isPasswordValid, value);
                Save.RaiseCanExecuteChanged();
            }
        }
        
        public bool IsBusy
        {
            get { return isBusy; }
            private set { SetProperty(ref isBusy, value); }
        }
        
        public bool IsValidatedWereCaptcha { get; set; }

        /// <summary>
        /// Computed on each read; because it calls checkPasswords, reading it also updates
        /// IsPasswordMatch.
        /// </summary>
        public bool CanSave => CanSaveCommand();

        public async Task Init()
        {
            IList<Profile> profiles = null;
            try
            {
                // Profiles are fetched on a pool thread. A JSON or API failure is swallowed, which
                // leaves profiles null, the list empty and SignUpInfo.Profile at its current
                // value.
                profiles = (await Task.Run(async () => await customerService.GetDistantProfiles().ConfigureAwait(false)).ConfigureAwait(false)).ToList();
                var defaultProfile = profiles.FirstOrDefault(p => p.DefaultProfile);
                if (defaultProfile != null)
                {
                    SignUpInfo.Profile = defaultProfile;
                }
            }
            catch (FenleVikJsonException) { }
            catch (FenleVikApiException) { }

            if (profiles != null)
            {
                // The ObservableCollection is filled on the main thread after the background
                // fetch, since the view observes its changes.
                InvokeOnMainThread(() => Profiles.AddRange(profiles));
            }
        }

        public void CancelCommands()
        {
            // Only a running Save is cancelled; IsBusy is reset on the main thread in every case.
            if (Save.IsRunning)
            {
                Save.Cancel();
            }
            InvokeOnMainThread(() => IsBusy = false);
        }

        private void ProfileChangedImpl(Profile profile)
        {
            SignUpInfo.Profile = profile;
        }
        
        private void ShowPasswordRulesImpl()
        {
            ShowRules = true;
        }

        private bool checkPasswords()
        {
            // SignUpInfo.Password must be non-null because Equals is called on it, and both
            // callers check that first. A null Password2 simply yields false.
            IsPasswordMatch = SignUpInfo.Password.Equals(SignUpInfo.Password2);
            return IsPasswordMatch;
        }

        private void checkTermsAccepted()
        {
            if (!IsTermsAccepted)
            {
                SetFormErrorOnUi(SignUpInfoError.TERMS_NOT_ACCEPTED);
            }
        }

        public bool checkPasswordValidity(string password)
        {
            // The pattern accepts only strings with no whitespace and at least
            // AppSettings.CustomerPasswordSize characters. With a size of 8, "abcdefgh" passes,
            // while "abc defgh" and "abcdefg" fail. The password must be non-null, which SaveImpl
            // ensures by running checkMandatoryFields first.
            Regex regex = new Regex(@"^[^\s]{" + AppSettings.CustomerPasswordSize + ",}$");
            Match regexmatch = regex.Match(password);

            if (regexmatch.Success)
            {
                IsPasswordValid = true;
            }
            else
            {
                IsPasswordValid = false;
                SetFormErrorOnUi(SignUpInfoError.PASSWORD_INVALID);
            }

            return IsPasswordValid;
        }

        public bool checkBirthDateValidity(DateTime birthday)
        {
            // The full DateTime is compared with today's midnight, so a value of today at midnight
            // or any later instant fails, while any earlier instant passes.
            bool success = true;

            // birthday can't be after or equal today
            if (DateTime.Compare(birthday, DateTime.Today) >= 0)
            {
                success = false;
                SetFormErrorOnUi(SignUpInfoError.BIRTH_DATE_ERROR);
            }

            return success;
        }

        public bool checkEmailValidity(string emailaddress)
        {
            // Only a leading or trailing space character triggers the trim, and the trimmed value
            // is written back to SignUpInfo.Mail as well as used for the match.
            if(emailaddress.StartsWith(" ") || emailaddress.EndsWith(" "))
            {
                emailaddress = emailaddress.Trim();
                SignUpInfo.Mail = emailaddress;
            }

            Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            Match regexmatch = regex.Match(emailaddress);

            if (regexmatch.Success)
            {
                IsEmailValid = true;
            }
            else
            {
                IsEmailValid = false;
                SetFormErrorOnUi(SignUpInfoError.EMAIL_INVALID_FORMAT);
            }
            
            return IsEmailValid;
        }
        
        public bool checkLoginValidity(string login)
        {
            // Only the space character is rejected; other whitespace such as tabs passes this
            // check.
            if (login.Contains(" "))
            {
                IsLoginValid = false;
                SetFormErrorOnUi(SignUpInfoError.USERNAME_INVALID);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one form error is
        /// reported at a time, and whitespace-only text counts as missing. The password comparison
        /// runs only once both passwords are known non-null, and it also updates IsPasswordMatch.
        /// </summary>
        private bool checkMandatoryFields()
        {
            // check mandatory fields are present
            if (SignUpInfo.FirstName == null || SignUpInfo.FirstName.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.FIRSTNAME_MANDATORY);
                return false;
            }

            if (SignUpInfo.LastName == null || SignUpInfo.LastName.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.LASTNAME_MANDATORY);
                return false;
            }

            if (SignUpInfo.Mail == null || SignUpInfo.Mail.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.EMAIL_MANDATORY);
                return false;
            }

            if (SignUpInfo.Username == null || SignUpInfo.Username.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.USERNAME_MANDATORY);
                return false;
            }

            if (SignUpInfo.Password == null || SignUpInfo.Password.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.PASSWORD_MANDATORY);
                return false;
            }

            if (SignUpInfo.Password2 == null || SignUpInfo.Password2.Trim().Equals(""))
            {
                SetFormErrorOnUi(SignUpInfoError.PASSWORD2_MANDATORY);
                return false;
            }

            // Verify passwords are identical
            if (SignUpInfo.Password != null && SignUpInfo.Password2 != null && !checkPasswords())
            {
                SetFormErrorOnUi(SignUpInfoError.PASSWORDS_DONT_MATCH);
                return false;
            }

            if (!IsTermsAccepted)
            {
                SetFormErrorOnUi(SignUpInfoError.TERMS_NOT_ACCEPTED);
                return false;
            }

            return true;
        }


        private bool CanSaveCommand()
        {
            // Unlike checkMandatoryFields, this tests plain emptiness, so whitespace-only fields
            // still enable saving, and it sets no form error. Password2 is not tested directly,
            // but it must equal Password through checkPasswords.
            return !string.IsNullOrEmpty(SignUpInfo.FirstName)
                && !string.IsNullOrEmpty(SignUpInfo.LastName)
                && !string.IsNullOrEmpty(SignUpInfo.Username)
                && !string.IsNullOrEmpty(SignUpInfo.Mail)
                && !string.IsNullOrEmpty(SignUpInfo.Password)
                && checkPasswords()
                && IsTermsAccepted;
        }
        
        private async Task SaveImpl()
        {
            bool success = false;

            // Validation short-circuits from left to right: mandatory fields, email format, birth
            // date, then password rules. Each failing check has already set its SignUpInfoError,
            // and nothing is sent.
            if (checkMandatoryFields() && checkEmailValidity(SignUpInfo.Mail) && checkBirthDateValidity(SignUpInfo.Birthdate) && checkPasswordValidity(SignUpInfo.Password))
            {
                // The stored address is lower-cased and trimmed before the customer data is sent.
                SignUpInfo.Mail = SignUpInfo.Mail.ToLower().Trim();

                try
                {
                    // success is set only when SignUp returns. Each mapped exception shows its
                    // SignUpError and skips the log-in below, while exceptions that match none of
                    // these catches propagate out of the command.
                    await customerService.SignUp(SignUpInfo.Customer).ConfigureAwait(false);
                    success = true;
                }
                catch (InvalidUuidException)
                {
                    SetErrorOnUi(SignUpError.INVALID_UUID);
                }
                catch (UuidNotFoundException)
                {
                    SetErrorOnUi(SignUpError.UNKNOWN_UUID);
                }
                catch (MissingParameterException)
                {
                    SetErrorOnUi(SignUpError.FORM_INVALID);
                }
                catch (MissingPasswordException)
                {
                    SetErrorOnUi(SignUpError.PASSWORD_MISSING);
                }
                catch (DuplicateUserNameException)
                {
                    SetErrorOnUi(SignUpError.PSEUDO_ALREADY_EXIST);
                }
                catch (DuplicateEmailException)
                {
                    SetErrorOnUi(SignUpError.EMAIL_ALREADY_EXIST);
                }
                catch (FenleVikApiException)
                {
                    SetErrorOnUi(SignUpError.UNKNOWN_ERR);
                }

                if (success)
                {
                    // Clears any service error left by an earlier attempt.
                    SignUpError = SignUpError.NO_ERROR;
                    var loginSuccess = false;

                    try
                    {
                        // Logs in with the credentials just registered. Access denied is handed to
                        // NotifyUnauthorizedException, other JSON or API failures show
                        // UNKNOWN_ERR, and in those cases the user stays on the form.
                        await customerService.LogIn(SignUpInfo.Username, SignUpInfo.Password).ConfigureAwait(false);
                        loginSuccess = true;
                    }
                    catch (AccessDeniedException)
                    {
                        NotifyUnauthorizedException();
                    }
                    catch (FenleVikJsonException) { SetErrorOnUi(SignUpError.UNKNOWN_ERR); }
                    catch (FenleVikApiException) { SetErrorOnUi(SignUpError.UNKNOWN_ERR); }

                    if (loginSuccess)
                    {
                        // IsSignUpRequired is cleared and the initialisation screen shown only
                        // after both sign-up and log-in succeed.
                        AppSettings.IsSignUpRequired = false;
                        ShowViewModel<AppInitializationViewModel>();
                    }
                   
                }
            }
        }

        private async Task LogOutImpl()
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

        private void SetErrorOnUi(SignUpError error)
        {
            // Marshalled to the main thread because SaveImpl calls this after awaits with
            // ConfigureAwait(false), so the property change is raised on the main thread.
            InvokeOnMainThread(() => SignUpError = error);
        }

        private void SetFormErrorOnUi(SignUpInfoError error)
        {
            // Form validation errors get the same marshalling, whichever thread the check runs on.
            InvokeOnMainThread(() => SignUpInfoError = error);
        }
    }
}
