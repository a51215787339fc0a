/*
 * Ticket data as returned by the server, with three nested enums for its type, status and duration
 * unit. Each enum member carries an EnumMember value, which the shared converter writes and reads
 * in place of the member name, so the JSON uses upper-case strings such as TOKEN_TICKET. The date
 * fields are plain DateTime values, so an absent date reads as DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenleVik.Api.Models
{
    public class Ticket
    {
        /// <summary>
        /// Only the EnumMember strings appear in the JSON, not the numbers, so renumbering members
        /// leaves the wire format as it is, while changing a Value changes it.
        /// </summary>
        public enum TicketType
        {
            [EnumMember(Value = "UNDETERMINED")]
            Undetermined = 0,
            [EnumMember(Value = "TOKEN_TICKET")]
            TokenTicket = 1,
            [EnumMember(Value = "DATE_TICKET")]
            DateTicket = 2,
            [EnumMember(Value = "TIME_TICKET")]
            TimeTicket = 3
        }

        public enum TicketStatus
        {
            [EnumMember(Value = "NEW")]
            New = 0,
            [EnumMember(Value = "ACTIVATED")]
            Activated = 1,
            [EnumMember(Value = "EXPIRED")]
            Expired = 2,
            [EnumMember(Value = "PAUSED")]
            Paused = 3,
            [EnumMember(Value = "TERMINATED")]
            Terminated = 4,
            [EnumMember(Value = "RESUMED")]
            Resumed = 5,
            [EnumMember(Value = "OUT_OF_TIME")]
            OutOfTime = 6
        }

        public enum TicketDurationType
        {
            [EnumMember(Value = "MINUTE")]
            Minute = 0,
            [EnumMember(Value = "DAY")]
            Day = 1,
            [EnumMember(Value = "WEEK")]
            Week = 2,
            [EnumMember(Value = "MONTH")]
            Month = 3,
            [EnumMember(Value = "YEAR")]
            Year = 4
        }

        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ProfileId { get; set; }
        public int OrderId { get; set; }
        public string Sign { get; set; }
        public TicketType Type { get; set; }
        public TicketStatus Status { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime CancellationDate { get; set; }
        public DateTime StartingDate { get; set; }
        public DateTime EndingDate { get; set; }
        public int Duration { get; set; }
        public TicketDurationType DurationType { get; set; }
        /// <summary>
        /// TokenCount is nullable, so a ticket without a token count reads as null rather than
        /// zero.
        /// </summary>
        public int? TokenCount { get; set; }
        public int MaximumJourneyDuration { get; set; }
        /// <summary>
        /// Validations stays null when the JSON has no such field.
        /// </summary>
        public IEnumerable<Validation> Validations { get; set; }
    }
}
