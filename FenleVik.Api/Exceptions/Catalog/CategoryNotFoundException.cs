/*
 * Error for a missing catalog category, holding the text ExFactory.CategoryNotFound reads from the
 * response.
 */
namespace FenleVik.Api.Exceptions.Catalog
{
    public class CategoryNotFoundException : FenleVikApiException
    {
        public CategoryNotFoundException(string message) : base(message)
        {
        }
    }
}
