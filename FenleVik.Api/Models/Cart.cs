/*
 * Immutable cart used as a body: a sequence of product lines, stored as passed without a copy.
 */
using System.Collections.Generic;

namespace FenleVik.Api.Models
{
    public class Cart
    {
        public Cart(IEnumerable<CartProduct> products)
        {
            Products = products;
        }

        public IEnumerable<CartProduct> Products { get; }
    }
}
