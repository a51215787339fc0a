/*
 * Pairs a display name with a card type for the payment type lists. ToString returns the name, and
 * equality and hashing use the name only, so two instances with the same name are equal whatever
 * their card type.
 */
using System;
using FenleVik.Api.Models;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class PaymentTypeViewModel : IEquatable<PaymentTypeViewModel>
    {
        public PaymentTypeViewModel(string name, CardType type)
        {
            this.Name = name;
            this.Type = type;
        }

        public string Name { get; }

        public CardType Type { get; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An instance of a derived type never equals a base instance, even with the same name.
            return obj.GetType() == GetType() && Equals((PaymentTypeViewModel)obj);
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }

        public bool Equals(PaymentTypeViewModel other)
        {
            return string.Equals(Name, other.Name);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
