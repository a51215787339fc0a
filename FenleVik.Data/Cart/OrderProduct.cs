/*
 * Records one product line of an order as a SQLite row, keeping the product and profile names and
 * the unit price, tax and totals beside their ids, with OrderId pointing at an Order.
 */
using SQLite;

namespace FenleVik.Data.Cart
{
    public class OrderProduct
    {
        [PrimaryKey, Column("_id")]
        public int Id { get; set; }

        public int OrderId { get; set; }

        public int ProductId { get; set; }

        public int ProfileId { get; set; }

        public string ProductName { get; set; }

        public string ProfileName { get; set; }

        public int Quantity { get; set; }

        public double Price { get; set; }

        public double BasePrice { get; set; }

        public double ValueAddedTax { get; set; }

        public double TotalPrice { get; set; }
    }
}
