/*
 * Catalog category data, filled from camel-case JSON fields such as name and mediaUrl.
 */
namespace FenleVik.Api.Models
{
    public class Category
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MediaUrl { get; set; }
    }
}
