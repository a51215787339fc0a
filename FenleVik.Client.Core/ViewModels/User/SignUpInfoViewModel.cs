/*
 * Form model for sign-up that wraps a Customer. Most properties read and write straight through to
 * Customer fields and raise their own change notification, so Customer is the single store for the
 * entered data. Password2 and Profile are held here; Profile is also written into
 * Customer.Profiles. Assigning a new Customer raises change notifications for all properties so
 * the form refreshes.
 */
using System;
using System.Collections.Generic;
using FenleVik.Data.User;
using FenleVik.Data.Offer;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.User
{
    public class SignUpInfoViewModel : MvxNotifyPropertyChanged
    {
        #region Constructor

        public SignUpInfoViewModel()
        {
            // Customer is created first because every pass-through property dereferences it. The
            // Birthdate setter below writes into this instance.
            Customer = new Customer()
            {
                AccountType = AccountType.Person,
            };

            //Set a default value for the birthday picker.
            Birthdate = new DateTime(1980, 1, 1);
        }

        #endregion

        #region User

        /// <summary>
        /// The setter writes to Customer and then raises its own change notification; SetProperty
        /// is not used here, so the event fires even when the value is unchanged.
        /// </summary>
        public string Phone { get { return Customer.Phone; } set { Customer.Phone = value; RaisePropertyChanged(() => Phone); } }

        public string FirstName { get { return Customer.FirstName; } set { Customer.FirstName = value; RaisePropertyChanged(() => FirstName); } }

        public string LastName { get { return Customer.LastName; } set { Customer.LastName = value; RaisePropertyChanged(() => LastName); } }

        public DateTime Birthdate { get { return Customer.Birthdate; } set { Customer.Birthdate = value;  RaisePropertyChanged(() => Birthdate);  } }

        public string Mail { get { return Customer.Mail; } set { Customer.Mail = value; RaisePropertyChanged(() => Mail); } }

        public string Username { get { return Customer.Username; } set { Customer.Username = value; RaisePropertyChanged(() => Username); } }

        public string Password { get { return Customer.Password; } set { Customer.Password = value; RaisePropertyChanged(() => Password); } }

        /// <summary>
        /// The confirmation password is never copied to Customer, so only Password reaches the
        /// stored customer.
        /// </summary>
        private string password2;

        public string Password2 { get { return password2; } set { SetProperty(ref password2, value); } }

        #endregion

        #region Address

        /// <summary>
        /// Maps onto Customer.Address1.
        /// </summary>
        public string Address { get { return Customer.Address1; } set { Customer.Address1 = value; RaisePropertyChanged(() => Address); } }

        public string ZipCode { get { return Customer.ZipCode; } set { Customer.ZipCode = value; RaisePropertyChanged(() => ZipCode); } }

        public string City { get { return Customer.City; } set { Customer.City = value; RaisePropertyChanged(() => City); } }

        public string Country { get { return Customer.Country; } set { Customer.Country = value; RaisePropertyChanged(() => Country); } }

        #endregion

        #region Contact options

        public string SecretQuestion { get { return Customer.SecretQuestion; } set { Customer.SecretQuestion = value; RaisePropertyChanged(() => SecretQuestion); } }

        public string SecretAnswer { get { return Customer.SecretAnswer; } set { Customer.SecretAnswer = value; RaisePropertyChanged(() => SecretAnswer); } }

        /// <summary>
        /// Maps onto Customer.PromotionalEmail; the property name differs from the field.
        /// </summary>
        public bool PromotionalMail { get { return Customer.PromotionalEmail; } set { Customer.PromotionalEmail = value; RaisePropertyChanged(() => PromotionalMail); } }

        public bool PromotionalSms { get { return Customer.PromotionalSms; } set { Customer.PromotionalSms = value; RaisePropertyChanged(() => PromotionalSms); } }

        #endregion

        private Profile profile;
        /// <summary>
        /// Profile
        /// </summary>
        /// <value>The profile.</value>
        public Profile Profile
        {
            get
            {
                return profile;
            }
            set
            {
                SetProperty(ref profile, value);
                // Each assignment replaces Profiles with a new one-item list. For example, setting
                // null leaves a list holding a single null entry.
                Customer.Profiles = new List<Profile> { value };
            }
        }

        private Customer customer;

        public Customer Customer
        {
            get { return customer; }
            set 
            { 
                SetProperty(ref customer, value);
                // Refreshes every binding, because the pass-through properties now read from the
                // new Customer. The local profile and password2 fields keep their old values.
                RaiseAllPropertiesChanged();
            }
        }
    }
}
