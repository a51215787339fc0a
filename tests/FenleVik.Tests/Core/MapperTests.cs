/*
 * Checks how Mapper converts server API models into local models and back. One test covers the
 * catalogue, whose profiles are shared between products. Others cover the duration, token count
 * and status a ticket gets from its type, and the parsing of dotted coordinates under a comma
 * culture. The last covers the account type mapping of a customer in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenleVik.Core.Helpers;
using FenleVik.Data.Tickets;
using FenleVik.Data.User;
using Xunit;
using Remote = FenleVik.Api.Models;

namespace FenleVik.Tests.Core
{
    public class MapperTests
    {
        /// <summary>
        /// Profile 100 is used by products 10 and 11, and profile 101 by products 10 and 12. This
        /// gives 4 product-profile pairs but only 2 distinct profiles.
        /// </summary>
        internal static List<Remote.CatalogEntry> SampleCatalog()
        {
            Remote.Profile Prof(int id, bool def) => new Remote.Profile { Id = id, Name = "P" + id, DefaultProfile = def, Price = 2, ValueAddedTax = 10 };
            Remote.Product Prod(int id, params Remote.Profile[] profiles) => new Remote.Product { Id = id, Name = "Prod" + id, Profiles = profiles };
            return new List<Remote.CatalogEntry>
            {
                new Remote.CatalogEntry { Category = new Remote.Category { Id = 1, Name = "Bus" }, Products = new[] { Prod(10, Prof(100, true), Prof(101, false)), Prod(11, Prof(100, true)) } },
                new Remote.CatalogEntry { Category = new Remote.Category { Id = 2, Name = "Tram" }, Products = new[] { Prod(12, Prof(101, true)) } }
            };
        }

        [Fact]
        public void Catalog_ToLocal_DeduplicatesProfiles()
        {
            var catalog = Mapper.ToLocal(SampleCatalog());

            Assert.Equal(new[] { 1, 2 }, catalog.Categories.Select(c => c.Id));
            Assert.Equal(new[] { 10, 11, 12 }, catalog.Products.Select(p => p.Id));
            Assert.Equal(new[] { 100, 101 }, catalog.Profiles.Select(p => p.Id).OrderBy(i => i));
            Assert.Equal(3, catalog.Entries.Count());
            Assert.Equal(4, catalog.ProductProfileAssociations.Count());
            // Product 10's default profile is 100, the one flagged DefaultProfile.
            Assert.Equal(100, catalog.Products.First().DefaultProfileId);
        }

        [Fact]
        public void Ticket_ToLocal_DurationAndLifeCycleByType()
        {
            var tickets = Mapper.ToLocal(new[]
            {
                new Remote.Ticket { Id = 1, Type = Remote.Ticket.TicketType.TokenTicket, Status = Remote.Ticket.TicketStatus.New, TokenCount = 5, MaximumJourneyDuration = 60 },
                new Remote.Ticket { Id = 2, Type = Remote.Ticket.TicketType.DateTicket, Status = Remote.Ticket.TicketStatus.Activated, Duration = 2, DurationType = Remote.Ticket.TicketDurationType.Week, MaximumJourneyDuration = 60 },
                new Remote.Ticket { Id = 3, Type = Remote.Ticket.TicketType.TimeTicket, Status = Remote.Ticket.TicketStatus.Terminated, MaximumJourneyDuration = 90 }
            }).ToList();

            // A token ticket takes its duration from MaximumJourneyDuration (60 minutes) and keeps
            // its 5 tokens; New maps to Idle.
            Assert.Equal((TimeSpan.FromMinutes(60), 5, TicketStatus.Idle), (tickets[0].Duration, tickets[0].TokenCount, tickets[0].Status));
            // A date ticket of 2 weeks gives 14 days and one token; Activated maps to
            // RecentlyUsed.
            Assert.Equal((TimeSpan.FromDays(14), 1, TicketStatus.RecentlyUsed), (tickets[1].Duration, tickets[1].TokenCount, tickets[1].Status));
            // A time ticket keeps its 90-minute journey duration; Terminated maps to OutOfDate.
            Assert.Equal((TimeSpan.FromMinutes(90), 1, TicketStatus.OutOfDate), (tickets[2].Duration, tickets[2].TokenCount, tickets[2].Status));
            Assert.Equal(Ticket.TicketType.Multiple, tickets[0].Type);
        }

        [Fact]
        public void Ticket_ToLocal_ReadsTheServersDotCoordinatesOnACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // fr-FR uses a comma as decimal separator, so "48.8566" must still parse as
                // 48.8566 rather than failing or shifting the value.
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                var validation = Mapper.ToLocal(new[] { new Remote.Ticket { Id = 1, Validations = new[] { new Remote.Validation { Latitude = "48.8566", Longitude = "2.3522", TokenNumber = 1 } } } })
                    .Single().Validations.Single();
                Assert.Equal((48.8566, 2.3522), (validation.Latitude, validation.Longitude));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Customer_MapsBothWays()
        {
            var local = Mapper.ToLocal(new Remote.Customer { Id = 7, AccountType = Remote.AccountType.Explicit, Username = "u", Mail = "m@x", Profiles = new[] { new Remote.Profile { Id = 3, Name = "Adult" } } });
            Assert.Equal((7, AccountType.Person, "u", "m@x", 3), (local.Id, local.AccountType, local.Username, local.Mail, local.Profiles.Single().Id));
            // A customer whose account type is not set maps to Unknown.
            Assert.Equal(AccountType.Unknown, Mapper.ToLocal(new Remote.Customer { Username = "signed-in" }).AccountType);

            // Mapping back, Public becomes Implicit, and the name, password and public key are
            // copied.
            var api = Mapper.ToApi(new Customer { AccountType = AccountType.Public, Username = "x", Password = "p", PublicKey = "k" });
            Assert.Equal((Remote.AccountType.Implicit, "x", "p", "k"), (api.AccountType, api.Username, api.Password, api.PublicKey));
        }
    }
}
