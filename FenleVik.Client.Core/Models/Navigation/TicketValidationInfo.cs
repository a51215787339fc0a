/*
 * Immutable ticket and count, used as a navigation parameter; ToString shows only the ticket's Id
 * and the count, and prints an empty Id when Ticket is null.
 */
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;

namespace FenleVik.Client.Core.Models.Navigation
{
    public class TicketValidationInfo
    {
        public TicketValidationInfo(Ticket ticket, int count)
        {
            Ticket = ticket;
            Count = count;
        }

        public Ticket Ticket { get; }
        public int Count { get; }

        public override string ToString()
        {
            return $"{nameof(Ticket)}Id: {Ticket?.Id}, {nameof(Count)}: {Count}";
        }
    }
}
