/*
 * Holds an order's date and price totals as a SQLite row whose _id the caller sets, since the key
 * is not auto-incremented.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace FenleVik.Data.Cart
{
    public class Order
    {
		[PrimaryKey, Column("_id")]
		public int Id { get; set; }

		public DateTime Date { get; set; }

        public double BasePrice { get; set; }

        public double ValueAddedTax { get; set; }

        public double TotalPrice { get; set; }

        /// <summary>
        /// [Ignore] keeps this list out of the order table, so it lives only in memory.
        /// </summary>
        [Ignore]
        public IEnumerable<OrderProduct> Products { get; set; }
    }
}
