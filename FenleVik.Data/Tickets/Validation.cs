/*
 * Records one use of a ticket as a SQLite row: the token number, the device and server times, the
 * position, and whether the use has been synchronized.
 */
using System;
using SQLite;

namespace FenleVik.Data.Tickets
{
    public class Validation
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int? Id { get; set; }

        public int ServerId { get; set; }

        public int TicketId { get; set; }

        public int TokenNumber { get; set; }

        public DateTime DeviceDate { get; set; }

        public DateTime ServerDate { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool IsSynchronized { get; set; }
    }
}
