/*
 * Root of the client's error hierarchy. The error types shown here all derive from
 * FenleVikApiException, and the subclasses in this file mark transport failures, unreadable JSON
 * and denied access.
 */
using System;

namespace FenleVik.Api.Exceptions
{
    public class FenleVikApiException : Exception
    {
        public FenleVikApiException()
        {
        }

        /// <summary>
        /// The optional inner exception lets the network and JSON subclasses keep the original
        /// HttpRequestException or JsonException.
        /// </summary>
        public FenleVikApiException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class FenleVikNetworkException : FenleVikApiException
    {
        public FenleVikNetworkException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FenleVikJsonException : FenleVikApiException
    {
        public FenleVikJsonException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class AccessDeniedException : FenleVikApiException
    {
        public AccessDeniedException()
        {
        }

        /// <summary>
        /// ExFactory.AccessDenied uses this constructor, passing the response text.
        /// </summary>
        public AccessDeniedException(string message) : base(message)
        {
        }
    }
}
