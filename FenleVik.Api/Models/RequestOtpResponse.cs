/*
 * Empty response type; reading into it keeps no field of the body.
 */
namespace FenleVik.Api.Models
{
    public class RequestOtpResponse
    {
    }
}
