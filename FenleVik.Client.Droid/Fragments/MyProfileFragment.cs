/*
 * Shows the user's profile form in the main screen's content frame and reacts to three view-model
 * properties: profile loaded, update error and form-validation error. The weak subscriptions made
 * in OnCreateView are kept in token fields and disposed in OnDestroyView, so their handlers stop
 * with the view. The birthdate is picked in a native date dialog that writes straight back into
 * the view model's sign-up info. Errors appear either inline on the matching EditText or in an
 * alert dialog, and update errors are reset to None once shown.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Helpers;
using FenleVik.Data.Offer;
using FenleVik.Data.User;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.Platform.WeakSubscription;
using FenleVik.Client.Core.ViewModels;

namespace FenleVik.Client.Droid.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, true)]
    [Register("fenlevik.client.droid.fragments.MyProfileFragment")]
    public class MyProfileFragment : FragmentBase<MyProfileViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_my_profile;
        protected override int MenuPosition => 4;
        protected override int TitleId => Resource.String.menu_my_account;

        /// <summary>
        /// Tokens returned by WeakSubscribe; each one is disposed in OnDestroyView so its handler
        /// no longer runs against a destroyed view.
        /// </summary>
        private IDisposable profileLoadedToken;
        private IDisposable updateCustomerErrorToken;
        private IDisposable signUpInfoErrorToken;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Each handler ignores the event arguments and reads the current property value from
            // ViewModel when it runs.
            profileLoadedToken = ViewModel.WeakSubscribe(() => ViewModel.ProfileLoaded, (s, e) => OnCustomerProfileLoaded());
            updateCustomerErrorToken = ViewModel.WeakSubscribe(() => ViewModel.UpdateCustomerError, (s, e) => ShowErrorMessage());
            signUpInfoErrorToken = ViewModel.WeakSubscribe(() => ViewModel.SignUpInfoError, (s, e) => ShowFormError());

            // The birthdate row is a LinearLayout used as a button; clicking it opens the date
            // picker.
            var btnSelectBirthdate = view.FindViewById<LinearLayout>(Resource.Id.ll_signup_birthdate);

            btnSelectBirthdate.Click += OnBirthdateClick;

            return view;
        }

        public override void OnDestroyView()
        {
            profileLoadedToken.Dispose();
            updateCustomerErrorToken.Dispose();
            signUpInfoErrorToken.Dispose();
            base.OnDestroyView();
        }

        private void OnBirthdateClick(object sender, EventArgs eventArgs)
        {
            // DatePickerDialog takes a zero-based month while DateTime.Month is one-based, hence
            // the -1; a birthdate of 15 March opens the picker on month index 2, day 15.
            var dialog = new DatePickerDialog(Context, OnDatePicked, ViewModel.SignUpInfo.Birthdate.Year, ViewModel.SignUpInfo.Birthdate.Month - 1, ViewModel.SignUpInfo.Birthdate.Day);
            dialog.Show();
        }

        private void OnDatePicked(object sender, DatePickerDialog.DateSetEventArgs args)
        {
            // The picked date goes straight into the view model, so the next time the dialog opens
            // it starts on this date.
            ViewModel.SignUpInfo.Birthdate = args.Date;
        }

        /// <summary>
        /// Selects the spinner entry matching the customer's first profile; both loops break early,
        /// so only the first element of Customer.Profiles counts. Example: customer profiles with
        /// Ids 7 and 9 and vm.Profiles with Ids 3, 7, 12 give Id 7 and select position 1.
        /// </summary>
        private void OnCustomerProfileLoaded()
        {
            MyProfileViewModel vm = ViewModel;

            // With no profile list the spinner keeps whatever selection it already has.
            if (vm.SignUpInfo.Customer.Profiles != null)
            {
                MvxAppCompatSpinner spinner = View.FindViewById<MvxAppCompatSpinner>(Resource.Id.spinProfiles);

                // Stays -1 when the customer's list is empty; then no entry matches unless some
                // profile Id is -1, and the spinner is left unchanged.
                int customerProfileId = -1;
                foreach (Profile profile in vm.SignUpInfo.Customer.Profiles)
                {
                    customerProfileId = profile.Id;
                    break;
                }

                // The index counts vm.Profiles in enumeration order and is used as a spinner
                // position, so the spinner must list vm.Profiles in that same order.
                int position = 0;
                foreach (Profile profile in vm.Profiles)
                {
                    if (profile.Id.Equals(customerProfileId))
                    {
                        spinner.SetSelection(position);
                        break;
                    }
                    position++;
                }
            }
        }

        /// <summary>
        /// Returns null for None so the caller shows nothing; network, not-found and server errors
        /// share one message, and any unlisted value falls back to the sign-up info message.
        /// </summary>
        private string GetErrorText(UpdateCustomerError error)
        {
            string text;

            switch (error)
            {
                case UpdateCustomerError.None:
                    return null;
                case UpdateCustomerError.SignUpInfoError:
                    text = Resources.GetString(Resource.String.nuts1_error_signup_info);
                    break;
                case UpdateCustomerError.InvalidEmailFormat:
                    text = Resources.GetString(Resource.String.nuts1_error_email);
                    break;
                case UpdateCustomerError.InvalidEmail:
                    text = Resources.GetString(Resource.String.nuts1_error_email_invalid);
                    break;
                case UpdateCustomerError.InvalidName:
                    text = Resources.GetString(Resource.String.nuts1_error_invalid_name);
                    break;
                case UpdateCustomerError.InvalidSurname:
                    text = Resources.GetString(Resource.String.nuts1_error_invalid_surname);
                    break;
                case UpdateCustomerError.NetworkError:
                case UpdateCustomerError.CustomerNotFound:
                case UpdateCustomerError.ServerError:
                    text = Resources.GetString(Resource.String.nuts1_error_report_problem);
                    break;
                default:
                    text = Resources.GetString(Resource.String.nuts1_error_signup_info);
                    break;
            }

            return text;
        }

        /// <summary>
        /// InvalidEmail is shown inline on the email field and every other non-None error in an
        /// alert. Resetting the property to None may raise its change notification and re-enter
        /// this handler; GetErrorText then returns null and nothing more is shown.
        /// </summary>
        private void ShowErrorMessage()
        {
            MyProfileViewModel vm = ViewModel;
            string messageError = GetErrorText(vm.UpdateCustomerError);
            if (vm.UpdateCustomerError == UpdateCustomerError.InvalidEmail)
            {
                EditText txtEmail = View.FindViewById<EditText>(Resource.Id.txtSignupEmail);
                txtEmail.RequestFocus();
                txtEmail.SetError(Resources.GetString(Resource.String.nuts1_error_email_invalid), null);

                ViewModel.UpdateCustomerError = UpdateCustomerError.None;
                return;
            }

            if (!string.IsNullOrEmpty(messageError))
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(Context);
                string errorTitle = Resources.GetString(Resource.String.error);
                builder.SetTitle(errorTitle);
                builder.SetMessage(messageError);
                // The empty handler means the button only dismisses the dialog.
                builder.SetPositiveButton("OK", (s, e) => { });
                builder.Show();

                ViewModel.UpdateCustomerError = UpdateCustomerError.None;
            }
        }

        /// <summary>
        /// Name, surname and email-format problems focus the matching field and show the message
        /// inline; email length, missing-character and any other value show an alert instead.
        /// Unlike ShowErrorMessage, this handler leaves SignUpInfoError as it is.
        /// </summary>
        private void ShowFormError()
        {
            string err = Resources.GetString(Resource.String.error);
            AlertDialog.Builder builder = new AlertDialog.Builder(Context);
            EditText txtSignupName = View.FindViewById<EditText>(Resource.Id.txtSignupName);
            EditText txtSignupSurname = View.FindViewById<EditText>(Resource.Id.txtSignupSurname);
            EditText txtSignupEmail = View.FindViewById<EditText>(Resource.Id.txtSignupEmail);

            switch (ViewModel.SignUpInfoError)
            {
                case SignUpInfoError.InvalidName:
                    txtSignupName.RequestFocus();
                    txtSignupName.SetError(Resources.GetString(Resource.String.nuts1_error_name), null);
                        break;
                case SignUpInfoError.InvalidSurname:
                    txtSignupSurname.RequestFocus();
                    txtSignupSurname.SetError(Resources.GetString(Resource.String.nuts1_error_surname), null);
                    break;
                case SignUpInfoError.InvalidEmailFormat:
                    txtSignupEmail.RequestFocus();
                    txtSignupEmail.SetError(Resources.GetString(Resource.String.nuts1_error_email_format), null);
                    break;
                case SignUpInfoError.InvalidEmail:
                    txtSignupEmail.RequestFocus();
                    txtSignupEmail.SetError(Resources.GetString(Resource.String.nuts1_error_signup), null);
                    break;
                // These two email cases are shown in a dialog rather than on the field.
                case SignUpInfoError.EmailIndexOutOfRange:
                    {
                        int msg = Resource.String.nuts1_error_email;
                        builder.SetTitle(err);
                        builder.SetMessage(Resources.GetString(msg));
                        builder.SetPositiveButton("OK", (s, e) => { });
                        builder.Show();
                        break;
                    }
                case SignUpInfoError.EmailMissingCharacter:
                    {
                        int msg = Resource.String.nuts1_error_email_missing_character;
                        builder.SetTitle(err);
                        builder.SetMessage(Resources.GetString(msg));
                        builder.SetPositiveButton("OK", (s, e) => { });
                        builder.Show();
                        break;
                    }
                default:
                    {
                        int msg = Resource.String.nuts1_error_signup_info;
                        builder.SetTitle(err);
                        builder.SetMessage(Resources.GetString(msg));
                        builder.SetPositiveButton("OK", (s, e) => { });
                        builder.Show();
                        break;
                    }
            }
        }
    }
}
