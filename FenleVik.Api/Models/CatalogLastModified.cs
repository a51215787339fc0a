/*
 * Holds the date the catalog last changed, as read from the server's JSON.
 */
using System;

namespace FenleVik.Api.Models
{
    public class CatalogLastModified
    {
        public DateTime LastModificationDate { get; set; }
    }
}
