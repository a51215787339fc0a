/*
 * A placed order with its base price, tax and total as doubles, its date, and the OrderProduct
 * lines it contains.
 */
using System;
using System.Collections.Generic;

namespace FenleVik.Api.Models
{
    public class Order
    {
        public int Id { get; set; }
        public double BasePrice { get; set; }
        public double ValueAddedTax { get; set; }
        public double TotalPrice { get; set; }
        public DateTime Date { get; set; }
        public IEnumerable<OrderProduct> Products { get; set; }
    }
}
