/*
 * Single-date model, read from the JSON field miscDateTime under the camel-case settings.
 */
using System;

namespace FenleVik.Api.Models
{
    public class Misc
    {
        public DateTime MiscDateTime { get; set; }
    }
}
