/*
 * Marker exceptions for phone activation outcomes. Each derives from FenleVikApiException and
 * carries no message or data, so callers tell them apart only by type.
 */
namespace FenleVik.Api.Exceptions.Activation
{
    public class ValidationDelayException : FenleVikApiException
    {
    }

    public class ValidationAttemptsException : FenleVikApiException
    {
    }

    public class WrongOtpCodeException : FenleVikApiException
    {
    }

    public class DeviceNotFoundException : FenleVikApiException
    {
    }

    public class BlacklistedException : FenleVikApiException
    {
    }

    public class WrongPhoneNumberException : FenleVikApiException
    {
    }
}
