/*
 * Keeps the shopping cart in a local SQLite database and synchronizes cart and orders with the
 * remote sale API. Cart changes are made locally, and SynchronizeCart checks each product's
 * per-customer limit before sending the whole cart. SynchronizeOrders replaces the local order and
 * order-product tables with the server's list, and GetOrders reads them back, falling back to the
 * stored copy when specific API errors occur. Cart mutations raise CartUpdated, but calls made
 * from inside this class pass the service itself as sender, which suppresses nested events so an
 * outer call raises just one. SaveAndClearCart records purchase history, empties the cart and
 * pushes the empty cart to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Data;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Api.Models;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using Order = FenleVik.Data.Cart.Order;
using Product = FenleVik.Data.Offer.Product;
using OrderProduct = FenleVik.Data.Cart.OrderProduct;

namespace FenleVik.Business.Services
{
    public class SaleService : ISaleService
    {
        static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<SaleService>();

        private readonly IApiService apiService;
        private readonly IOfferService offerService;
        /// <summary>
        /// Created once in the constructor from the connection that ISqlite supplies, and shared by
        /// every method here.
        /// </summary>
        private readonly SqliteClient db;

        public SaleService(IApiService apiService, IOfferService offerService, ISqlite sqlite)
        {
            this.apiService = apiService;
            this.offerService = offerService;

            db = new SqliteClient(sqlite.GetConnection());
        }

        /// <summary>
        /// The sender is the caller's sender argument, or this service when that argument is null.
        /// </summary>
        public event EventHandler CartUpdated;

        #region Cart

        /// <summary>
        /// The returned value is the local entry list, not the converted API products.
        /// </summary>
        public async Task<IEnumerable<CartEntry>> SynchronizeCart(CancellationToken cancellationToken = default(CancellationToken))
        {
            var cart = await this.db.GetAll<CartEntry>(cancellationToken).ConfigureAwait(false);
            var entries = cart.ToList();
            IEnumerable<CartProduct> products = entries.ToApi();

            foreach (var entry in products)
            {
                var product = await offerService.GetProduct(entry.Id);

                // A null limit means no cap. Example: with a limit of 2 and a quantity of 3, this
                // throws before anything is sent, so the server cart stays unchanged.
                if (product.MaxSaleNumberPerCustomer != null && entry.Quantity > product.MaxSaleNumberPerCustomer)
                    throw new MaximumSaleNumberException("Unable to purchase product because of maximum sale number reached",
                        new Dictionary<string, object>
                        {
                            { "PRODUCT", product }
                        });
            }

            var cartToSave = new Api.Models.Cart(products);

            // This runs only after every product has passed the limit check.
            await apiService.FenleVik.Sale.SaveCart(cartToSave, AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
            return entries;
        }

        public async Task<IEnumerable<Order>> SynchronizeOrders(CancellationToken cancellationToken = default(CancellationToken))
        {
            var orders = await apiService.FenleVik.Sale.GetOrders(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            var listOrders = orders?.ToList();
            // The local orders are the source for both the stored rows and the return value.
            IList<Order> local = listOrders.ToLocal().ToList();
            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            if (local != null)
            {
                // Both tables are cleared before the fresh data is written, so orders or products
                // missing from the server response disappear locally.
                await this.db.DeleteAll<Order>(cancellationToken).ConfigureAwait(false);
                await this.db.DeleteAll<OrderProduct>(cancellationToken).ConfigureAwait(false);
                await this.db.SaveAll(local, cancellationToken).ConfigureAwait(false);
                // Products are stored as a separate flattened set, taken only from orders whose
                // Products is not null.
                await this.db.SaveAll(local.Where(x => x.Products != null).SelectMany(x => x.Products), cancellationToken).ConfigureAwait(false);
            }

            return local;
        }

        public async Task<IEnumerable<CartEntry>> GetCart(CancellationToken cancellationToken = default(CancellationToken))
        {
            return await this.db.GetAll<CartEntry>(cancellationToken).ConfigureAwait(false);
        }

        public async Task AddToCart(CartEntry cartEntry, object sender = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // An entry with the same product and profile is merged: for example, an existing
            // quantity of 2 plus an added 1 gives 3. Passing this to SaveToCart suppresses its
            // event, so only the call below raises one.
            var entry = await this.db.GetCartEntry(cartEntry.ProductId, cartEntry.ProfileId, cancellationToken).ConfigureAwait(false);
            if (entry != null)
            {
                entry.Quantity += cartEntry.Quantity;
                await SaveToCart(entry, this, cancellationToken).ConfigureAwait(false);
            }
            else
                await this.db.Save(cartEntry, cancellationToken).ConfigureAwait(false);

            OnCartUpdated(sender);
        }

        public async Task AddToCart(IEnumerable<CartEntry> cartEntries, object sender = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Each inner call receives this as sender, so its event is suppressed and only the
            // final call below notifies listeners.
            foreach (var cartEntry in cartEntries)
                await AddToCart(cartEntry, this, cancellationToken).ConfigureAwait(false);

            OnCartUpdated(sender);
        }

        public async Task DeleteFromCart(CartEntry cartEntry, object sender = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            await this.db.Delete(cartEntry, cancellationToken).ConfigureAwait(false);
            OnCartUpdated(sender);
        }

        public async Task DeleteFromCart(Product product, object sender = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Every cart entry the database returns for this product is removed, and a single
            // event is raised afterwards.
            var cartEntries = await this.db.GetCartEntries(product, cancellationToken).ConfigureAwait(false);
            foreach (var cartEntry in cartEntries)
                await this.db.Delete(cartEntry, cancellationToken).ConfigureAwait(false);

            OnCartUpdated(sender);
        }

        public async Task DeleteCart(object sender = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            await this.db.DeleteAll<CartEntry>().ConfigureAwait(false);
            OnCartUpdated(sender);
        }

        public async Task SaveToCart(CartEntry cartEntry, object sender = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            await this.db.Save(cartEntry, cancellationToken).ConfigureAwait(false);
            OnCartUpdated(sender);
        }

        #endregion

        #region Buy

        /// <summary>
        /// The API returns a URI for this order, built from the card scheme, the amount and the
        /// save-card flag.
        /// </summary>
        public async Task<Uri> GetPurchaseUri(CardType scheme, int amount, bool saveCard, CancellationToken cancellationToken = default(CancellationToken))
        {
            var order = new PurchaseOrder(scheme, amount, saveCard);
            return await apiService.FenleVik.Sale.Purchase(order, AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
        }

        public async Task PurchaseWithSavedCard(CardType scheme, int amount, bool saveCard, CancellationToken cancellationToken = default(CancellationToken))
        {
            var order = new PurchaseOrder(scheme, amount, saveCard);
            await apiService.FenleVik.Sale.PurchaseWithSavedCard(order, AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
        }

        public string GetInvoiceUrl(int orderId)
        {
            return apiService.FenleVik.Sale.GetInvoiceUrl(orderId);
        }

        #endregion

        #region Orders

        /// <summary>
        /// Synchronization is attempted first. The listed API exceptions are swallowed so the
        /// locally stored orders are still returned, while other exceptions, including
        /// cancellation, propagate.
        /// </summary>
        public async Task<IEnumerable<Order>> GetOrders(CancellationToken cancellationToken = default(CancellationToken))
        {
            IList<Order> orders = new List<Order>();

            try
            {
                await this.SynchronizeOrders(cancellationToken).ConfigureAwait(false);
            }
            catch (OrderNotFoundException) { }
            catch (FenleVikJsonException) { }
            catch (AccessDeniedException) { }
            catch (FenleVikApiException) { }

            var local = await db.GetAll<Order>(cancellationToken).ConfigureAwait(false);
            // Newest first by Id, and each order's products are then loaded from the local
            // order-product table.
            orders = local.OrderByDescending(x => x.Id).ToList();

            foreach (var order in orders)
                order.Products = await this.db.GetOrderProducts(order.Id, cancellationToken).ConfigureAwait(false);

            return orders;
        }

        public async Task<IEnumerable<PurchaseHistory>> GetLastPurchases(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Keeps one record per product and profile pair, the one with the latest date.
            // Example: entries for the same pair dated the 1st and the 5th yield only the 5th.
            return (await db.GetAll<PurchaseHistory>(cancellationToken).ConfigureAwait(false))
                .GroupBy(x => new { x.ProductId, x.ProfileId }, (k, g) => g.OrderByDescending(y => y.Date).FirstOrDefault())
                .ToList();
        }

        #endregion

        #region Utilities

        /// <summary>
        /// When no entries are passed, the stored cart is read. The result is the sum of
        /// quantities: entries with quantities 1 and 3 give 4, and an empty cart gives 0.
        /// </summary>
        public async Task<int> GetCartItemCount(IEnumerable<CartEntry> cartEntries = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cartEntries == null)
                cartEntries = await GetCart(cancellationToken).ConfigureAwait(false);

            return cartEntries.Sum(x => x.Quantity);
        }

        public async Task SaveAndClearCart(object sender = null)
        {
            var entries = await this.db.GetAll<CartEntry>().ConfigureAwait(false);
            // Every history record from this call gets the same local timestamp.
            var date = Now.DateTime.ToLocalTime();
            var history = entries.Select(x => new PurchaseHistory(x.ProductId, x.ProfileId, date));

            await db.SaveAll(history).ConfigureAwait(false);
            await db.DeleteAll<CartEntry>().ConfigureAwait(false);
            OnCartUpdated(sender);

            // Pushes the now-empty cart to the server after the local cart has been cleared.
            await SynchronizeCart();
        }

        private void OnCartUpdated(object sender = null)
        {
            // Calls that pass this service as sender are nested inside another cart operation,
            // which raises its own event.
            if (sender is SaleService)
                return;
            
            this.CartUpdated?.Invoke(sender ?? this, EventArgs.Empty);
        }

        #endregion
    }
}
