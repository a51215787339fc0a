/*
 * A price profile of a product. DefaultProfile is nullable, so absent, true and false are three
 * distinct states.
 */
namespace FenleVik.Api.Models
{
    public class Profile
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool? DefaultProfile { get; set; }
        public double Price { get; set; }
        public double ValueAddedTax { get; set; }
    }
}
