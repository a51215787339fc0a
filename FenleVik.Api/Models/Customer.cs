/*
 * Customer account data exchanged as JSON: identity, credentials, contact, address, marketing
 * opt-ins and a summary of the stored card. Every property is settable so that Json.NET can fill
 * it. Strings absent from the JSON stay null, and Birthdate stays DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace FenleVik.Api.Models
{
    public class Customer
    {
        public int Id { get; set; }
        public AccountType AccountType { get; set; }
        public string PublicKey { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime Birthdate { get; set; }
        public string Username { get; set; }
        public string Mail { get; set; }
        public string Password { get; set; }
        public IEnumerable<Profile> Profiles { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public bool PromotionalEmail { get; set; }
        public bool PromotionalSms { get; set; }
        public string SecretAnswer { get; set; }
        public string SecretQuestion { get; set; }
        /// <summary>
        /// The card fields are plain strings, so their format is not checked here.
        /// </summary>
        public string CardType { get; set; }
        public string CardDate { get; set; }
        public string CardLastTwoDigits { get; set; }
    }
}
