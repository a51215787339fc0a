/*
 * Empty response type; reading into it keeps nothing from the body.
 */
namespace FenleVik.Api.Models
{
    public class CheckResponse
    {
    }
}
