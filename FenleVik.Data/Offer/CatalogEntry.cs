/*
 * Places a product in a category as a SQLite row; the caller supplies the _id because the key is
 * not auto-incremented.
 */
using SQLite;

namespace FenleVik.Data.Offer
{
    public class CatalogEntry
    {
        public CatalogEntry()
        {
        }

        public CatalogEntry(int id, int categoryId, int productId)
        {
            Id = id;
            CategoryId = categoryId;
            ProductId = productId;
        }

        [PrimaryKey, Column("_id")]
        public int Id { get; set; }

        public int CategoryId { get; set; }

        public int ProductId { get; set; }
    }
}
