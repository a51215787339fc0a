/*
 * Sale and order error types deriving from FenleVikApiException. ExFactory builds six of the
 * message-taking ones from a failed response. ProductNotFoundException and
 * ProductProfileNotFoundException are bare markers, and MaximumSaleNumberException also carries a
 * dictionary of parameters.
 */
using System.Collections.Generic;

namespace FenleVik.Api.Exceptions.Sale
{
    public class ProductNotFoundException : FenleVikApiException
    {
    }

    public class ProductProfileNotFoundException : FenleVikApiException
    {
    }

    public class ProductNotYetOnSaleException : FenleVikApiException
    {
        public ProductNotYetOnSaleException(string message) : base(message)
        {
        }
    }

    public class ProductNotOnSaleAnyMoreException : FenleVikApiException
    {
        public ProductNotOnSaleAnyMoreException(string message) : base(message)
        {
        }
    }

    public class MaximumSaleNumberPerCustomerException : FenleVikApiException
    {
        public MaximumSaleNumberPerCustomerException(string message) : base(message)
        {
        }
    }

    public class PaymentException : FenleVikApiException
    {
        public PaymentException(string message) : base(message)
        {
        }
    }

    public class OrderNotFoundException : FenleVikApiException
    {
        public OrderNotFoundException(string message) : base(message)
        {
        }
    }

    public class CartNotFoundException : FenleVikApiException
    {
        public CartNotFoundException(string message) : base(message)
        {
        }
    }

    public class MaximumSaleNumberException : FenleVikApiException
    {
        public MaximumSaleNumberException(string message, Dictionary<string, object> parameters) : base(message)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// The dictionary reference is stored as passed, without a copy, so later changes to the
        /// caller's dictionary show through here; it may also be null.
        /// </summary>
        public Dictionary<string, object> Parameters { get; }
    }
}
