/*
 * Client for the cart, purchase and order endpoints under "mobile/sale", each sent with the
 * caller's auth token. Every method except GetInvoiceUrl sends one request through Api.Send. It
 * returns or deserializes on success and otherwise turns the failure into an exception. A 401
 * becomes AccessDenied in every method. Some 400 and 404 bodies are read as FenleVikErrorBase so
 * that their numeric Code can choose a sale-specific exception. Unknown codes fall back to the
 * generic exception, except in the two purchase methods, where an unknown 400 code becomes a
 * payment error. GetInvoiceUrl sends nothing and only builds an address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using static FenleVik.Api.Exceptions.ExFactory;

namespace FenleVik.Api.Clients.Api
{
    public class SaleApi : FenleVikApiResource
    {
        public SaleApi(FenleVikApi api) : base(api, "mobile/sale")
        {
        }

        /// <summary>
        /// A 404 here is reported as CartNotFound, so callers can tell a missing cart apart from
        /// other failures.
        /// </summary>
        public async Task<Cart> GetCart(string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/cart", authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return await response.Content.ReadAs<Cart>().ConfigureAwait(false);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    throw await CartNotFound(response).ConfigureAwait(false);
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        public async Task SaveCart(Cart cart, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The cart object is passed as the request body, and any success status returns with
            // no value.
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/cart", cart, authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) return;
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    // The error body is read only once the status is known to be 404. Code 7003
                    // becomes ProductProfileNotFoundException and code 9001 becomes
                    // ProductNotFoundException, both built with no arguments. Any other code falls
                    // back to the generic exception.
                    switch ((await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false)).Code)
                    {
                        case 7003:
                            throw new ProductProfileNotFoundException();
                        case 9001:
                            throw new ProductNotFoundException();
                        default:
                            throw await Exception(response).ConfigureAwait(false);
                    }
                case HttpStatusCode.BadRequest:
                    // For a 400, code 9002 means not yet on sale, 9003 means no longer on sale,
                    // and 10006 means the per-customer sale maximum was reached. Unlisted codes
                    // use the generic exception.
                    switch ((await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false)).Code)
                    {
                        case 9002:
                            throw await ProductNotYetOnSale(response);
                        case 9003:
                            throw await ProductNotOnSaleAnyMore(response);
                        case 10006:
                            throw await MaximumSaleNumberPerCustomer(response);
                        default:
                            throw await Exception(response).ConfigureAwait(false);
                    }
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns null for a 204 response. For any other success status it returns the URI of the
        /// request that produced the response, not a value read from the body.
        /// </summary>
        public async Task<Uri> Purchase(PurchaseOrder purchaseOrder, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/cart/purchase", purchaseOrder, authToken, cancellationToken: cancellationToken).ConfigureAwait(false);

            // This check must come before IsSuccessStatusCode, because 204 also counts as a
            // success status. In the other order, a 204 would return the request URI instead of
            // null.
            if (response.StatusCode.Equals(HttpStatusCode.NoContent))
            {
                return null;
            }

            if (response.IsSuccessStatusCode)
            {
                // The URI is taken from the request message attached to the response.
                return response.RequestMessage.RequestUri;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.BadRequest:
                    // Codes 9002 and 9003 map as in SaveCart, and any other 400 code becomes
                    // PaymentError rather than the generic exception. A 404 is not singled out and
                    // falls to the default case.
                    switch ((await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false)).Code)
                    {
                        case 9002:
                            throw await ProductNotYetOnSale(response);
                        case 9003:
                            throw await ProductNotOnSaleAnyMore(response);
                        default:
                            throw await PaymentError(response).ConfigureAwait(false);
                    }

                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Posts to a separate stored-card endpoint with the same purchase order shape. Every
        /// success status, 204 included, just returns, so no URI is produced here.
        /// </summary>
        public async Task PurchaseWithSavedCard(PurchaseOrder purchaseOrder, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/cart/purchaseWithStoredCard", purchaseOrder, authToken, cancellationToken: cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                // The 400 mapping matches Purchase: 9002 and 9003 map to the sale-date exceptions,
                // and everything else becomes PaymentError.
                case HttpStatusCode.BadRequest:
                    switch ((await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false)).Code)
                    {
                        case 9002:
                            throw await ProductNotYetOnSale(response);
                        case 9003:
                            throw await ProductNotOnSaleAnyMore(response);
                        default:
                            throw await PaymentError(response).ConfigureAwait(false);
                    }

                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A 404 on the order list becomes OrderNotFound.
        /// </summary>
        public async Task<IEnumerable<Order>> GetOrders(string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/orders", authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return await response.Content.ReadAs<IEnumerable<Order>>().ConfigureAwait(false);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    throw await OrderNotFound(response).ConfigureAwait(false);
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The order id is placed in the path, so orderId 15 gives ResourcePath + "/orders/15".
        /// Only 401 is handled specially here, so a 404 goes to the generic exception, unlike in
        /// GetOrders.
        /// </summary>
        public async Task<Order> GetOrder(int orderId, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Get, $"{ResourcePath}/orders/{orderId}", authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return await response.Content.ReadAs<Order>().ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.Unauthorized) 
                throw await AccessDenied(response, authToken).ConfigureAwait(false);
            throw await Exception(response).ConfigureAwait(false);
        }

        /// <summary>
        /// Concatenates BaseUri.AbsoluteUri with the invoice path and sends no request and no
        /// token. No slash is inserted between the two parts, so with orderId 15 the result is
        /// AbsoluteUri followed directly by ResourcePath + "/orders/15/invoice".
        /// </summary>
        public string GetInvoiceUrl(int orderId) => Api.BaseUri.AbsoluteUri + $"{ResourcePath}/orders/{orderId}/invoice";
    }
}
