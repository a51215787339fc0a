/*
 * Groups categories, catalog entries, products, profiles and product-profile prices in memory; it
 * carries no SQLite attributes, so it is not mapped to a table.
 */
using System.Collections.Generic;

namespace FenleVik.Data.Offer
{
    public class Catalog
    {
        public IEnumerable<Category> Categories { get; set; }

        public IEnumerable<CatalogEntry> Entries { get; set; }

        public IEnumerable<Product> Products { get; set; }

        public IEnumerable<Profile> Profiles { get; set; }

        public IEnumerable<ProductProfileAssociation> ProductProfileAssociations { get; set; }
    }
}
