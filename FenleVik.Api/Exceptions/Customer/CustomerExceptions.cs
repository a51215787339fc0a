/*
 * Customer and account error types, all deriving from FenleVikApiException so that one catch
 * covers them. Most are bare markers told apart only by type. Some also accept a message, and two
 * build their message from the UUID they are given.
 */
namespace FenleVik.Api.Exceptions.Customer
{
    public class CustomerNotFoundException : FenleVikApiException
    {
        public CustomerNotFoundException()
        {
        }

        /// <summary>
        /// ExFactory.CustomerNotFound uses this constructor, passing either the server's error text
        /// or the status line.
        /// </summary>
        public CustomerNotFoundException(string message) : base(message)
        {
        }
    }

    public class CardNotFoundException : FenleVikApiException
    {
    }

    public class BadCredentialsException : FenleVikApiException
    {
    }

    public class InvalidUuidException : FenleVikApiException
    {
        /// <summary>
        /// The UUID is inserted as given; a null value leaves an empty gap, because interpolation
        /// formats null as empty.
        /// </summary>
        public InvalidUuidException(string uuid) : base($"Invalid UUID {uuid}")
        {
        }
    }

    public class InvalidParameterException : FenleVikApiException
    {
        public InvalidParameterException()
        {
        }

        public InvalidParameterException(string message) : base(message)
        {
        }
    }

    public class MailPasswordResetException : FenleVikApiException
    {
    }

    public class MultipleCustomersException : FenleVikApiException
    {
    }

    public class MissingParameterException : FenleVikApiException
    {
        public MissingParameterException()
        {
        }

        public MissingParameterException(string message) : base(message)
        {
        }
    }

    public class DuplicateUserNameException : FenleVikApiException
    {
    }

    public class MissingPasswordException : FenleVikApiException
    {
    }

    public class DuplicateEmailException : FenleVikApiException
    {
    }

    public class UuidNotFoundException : FenleVikApiException
    {
        public UuidNotFoundException(string uuid) : base($"UUID {uuid} not found")
        {
        }
    }

    public class SignatureErrorException : FenleVikApiException
    {
    }

    public class ProfileNotFoundException : FenleVikApiException
    {
    }
}
