/*
 * Declares a contract for a start/stop update loop that publishes new tickets, cart entries and
 * catalog through events, with synchronous and awaitable forced runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;

namespace FenleVik.Business.Services
{
    public interface ITimedUpdateService
    {
        event EventHandler<IEnumerable<Ticket>> TicketsUpdated;
        event EventHandler<IEnumerable<CartEntry>> CartUpdated;
        event EventHandler<Catalog> CatalogUpdated;
        /// <summary>
        /// Despite its name this is an event, not an exception type, and it passes no data beyond
        /// the sender.
        /// </summary>
        event EventHandler AccessDeniedException;

        void Start();
        void Stop();
        void StopOnNext();
        void Force();
        Task ForceAsync();
    }
}
