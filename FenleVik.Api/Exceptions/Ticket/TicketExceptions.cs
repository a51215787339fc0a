/*
 * Ticket error types. ValidationBeforeStartingDateException derives from
 * TicketValidationException, so a catch for TicketValidationException also takes it; the other
 * types derive directly from FenleVikApiException.
 */
namespace FenleVik.Api.Exceptions.Ticket
{
    public class NotEnoughTokenException : FenleVikApiException
    {
        public NotEnoughTokenException()
        {
        }

        public NotEnoughTokenException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// ExFactory.TicketsValidation builds this type with the response's error text.
    /// </summary>
    public class TicketValidationException : FenleVikApiException
    {
        public TicketValidationException()
        {
        }

        public TicketValidationException(string message) : base(message)
        {
        }
    }

    public class MaximumConnectionsAllowedException : FenleVikApiException
    {
        public MaximumConnectionsAllowedException(string message) : base(message)
        {
        }
    }

    public class ValidationBeforeStartingDateException : TicketValidationException
    {
        public ValidationBeforeStartingDateException()
        {
        }

        public ValidationBeforeStartingDateException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// ExFactory.TicketNotFound builds this type from a failed response.
    /// </summary>
    public class TicketNotFoundException : FenleVikApiException
    {
        public TicketNotFoundException(string message) : base(message)
        {
        }
    }
}
