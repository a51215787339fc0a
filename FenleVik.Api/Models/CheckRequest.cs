/*
 * Empty request type; having no properties, it serialises to an empty JSON object.
 */
namespace FenleVik.Api.Models
{
    public class CheckRequest
    {
    }
}
