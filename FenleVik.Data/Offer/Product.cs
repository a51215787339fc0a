/*
 * Defines Product, a SQLite row for a sellable item with its selling window and per-customer
 * limit, and ProductInfo, which pairs a product with a profile, a pre-tax price and a tax rate in
 * memory. ProductInfo works out the tax-inclusive price on each read instead of storing it.
 * Products compare equal by Id alone, so they can serve as keys in sets and dictionaries.
 */
using System;
using SQLite;

namespace FenleVik.Data.Offer
{
    public class ProductInfo
    {
        public ProductInfo(Product product, Profile profile, double priceWithoutTax, double vat)
        {
            Product = product;
            Profile = profile;
            PriceWithoutTax = priceWithoutTax;
            ValueAddedTax = vat;
        }

        public Product Product { get; set; }

        public Profile Profile { get; set; }

        public double PriceWithoutTax { get; set; }

        public double ValueAddedTax { get; set; }

        /// <summary>
        /// ValueAddedTax is read as a percentage, and the sum is rounded to two decimals using
        /// Math.Round's default round-half-to-even rule. For example, 9.99 at 5.5 gives 9.99 +
        /// 0.54945 = 10.53945, which is returned as 10.54.
        /// </summary>
        public double Price 
        { 
            get 
            { 
                return Math.Round(PriceWithoutTax + ((PriceWithoutTax * ValueAddedTax)/100), 2); 
            } 
        }
    }

    public class Product : IEquatable<Product>
    {
        public Product()
        {
        }

        public Product(int id, string name, DateTime startSellingDate, DateTime stopSellingDate, string description, string mediaUrl, int? maxSaleNumberPerCustomer, int defaultProfileId = 0)
        {
            Id = id;
            Name = name;
            Description = description;
            MediaUrl = mediaUrl;
            DefaultProfileId = defaultProfileId;
            StartSellingDate = startSellingDate;
            StopSellingDate = stopSellingDate;
            MaxSaleNumberPerCustomer = maxSaleNumberPerCustomer;
        }

        [PrimaryKey, Column("_id")]
        public int Id  { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string MediaUrl { get; set; }

        public int DefaultProfileId { get; set; }

        public DateTime StartSellingDate { get; set; }

        public DateTime StopSellingDate { get; set; }

        public int? MaxSaleNumberPerCustomer { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Before comparing Ids, this also requires both objects to have exactly the same
            // runtime type.
            return obj.GetType() == GetType() && Equals((Product) obj);
        }

        /// <summary>
        /// The hash is the Id so that it agrees with Equals; changing Id while a product sits in a
        /// hash-based collection would make it unreachable there.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }

        public bool Equals(Product other)
        {
            return other != null && Id == other.Id;
        }
    }
}
