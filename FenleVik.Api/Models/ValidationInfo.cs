/*
 * Immutable record of one validation to report, fixed at construction: latitude and longitude as
 * strings, the device time, a token number and the ticket id. ExFactory.TicketsValidation accepts
 * a sequence of these.
 */
using System;

namespace FenleVik.Api.Models
{
    public class ValidationInfo
    {
        public ValidationInfo(string latitude, string longitude, DateTime deviceDate, int tokenNumber, int ticketId)
        {
            Latitude = latitude;
            Longitude = longitude;
            DeviceDate = deviceDate;
            TokenNumber = tokenNumber;
            TicketId = ticketId;
        }

        public string Latitude { get; }
        public string Longitude { get; }
        public DateTime DeviceDate { get; }
        public int TokenNumber { get; }
        public int TicketId { get; }
    }
}
