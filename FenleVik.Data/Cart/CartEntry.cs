/*
 * Persists one cart line as a SQLite row: a product, the profile it is bought under and a
 * quantity, keyed by an auto-incremented _id column.
 */
using SQLite;

namespace FenleVik.Data.Cart
{
    public class CartEntry
    {
        public CartEntry()
        {
        }

        /// <summary>
        /// Quantity defaults to 1, and Id stays null until the database assigns it on insert.
        /// </summary>
        public CartEntry(int productId, int profileId, int quantity = 1)
        {
            ProductId = productId;
            ProfileId = profileId;
            Quantity = quantity;
        }

        [PrimaryKey, AutoIncrement, Column("_id")]
        public int? Id { get; set; }

        public int ProductId { get; set; }

        public int ProfileId { get; set; }

        public int Quantity { get; set; }

        public override string ToString()
        {
            return string.Format("Id: {0}, ProductId: {1}, ProfileId: {2}, Quantity: {3}", Id, ProductId, ProfileId, Quantity);
        }
    }
}
