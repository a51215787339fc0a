using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Core;
using FenleVik.Data.Tickets;

namespace FenleVik.Business.Services
{
    /// <summary>
    /// Provides all ticket related server interchanges.
    /// </summary>
    public interface ITicketService
    {
        /// <summary>
        /// Retrieves ticket by id.
        /// </summary>
        /// <param name="id">Id of the ticket to be retrieved.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Ticket retrieved or <c>null</c>.</returns>
        Task<Ticket> GetTicket(int id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Retrieves all tickets from server.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Collection of tickets.</returns>
        Task<IEnumerable<Ticket>> GetTickets(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Validates count of the ticket.
        /// </summary>
        /// <param name="ticketId">Id of the ticket to be validated.</param>
        /// <param name="count">Number of times the ticket was validated by the shop.</param>
        /// <param name="cancellationToken"></param>
        Task<Validation> Validate(int ticketId, int count, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Retrieves updated tickets based on local data.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Collection of all updated tickets.</returns>
        Task<IEnumerable<Ticket>> Synchronize(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Retrieve number of tickets left based on the local counts.
        /// </summary>
        /// <param name="tickets">
        /// An optional parameter. 
        /// Can be used as input hint so the method does not request data from the server while calculationg the result.
        /// </param>
        /// <param name="cancellationToken"></param>
        /// <returns>Number of tickets left.</returns>
        Task<int> GetTicketsCount(IEnumerable<Ticket> tickets = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Ask user for the localization permission.
        /// </summary>
        Task AskForLocalizationPermission();
    }
}
