/*
 * Empty model; having no properties, it serialises to an empty JSON object.
 */
namespace FenleVik.Api.Models
{
    public class Feature
    {
    }
}
