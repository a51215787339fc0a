/*
 * A product for sale, with its selling window and its profiles. MaxSaleNumberPerCustomer is
 * nullable, so a missing value reads as null rather than zero.
 */
using System;
using System.Collections.Generic;

namespace FenleVik.Api.Models
{
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MediaUrl { get; set; }
        public DateTime StartSellingDate { get; set; }
        public DateTime StopSellingDate { get; set; }
        public int? MaxSaleNumberPerCustomer { get; set; }
        public IEnumerable<Profile> Profiles { get; set; }
    }
}
