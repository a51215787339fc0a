/*
 * A recorded ticket validation, with the position as strings and separate validation times from
 * the device and from the server.
 */
using System;

namespace FenleVik.Api.Models
{
    public class Validation
    {
        public int Id { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int TokenNumber { get; set; }
        public DateTime DeviceValidationDate { get; set; }
        public DateTime ServerValidationDate { get; set; }
    }
}
