/*
 * One order line: the product and profile by id and by name, the quantity, and a price alongside
 * base, tax and total amounts as sent by the server.
 */
namespace FenleVik.Api.Models
{
    public class OrderProduct
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ProfileId { get; set; }
        public int Quantity { get; set; }
        public string ProductName { get; set; }
        public string ProfileName { get; set; }
        public double Price { get; set; }
        public double BasePrice { get; set; }
        public double ValueAddedTax { get; set; }
        public double TotalPrice { get; set; }
    }
}
