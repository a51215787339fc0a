/*
 * Keeps tickets, cart, orders, catalog and server time refreshed on three LockedUpdate timers: one
 * minute for tickets, cart and orders, one day for the catalog, ten minutes for the time. Each
 * update calls its service, raises a matching event with the result, and absorbs API exceptions,
 * except AccessDeniedException, which raises the AccessDeniedException event. Start, Stop and
 * StopOnNext act on all three timers; Force triggers all three at once without waiting, while
 * ForceAsync runs them in turn.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Catalog;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Synchronization service 
    /// </summary>
    public class TimedUpdateService : ITimedUpdateService, IDisposable
    {
        private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<TimedUpdateService>();

        /// <summary>
        ///     Ticket updated handler (tickets as argument)
        /// </summary>
        public event EventHandler<IEnumerable<Ticket>> TicketsUpdated;

        /// <summary>
        ///     Cart updated handler (cart as argument)
        /// </summary>
        public event EventHandler<IEnumerable<CartEntry>> CartUpdated;

        /// <summary>
        ///     Catalog handler (Catalog as argument)
        /// </summary>
        public event EventHandler<Catalog> CatalogUpdated;

        /// <summary>
        ///     DateTimeSync updated handler (DateTimeSync as argument)
        /// </summary>
        public event EventHandler<DateTime> MiscDateTimeUpdated;

        /// <summary>
        ///     Access denied handler (no arguments)
        /// </summary>
        public event EventHandler AccessDeniedException;

        /// <summary>
        /// The services the timed updates call; they hold the state that is synchronized.
        /// </summary>
        private readonly ITicketService ticketService;
        private readonly ISaleService saleService;
        private readonly IOfferService offerService;
        private readonly IMiscService miscService;

        /// <summary>
        /// One-minute loop holding three actions: tickets, cart and orders.
        /// </summary>
        private readonly LockedUpdate lockedUpdate;
        private readonly LockedUpdate lockedUpdateCatalog;
        private readonly LockedUpdate lockedUpdateMisc;

        /// <summary>
        ///     Constructor
        /// </summary>
        public TimedUpdateService(ITicketService ticketService, ISaleService saleService, IOfferService offerService, IMiscService miscService)
        {
            try
            {
                this.ticketService = ticketService;
                this.saleService = saleService;
                this.offerService = offerService;
                this.miscService = miscService;

                // The lambdas pass no token, so every timed update runs with the default
                // CancellationToken.
                lockedUpdateCatalog = new LockedUpdate(TimeSpan.FromDays(1), () => UpdateCatalog());
                lockedUpdateMisc = new LockedUpdate(TimeSpan.FromMinutes(10), () => UpdateDateTime());
                lockedUpdate = new LockedUpdate(TimeSpan.FromMinutes(1), () => UpdateTickets(), () => UpdateCart(), () => UpdateOrders());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///    Starts all timer
        /// </summary>
        public void Start()
        {
            lockedUpdate.StartTimer();
            lockedUpdateCatalog.StartTimer();
            lockedUpdateMisc.StartTimer();
        }

        /// <summary>
        ///     Stops all timer
        /// </summary>
        public void Stop()
        {
            lockedUpdate.StopTimer();
            lockedUpdateCatalog.StopTimer();
            lockedUpdateMisc.StopTimer();
        }

        /// <summary>
        ///     Stop all timer on next update
        /// </summary>
        public void StopOnNext()
        {
            // Asks each timer to stop at its next tick rather than at once.
            lockedUpdate.StopTimerOnNextTick();
            lockedUpdateCatalog.StopTimerOnNextTick();
            lockedUpdateMisc.StopTimerOnNextTick();
        }

        /// <summary>
        ///     Force immediate update
        /// </summary>
        public void Force()
        {
            // Fire and forget: the method returns before any update finishes, and the caller never
            // sees the tasks or their exceptions.
            Task.Run(async () =>
            {
                await lockedUpdate.Update().ConfigureAwait(false);
            });

            Task.Run(async () =>
            {
                await lockedUpdateCatalog.Update().ConfigureAwait(false);
            });

            Task.Run(async () =>
            {
                await lockedUpdateMisc.Update().ConfigureAwait(false);
            });
        }

        /// <summary>
        ///     Force immediate update async
        /// </summary>
        /// <returns></returns>
        public async Task ForceAsync()
        {
            // Each update is awaited before the next starts: tickets, cart and orders first, then
            // the catalog, then the time.
            await Task.Run(async () =>
            {
                await lockedUpdate.Update().ConfigureAwait(false);
            }).ConfigureAwait(false);

            await Task.Run(async () =>
            {
                await lockedUpdateCatalog.Update().ConfigureAwait(false);
            }).ConfigureAwait(false);

            await Task.Run(async () =>
            {
                await lockedUpdateMisc.Update().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     Dispose handler
        /// </summary>
        public void Dispose()
        {
            // The null-conditional calls cover fields left unassigned when the constructor's try
            // block stops early.
            lockedUpdate?.Dispose();
            lockedUpdateCatalog?.Dispose();
            lockedUpdateMisc?.Dispose();
        }

        //
        // Events
        //

        #region Events

        /// <summary>
        ///     Triggers a tickets updated handler event
        /// </summary>
        /// <param name="tickets"></param>
        private void OnTicketsUpdated(IEnumerable<Ticket> tickets)
        {
            // Raised on the thread that ran the update, which after ConfigureAwait(false) need not
            // be the caller's context, so handlers touching a UI must marshal.
            TicketsUpdated?.Invoke(this, tickets);
        }

        /// <summary>
        ///     Triggers a cart updated handler event
        /// </summary>
        /// <param name="cartEntries"></param>
        private void OnCartUpdated(IEnumerable<CartEntry> cartEntries)
        {
            CartUpdated?.Invoke(this, cartEntries);
        }

        /// <summary>
        ///     Triggers a catalog updated handler event
        /// </summary>
        /// <param name="catalog"></param>
        private void OnCatalogUpdated(Catalog catalog)
        {
            CatalogUpdated?.Invoke(this, catalog);
        }

        /// <summary>
        ///     Triggers a DateTimeSync updated handler event
        /// </summary>
        /// <param name="dateTimeSync"></param>
        private void OnMiscDateTimeUpdated(DateTime dateTimeSync)
        {
            MiscDateTimeUpdated?.Invoke(this, dateTimeSync);
        }

        #endregion

        //
        // Locked updated
        // Updates very often, with a cooldown
        //

        #region Locked update

        /// <summary>
        ///     Updates the tickets
        /// </summary>
        /// <returns></returns>
        private async Task UpdateTickets(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // Synchronize sends pending validations before fetching, so a failure there skips
                // the fetch and the event; the catches below absorb it.
                var tickets = await ticketService.Synchronize(cancellationToken).ConfigureAwait(false);
                OnTicketsUpdated(tickets);

            }
            catch (OrderNotFoundException)
            {
            }
            catch (FenleVikJsonException)
            {
            }
            catch (AccessDeniedException)
            {
                // Raise access denied event
                OnAccessDeniedException();
            }
            catch (FenleVikApiException)
            {
            }
        }

        /// <summary>
        ///     Updates the cart
        /// </summary>
        /// <returns></returns>
        private async Task UpdateCart(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // The event receives the entries returned by SynchronizeCart; any product or
                // profile exception skips the event for this tick.
                var cart = await saleService.SynchronizeCart(cancellationToken).ConfigureAwait(false);
                OnCartUpdated(cart);
            }
            catch (ProductNotFoundException)
            {
            }
            catch (ProductProfileNotFoundException)
            {
            }
            catch (ProductNotYetOnSaleException)
            {
            }
            catch (ProductNotOnSaleAnyMoreException)
            {
            }
            catch (AccessDeniedException)
            {
                OnAccessDeniedException();
            }
            catch (FenleVikApiException)
            {
            }
        }

        /// <summary>
        /// Updates my orders
        /// </summary>
        /// <returns></returns>
        private async Task UpdateOrders(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // The orders result is discarded, and no event exists for orders.
                await saleService.SynchronizeOrders(cancellationToken).ConfigureAwait(false);
            }
            catch (OrderNotFoundException)
            {
            }
            catch (FenleVikJsonException)
            {
            }
            catch (AccessDeniedException)
            {
                // Raise access denied event
                OnAccessDeniedException();
            }
            catch (FenleVikApiException)
            {
            }
        }

        #endregion
        
        //
        // Locked update catalog
        // Triggers the catalog update
        //

        #region Locked update catalog

        /// <summary>
        ///     Updates the catalog
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task UpdateCatalog(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // A null result means the catalog was not updated, so the event fires only when
                // there is a new catalog.
                var update = await offerService.SynchronizeCatalog(cancellationToken).ConfigureAwait(false);

                if (update != null)
                {
                    OnCatalogUpdated(update);
                }
            }
            catch (AccessDeniedException)
            {
                OnAccessDeniedException();
            }
            catch (CategoryNotFoundException)
            {
            }
            catch (FenleVikJsonException)
            {
            }
            catch (FenleVikApiException)
            {
            }
        }

        #endregion

        //
        // Locked update datetime sync
        // Synchronizes the datetime with distant
        //

        #region Locked update datetime sync

        /// <summary>
        ///     Updates the date time sync cookie
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task UpdateDateTime(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // GetDateTime handles network failures itself and returns the last stored sync, so
                // this event can carry a stale time.
                var dateTimeSync = await miscService.GetDateTime().ConfigureAwait(false);
                OnMiscDateTimeUpdated(dateTimeSync);
            }
            catch (AccessDeniedException)
            {
                OnAccessDeniedException();
            }
            catch (FenleVikApiException)
            {

            }
        }

        #endregion

        /// <summary>
        /// Shared by all five updates; each catches AccessDeniedException on its own, so one minute
        /// tick can raise this event up to three times.
        /// </summary>
        private void OnAccessDeniedException()
        {
            AccessDeniedException?.Invoke(this, EventArgs.Empty);
        }
    }
}
