/*
 * Error body subtype that adds nothing to the code and message of FenleVikErrorBase.
 */
namespace FenleVik.Api.Models
{
    public class ValidationError : FenleVikErrorBase
    {
    }
}
