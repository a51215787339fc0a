/*
 * Stores a dated record of a product bought under a profile, as a SQLite row with an
 * auto-incremented _id.
 */
using System;
using SQLite;

namespace FenleVik.Data.Cart
{
    public class PurchaseHistory
    {
        public PurchaseHistory()
        {
        }

        /// <summary>
        /// Id is left null here so the database assigns it on insert.
        /// </summary>
        public PurchaseHistory(int productId, int profileId, DateTime date)
        {
            ProductId = productId;
            ProfileId = profileId;
            Date = date;
        }

        [PrimaryKey, AutoIncrement, Column("_id")]
        public int? Id { get; set; }

        public int ProductId { get; set; }

        public int ProfileId { get; set; }

        public DateTime Date { get; set; }
    }
}
