/*
 * Describes a purchased ticket as a SQLite row with a caller-supplied _id. It links product,
 * profile and order ids with the ticket's type, status, dates, duration, token count and maximum
 * journey length, and keeps its validations only in memory.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace FenleVik.Data.Tickets
{
    public class Ticket
    {
        /// <summary>
        /// There are five base kinds; the later names are aliases that share those values, so
        /// converting such a value to a string may yield any of its names.
        /// </summary>
        public enum TicketType
        {
            SingleSliding,
            MultipleSliding,
            FixedDuration,
            Calendar,
            Undetermined,

            TimeTicket = SingleSliding,
            TokenTicket = MultipleSliding,
            Multiple = MultipleSliding,
            PackMuseum = MultipleSliding,
            Unlimited = MultipleSliding,
            DateTicket = FixedDuration,
            Season = FixedDuration
        }

        [PrimaryKey, Column("_id")]
        public int Id { get; set; }

        public int ProductId { get; set; }

        public int ProfileId { get; set; }

        public int OrderId { get; set; }

        public string Sign { get; set; }

        public TicketType Type { get; set; }

        public DateTime CreatedOn { get; set; }

        public TicketStatus Status { get; set; }

        public DateTime ExpirationDate { get; set; }

        public DateTime CancellationDate { get; set; }

        public DateTime StartingDate { get; set; }

        public DateTime EndingDate { get; set; }

        public TimeSpan Duration { get; set; }

        public int TokenCount { get; set; }

        public TimeSpan MaximumJourneyDuration { get; set; }

        /// <summary>
        /// [Ignore] keeps the list out of the ticket table; each Validation row carries a TicketId
        /// instead.
        /// </summary>
        [Ignore]
        public IList<Validation> Validations { get; set; }

        public override string ToString()
        {
            return $"Ticket (Id:{Id})";
        }
    }
}
