/*
 * One catalog section: a category together with the products listed under it.
 */
using System.Collections.Generic;

namespace FenleVik.Api.Models
{
    public class CatalogEntry
    {
        public Category Category { get; set; }
        public IEnumerable<Product> Products { get; set; }
    }
}
