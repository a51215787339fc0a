using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Api.Models;
using FenleVik.Core.Helpers;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using Order = FenleVik.Data.Cart.Order;
using Product = FenleVik.Data.Offer.Product;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Sale service
    /// </summary>
    public interface ISaleService
    {
        /// <summary>
        ///     Cart updated handler
        /// </summary>
        event EventHandler CartUpdated;

        /// <summary>
        ///     Update the cart with the cart contained in the headers
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidParameterException">Invalid parameter sent in headers</exception>
        /// <exception cref="ProductNotFoundException">Product some products in the cart are not found</exception>
        /// <exception cref="ProductProfileNotFoundException">Product some profiles in the cart are not found</exception>
        /// <exception cref="ProductNotYetOnSaleException">Product some products are not yet on sale</exception>
        /// <exception cref="ProductNotOnSaleAnyMoreException">Product some products are not on sale anymore</exception>
        Task<IEnumerable<CartEntry>> SynchronizeCart(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Synchronizes orders
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IEnumerable<Order>> SynchronizeOrders(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Gets the cart
        /// </summary>
        Task<IEnumerable<CartEntry>> GetCart(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Adds to the local cart
        /// </summary>
        /// <param name="cartEntry">The entry to add to the cart</param>
        /// <param name="cancellationToken"></param>
        /// <param name="sender"></param>
        Task AddToCart(CartEntry cartEntry, object sender = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Adds all cartentry to the local cart
        /// </summary>
        /// <param name="cartEntries">IEnumerable of entry to add to the cart</param>
        /// <param name="cancellationToken"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        Task AddToCart(IEnumerable<CartEntry> cartEntries, object sender = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Deletes a cart entry
        /// </summary>
        /// <param name="cartEntry">CartEntry</param>
        /// <param name="cancellationToken"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        Task DeleteFromCart(CartEntry cartEntry, object sender = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Deletes a cart entry from product
        /// </summary>
        /// <param name="product">Product</param>
        /// <param name="cancellationToken"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        Task DeleteFromCart(Product product, object sender = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Deletes the cart
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        Task DeleteCart(object sender = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Saves a CartEntry to local cart
        /// </summary>
        /// <param name="cartEntry">CartEntry</param>
        /// <param name="cancellationToken"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        Task SaveToCart(CartEntry cartEntry, object sender = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Retrieves the purchase uri
        /// </summary>
        /// <param name="scheme">Card type</param>
        /// <param name="amount">Amount in cents</param>
        /// <param name="saveCard">Boolean</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<Uri> GetPurchaseUri(CardType scheme, int amount, bool saveCard, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Purchase using a saved card
        /// </summary>
        /// <param name="scheme">Card type</param>
        /// <param name="amount"></param>
        /// <param name="saveCard"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task PurchaseWithSavedCard(CardType scheme, int amount, bool saveCard, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Gets the uri of the invoice for the given order id
        /// </summary>
        /// <param name="orderId">Id of the order</param>
        /// <returns>Uri</returns>
        string GetInvoiceUrl(int orderId);

        /// <summary>
        ///     Gets all orders
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IEnumerable<Order>> GetOrders(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Retrieves the last purchases
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IEnumerable<PurchaseHistory>> GetLastPurchases(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Gets the cart item count
        /// </summary>
        /// <param name="cartEntries"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<int> GetCartItemCount(IEnumerable<CartEntry> cartEntries = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Saves the cart in local memory then clears it
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        Task SaveAndClearCart(object sender = null);
    }
}
