/*
 * Turns a failed HttpResponseMessage into a typed exception whose message comes from the response.
 * Each async factory gets its text from Message, which tries to parse the server's error JSON and
 * otherwise falls back to the status code and reason phrase, then wraps that text in the matching
 * exception type. The factories return the exception without throwing it, so the caller decides
 * whether to throw. SmsNotSent and Blacklisted read no response and are synchronous.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions.Activation;
using FenleVik.Api.Exceptions.Catalog;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;

namespace FenleVik.Api.Exceptions
{
    public static class ExFactory
    {
        public static async Task<AccessDeniedException> AccessDenied(HttpResponseMessage response, string authToken) =>
            new AccessDeniedException(await Message(response).ConfigureAwait(false));

        public static async Task<FenleVikApiException> Exception(HttpResponseMessage response) =>
            new FenleVikApiException(await Message(response).ConfigureAwait(false));

        public static async Task<CustomerNotFoundException> CustomerNotFound(HttpResponseMessage response) =>
            new CustomerNotFoundException(await Message(response).ConfigureAwait(false));

        public static async Task<CategoryNotFoundException> CategoryNotFound(HttpResponseMessage response) =>
            new CategoryNotFoundException(await Message(response).ConfigureAwait(false));

        public static async Task<CartNotFoundException> CartNotFound(HttpResponseMessage response) =>
            new CartNotFoundException(await Message(response).ConfigureAwait(false));

        public static async Task<OrderNotFoundException> OrderNotFound(HttpResponseMessage response) =>
            new OrderNotFoundException(await Message(response).ConfigureAwait(false));

        public static async Task<ProductNotYetOnSaleException> ProductNotYetOnSale(HttpResponseMessage response) =>
            new ProductNotYetOnSaleException(await Message(response).ConfigureAwait(false));

        public static async Task<ProductNotOnSaleAnyMoreException> ProductNotOnSaleAnyMore(HttpResponseMessage response) =>
            new ProductNotOnSaleAnyMoreException(await Message(response).ConfigureAwait(false));

        public static async Task<MaximumSaleNumberPerCustomerException> MaximumSaleNumberPerCustomer(HttpResponseMessage response) =>
            new MaximumSaleNumberPerCustomerException(await Message(response).ConfigureAwait(false));

        public static async Task<PaymentException> PaymentError(HttpResponseMessage response) =>
            new PaymentException(await Message(response).ConfigureAwait(false));

        public static async Task<TicketNotFoundException> TicketNotFound(HttpResponseMessage response) =>
            new TicketNotFoundException(await Message(response).ConfigureAwait(false));

        public static async Task<InvalidParameterException> InvalidParameter(HttpResponseMessage response) =>
            new InvalidParameterException(await Message(response).ConfigureAwait(false));

        public static async Task<TicketValidationException> TicketsValidation(HttpResponseMessage response, IEnumerable<ValidationInfo> validations) =>
            new TicketValidationException(await Message(response).ConfigureAwait(false));

        /// <summary>
        /// TicketCheck yields the generic FenleVikApiException, built the same way as Exception.
        /// </summary>
        public static Task<FenleVikApiException> TicketCheck(HttpResponseMessage response, CheckRequest checkRequest) => Exception(response);

        /// <summary>
        /// These two read no response, so their exceptions carry no message.
        /// </summary>
        public static WrongPhoneNumberException SmsNotSent() => new WrongPhoneNumberException();

        public static BlacklistedException Blacklisted() => new BlacklistedException();

        /// <summary>
        /// ReadAs buffers the content before reading it, so the body can still be read again after
        /// this.
        /// </summary>
        private static async Task<string> Message(HttpResponseMessage response)
        {
            try
            {
                // Malformed JSON, such as an HTML error page, throws FenleVikJsonException; the
                // empty catch swallows it so that building the error never fails itself.
                var error = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);
                // A null result or a null Message falls through to the status line.
                if (error?.Message != null)
                    return error.Message;
            }
            catch (FenleVikJsonException)
            {
            }
            // Example: a 404 response with the reason phrase Not Found and an unusable body gives
            // "404 Not Found".
            return $"{(int)response.StatusCode} {response.ReasonPhrase}";
        }
    }

    /// <summary>
    /// Only three of the factories are offered as extensions; the rest are called through
    /// ExFactory.
    /// </summary>
    public static class ExFactoryExtensions
    {
        public static Task<AccessDeniedException> AccessDenied(this HttpResponseMessage response, string authToken) => ExFactory.AccessDenied(response, authToken);

        public static Task<FenleVikApiException> Exception(this HttpResponseMessage response) => ExFactory.Exception(response);

        public static Task<CustomerNotFoundException> CustomerNotFound(this HttpResponseMessage response) => ExFactory.CustomerNotFound(response);
    }
}
