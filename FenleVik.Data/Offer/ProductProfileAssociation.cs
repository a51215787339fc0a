/*
 * Stores the price and tax rate of a product when it is sold under a given profile, as a SQLite
 * row whose _id the caller supplies because the key is not auto-incremented.
 */
using SQLite;

namespace FenleVik.Data.Offer
{
    public class ProductProfileAssociation
    {
        public ProductProfileAssociation()
        {
        }

        public ProductProfileAssociation(int id, int productId, int profileId, double price, double vat)
        {
            Id = id;
            ProductId = productId;
            ProfileId = profileId;
            Price = price;
            ValueAddedTax = vat;
        }

        [PrimaryKey, Column("_id")]
        public int Id { get; set; }

        public int ProductId { get; set; }

        public int ProfileId { get; set; }

        public double Price { get; set; }

        public double ValueAddedTax { get; set; }
    }
}
