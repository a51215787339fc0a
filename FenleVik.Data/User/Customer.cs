/*
 * Stores a customer's account, contact details, address, marketing choices, secret question and
 * card summary as a SQLite row keyed by Id, with profiles attached only in memory. The full
 * constructor fills most fields but leaves AccountType, Phone, Username, Password and PublicKey at
 * their defaults, so callers must set those separately.
 */
using System;
using System.Collections.Generic;
using FenleVik.Data.Offer;
using SQLite;

namespace FenleVik.Data.User
{
    public class Customer
    {
        public Customer()
        {
        }

        /// <summary>
        /// The email parameter is stored in Mail and promoSMS in PromotionalSms.
        /// </summary>
        public Customer(int id, string firstName, string lastName, DateTime birthdate, string email, string address1, string address2,
            string zipCode, string city, string country, bool promoEmail, bool promoSMS, string secretQuestion, string secretAnswer, string cardType,
            string cardDate, string cardLastTwoDigits, IEnumerable<Profile> profiles)
        {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
            Birthdate = birthdate;
            Mail = email;
            Address1 = address1;
            Address2 = address2;
            ZipCode = zipCode;
            City = city;
            PromotionalEmail = promoEmail;
            PromotionalSms = promoSMS;
            SecretQuestion = secretQuestion;
            SecretAnswer = secretAnswer;
            CardType = cardType;
            CardDate = cardDate;
            CardLastTwoDigits = cardLastTwoDigits;
            Profiles = profiles;
			Country = country;
        }

        /// <summary>
        /// Unlike the _id column in the other tables here, this key column keeps the name Id, and
        /// it is not auto-incremented, so the caller must supply it.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public AccountType AccountType { get; set; }

        public String Phone { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string PublicKey { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime Birthdate { get; set; }

        public string Mail { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string ZipCode { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public bool PromotionalEmail { get; set; }

        public bool PromotionalSms { get; set; }

        public string SecretQuestion { get; set; }

        public string SecretAnswer { get; set; }

        public string CardType { get; set; }

        public string CardDate { get; set; }

        public string CardLastTwoDigits { get; set; }

        /// <summary>
        /// [Ignore] keeps profiles out of the customer table; CustomerProfile rows pair a
        /// CustomerId with a ProfileId.
        /// </summary>
        [Ignore]
        public IEnumerable<Profile> Profiles { get; set; }
    }
}
