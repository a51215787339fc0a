/*
 * Converts between API models and local data models in both directions through extension methods.
 * The catalog conversion flattens categories, products and profiles into separate sets, plus
 * numbered entry and association rows. Tickets, validations, orders and order products are mapped
 * with parent ids stamped onto their children. Enum values go through explicit switches that throw
 * ArgumentOutOfRangeException for unmapped members. Collection conversions use Select, so their
 * work, and any such exception, happens only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenleVik.Data;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using FenleVik.Data.User;
using MobileAccountType = FenleVik.Data.User.AccountType;
using LocalCatalogEntry = FenleVik.Data.Offer.CatalogEntry;
using ApiAccountType = FenleVik.Api.Models.AccountType;
using ApiCatalogEntry = FenleVik.Api.Models.CatalogEntry;
using ApiCategory = FenleVik.Api.Models.Category;
using ApiCustomer = FenleVik.Api.Models.Customer;
using ApiOrder = FenleVik.Api.Models.Order;
using ApiOrderProduct = FenleVik.Api.Models.OrderProduct;
using ApiProduct = FenleVik.Api.Models.Product;
using ApiProfile = FenleVik.Api.Models.Profile;
using ApiTicket = FenleVik.Api.Models.Ticket;
using ApiValidation = FenleVik.Api.Models.Validation;

namespace FenleVik.Core.Helpers
{
    public static class Mapper
    {
        /// <summary>
        /// Walks every catalog entry, then its products, then each product's profiles in that
        /// order, building one Catalog whose rows refer to each other by id.
        /// </summary>
        public static Catalog ToLocal(this IEnumerable<ApiCatalogEntry> other)
        {
            // A HashSet keeps one copy of an item only when the type's own equality and hash code
            // treat two items as equal, so a repeated category, product or profile is merged only
            // if those types compare by value.
            HashSet<Category> categories = new HashSet<Category>();
            HashSet<Product> products = new HashSet<Product>();
            HashSet<Profile> profiles = new HashSet<Profile>();
            List<LocalCatalogEntry> localEntries = new List<LocalCatalogEntry>();
            HashSet<ProductProfileAssociation> associations = new HashSet<ProductProfileAssociation>();

            foreach (ApiCatalogEntry apiEntry in other)
            {
                Category category = ToLocal(apiEntry.Category);
                categories.Add(category);

                foreach (ApiProduct apiProduct in apiEntry.Products)
                {
                    Product product = ToLocal(apiProduct);
                    products.Add(product);

                    // Entry ids are generated as 1, 2, 3 and so on in visiting order, one per
                    // product occurrence, so a product listed under two categories yields two
                    // entries.
                    localEntries.Add(new LocalCatalogEntry(localEntries.Count + 1, category.Id, product.Id));

                    foreach (ApiProfile apiProfile in apiProduct.Profiles)
                    {
                        // A null or false DefaultProfile leaves the product unchanged; if several
                        // profiles are flagged true, the last one visited wins.
                        if (apiProfile.DefaultProfile.HasValue)
                        {
                            if (apiProfile.DefaultProfile.Value)
                            {
                                product.DefaultProfileId = apiProfile.Id;
                            }
                        }

                        Profile profile = ToLocal(apiProfile);
                        profiles.Add(profile);

                        // Price and tax are stored on the association, not on the profile, so the
                        // same profile can carry a different price for each product; the id is the
                        // set's count plus one at the moment of adding.
                        associations.Add(new ProductProfileAssociation(associations.Count + 1, product.Id, profile.Id, apiProfile.Price, apiProfile.ValueAddedTax));
                    }
                }
            }

            return new Catalog
            {
                Categories = categories,
                Products = products,
                Profiles = profiles,
                Entries = localEntries,
                ProductProfileAssociations = associations
            };
        }

        /// <summary>
        /// Deferred: each enumeration runs the ticket mapping again, and an unknown ticket enum
        /// value throws only at that point.
        /// </summary>
        public static IEnumerable<Ticket> ToLocal(this IEnumerable<ApiTicket> others)
        {
            return others.Select(ToLocal);
        }

        public static IEnumerable<CartEntry> ToLocal(this IEnumerable<Api.Models.CartProduct> products)
        {
            // Mirrors the ToApi overload below, passing the same three values through in the same
            // order.
            return products.Select(product => new CartEntry(product.Id, product.ProfileId, product.Quantity));
        }

        public static IEnumerable<Api.Models.CartProduct> ToApi(this IEnumerable<CartEntry> cartEntries)
        {
            return cartEntries.Select(entry => new Api.Models.CartProduct(entry.ProductId, entry.ProfileId, entry.Quantity));
        }

        public static IEnumerable<Data.Country> ToLocal(this IEnumerable<Api.Models.Country> others)
        {
            // Country lists map one to one with no null check, unlike the profile and order
            // overloads.
            return others.Select(ToLocal);
        }

        /// <summary>
        /// A null input gives null rather than an empty sequence, so Customer.Profiles stays null
        /// when the API sent none.
        /// </summary>
        public static IEnumerable<Profile> ToLocal(this IEnumerable<ApiProfile> others)
        {
            if (others == null)
            {
                return null;
            }

            return others.Select(ToLocal);
        }

        /// <summary>
        /// No Id is set on the API customer; the account type goes through the switch below, which
        /// throws for an unmapped value.
        /// </summary>
        public static ApiCustomer ToApi(this Customer other)
        {
            return new ApiCustomer
            {
                AccountType = ToApi(other.AccountType),
                PublicKey = other.PublicKey,
                FirstName = other.FirstName,
                LastName = other.LastName,
                Birthdate = other.Birthdate,
                Username = other.Username,
                Mail = other.Mail,
                Password = other.Password,
                Profiles = other.Profiles?.ToApi(),
                Address1 = other.Address1,
                Address2 = other.Address2,
                ZipCode = other.ZipCode,
                City = other.City,
                Country = other.Country,
                PromotionalEmail = other.PromotionalEmail,
                PromotionalSms = other.PromotionalSms,
                SecretAnswer = other.SecretAnswer,
                SecretQuestion = other.SecretQuestion,
                CardType = other.CardType,
                CardDate = other.CardDate,
                CardLastTwoDigits = other.CardLastTwoDigits
            };
        }

        /// <summary>
        /// Unlike ToApi, this copies Id; Profiles stays null when the API list is null.
        /// </summary>
        public static Customer ToLocal(this ApiCustomer other)
        {
            return new Customer()
            {
                Id = other.Id,
                AccountType = ToLocal(other.AccountType),
                PublicKey = other.PublicKey,
                FirstName = other.FirstName,
                LastName = other.LastName,
                Birthdate = other.Birthdate,
                Username = other.Username,
                Mail = other.Mail,
                Password = other.Password,
                Profiles = other.Profiles?.ToLocal(),
                Address1 = other.Address1,
                Address2 = other.Address2,
                ZipCode = other.ZipCode,
                City = other.City,
                Country = other.Country,
                PromotionalEmail = other.PromotionalEmail,
                PromotionalSms = other.PromotionalSms,
                SecretAnswer = other.SecretAnswer,
                SecretQuestion = other.SecretQuestion,
                CardType = other.CardType,
                CardDate = other.CardDate,
                CardLastTwoDigits = other.CardLastTwoDigits
            };
        }

        public static IEnumerable<Order> ToLocal(this IEnumerable<ApiOrder> others)
        {
            if (others == null)
            {
                return null;
            }
            return others.Select(ToLocal);
        }

        private static Ticket ToLocal(this Api.Models.Ticket other)
        {
            // Token tickets take TokenCount, or 0 when it is null; every other type gets a count
            // of 1.
            int tokenCount = other.Type == ApiTicket.TicketType.TokenTicket ? other.TokenCount.GetValueOrDefault() : 1;
            TimeSpan duration;

            // Only date tickets derive Duration from DurationType, counting a month as 31 days and
            // a year as 365, so Duration 2 with Month gives 62 days; all other types reuse
            // MaximumJourneyDuration as minutes.
            if (other.Type == ApiTicket.TicketType.DateTicket)
            {
                switch (other.DurationType)
                {
                    case ApiTicket.TicketDurationType.Minute:
                        duration = TimeSpan.FromMinutes(other.Duration);
                        break;
                    case ApiTicket.TicketDurationType.Day:
                        duration = TimeSpan.FromDays(other.Duration);
                        break;
                    case ApiTicket.TicketDurationType.Week:
                        duration = TimeSpan.FromDays(other.Duration * 7);
                        break;
                    case ApiTicket.TicketDurationType.Month:
                        duration = TimeSpan.FromDays(other.Duration * 31);
                        break;
                    case ApiTicket.TicketDurationType.Year:
                        duration = TimeSpan.FromDays(other.Duration * 365);
                        break;
                    default:
                        // An unknown duration type on a date ticket aborts the whole mapping with
                        // ArgumentOutOfRangeException.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                duration = TimeSpan.FromMinutes(other.MaximumJourneyDuration);
            }

            // Null validations stay null; otherwise they are materialized into a list, with each
            // validation stamped with this ticket's id.
            Ticket ticket = new Ticket
            {
                Id = other.Id,
                ProductId = other.ProductId,
                ProfileId = other.ProfileId,
                OrderId = other.OrderId,
                Sign = other.Sign,
                Type = ToLocal(other.Type),
                Status = ToLocal(other.Status),
                CreatedOn = other.CreatedOn,
                ExpirationDate = other.ExpirationDate,
                CancellationDate = other.CancellationDate,
                StartingDate = other.StartingDate,
                EndingDate = other.EndingDate,
                Duration = duration,
                TokenCount = tokenCount,
                Validations = other.Validations?.ToLocal(other.Id).ToList()
            };

            // Set for every ticket type, independent of the Duration chosen above.
            ticket.MaximumJourneyDuration = TimeSpan.FromMinutes(other.MaximumJourneyDuration);

            return ticket;
        }

        private static TicketStatus ToLocal(this ApiTicket.TicketStatus other)
        {

            // Unlisted values throw rather than falling back to a default status.
            switch (other)
            {
                case ApiTicket.TicketStatus.New:
                    return TicketStatus.New;
                case ApiTicket.TicketStatus.Activated:
                    // Activated on the server maps to PartiallyUsed locally; the other members
                    // keep their names.
                    return TicketStatus.PartiallyUsed;
                case ApiTicket.TicketStatus.Expired:
                    return TicketStatus.Expired;
                case ApiTicket.TicketStatus.Paused:
                    return TicketStatus.Paused;
                case ApiTicket.TicketStatus.Terminated:
                    return TicketStatus.Terminated;
                case ApiTicket.TicketStatus.Resumed:
                    return TicketStatus.Resumed;
                case ApiTicket.TicketStatus.OutOfTime:
                    return TicketStatus.OutOfTime;
                default:
                    throw new ArgumentOutOfRangeException("other", other, null);
            }
        }

        private static Ticket.TicketType ToLocal(this ApiTicket.TicketType other)
        {
            switch (other)
            {
                case ApiTicket.TicketType.Undetermined:
                    return Ticket.TicketType.Undetermined;
                case ApiTicket.TicketType.TokenTicket:
                    return Ticket.TicketType.TokenTicket;
                case ApiTicket.TicketType.DateTicket:
                    return Ticket.TicketType.DateTicket;
                case ApiTicket.TicketType.TimeTicket:
                    return Ticket.TicketType.TimeTicket;
                default:
                    throw new ArgumentOutOfRangeException("other", other, null);
            }
        }

        private static Data.Country ToLocal(this Api.Models.Country other)
        {
            // The minimum and maximum phone number sizes carried here are the bounds
            // PhoneHelper.IsValid checks when given a country.
            return new Data.Country(other.Name, other.Code, other.PhoneCode, other.PhoneNumberMinSize, other.PhoneNumberMaxSize);
        }

        /// <summary>
        /// The two account-type switches cover the same three members, so a member added to either
        /// enum throws until a case is added here and in the reverse mapping.
        /// </summary>
        private static ApiAccountType ToApi(this MobileAccountType other)
        {
            switch (other)
            {
                case MobileAccountType.Legacy:
                    return ApiAccountType.Legacy;
                case MobileAccountType.Individual:
                    return ApiAccountType.Individual;
                case MobileAccountType.Administrator:
                    return ApiAccountType.Administrator;
                default:
                    throw new ArgumentOutOfRangeException("other", other, null);
            }
        }

        private static MobileAccountType ToLocal(this ApiAccountType other)
        {
            switch (other)
            {
                case ApiAccountType.Legacy:
                    return MobileAccountType.Legacy;
                case ApiAccountType.Individual:
                    return MobileAccountType.Individual;
                case ApiAccountType.Administrator:
                    return MobileAccountType.Administrator;
                default:
                    throw new ArgumentOutOfRangeException("other", other, null);
            }
        }

        private static Validation ToLocal(this ApiValidation other, int ticketId)
        {
            // The TryParse result is ignored, so a null or unparsable coordinate becomes 0.0; the
            // invariant culture means a dot is the decimal separator, so "48.5" gives 48.5.
            double.TryParse(other.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude);
            double.TryParse(other.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude);

            // Marked as synchronized because the record comes from the server; the API id is kept
            // as ServerId.
            return new Validation
            {
                ServerId = other.Id,
                TicketId = ticketId,
                TokenNumber = other.TokenNumber,
                DeviceDate = other.DeviceValidationDate,
                ServerDate = other.ServerValidationDate,
                Latitude = latitude,
                Longitude = longitude,
                IsSynchronized = true
            };
        }

        private static IEnumerable<Validation> ToLocal(this IEnumerable<ApiValidation> others, int ticketId)
        {
            // Every validation gets the same ticket id, taken from its parent ticket.
            return others.Select(x => ToLocal(x, ticketId));
        }

        private static Category ToLocal(this ApiCategory other)
        {
            return new Category(other.Id, other.Name, other.Description, other.MediaUrl);
        }

        private static Product ToLocal(this ApiProduct other)
        {
            // Selling dates and MaxSaleNumberPerCustomer pass straight through; DefaultProfileId
            // is filled in later by the catalog loop.
            return new Product(other.Id, other.Name, other.StartSellingDate, other.StopSellingDate, other.Description, other.MediaUrl, other.MaxSaleNumberPerCustomer);
        }

        private static Profile ToLocal(this ApiProfile other)
        {
            // A null DefaultProfile becomes false.
            return new Profile(other.Id, other.Name, other.Description, other.DefaultProfile.GetValueOrDefault());
        }

        private static IEnumerable<ApiProfile> ToApi(this IEnumerable<Profile> others)
        {
            if (others == null)
            {
                return null;
            }

            return others.Select(ToApi);
        }

        /// <summary>
        /// Only the id, name, description and default flag are sent; prices stay on the product
        /// associations.
        /// </summary>
        private static ApiProfile ToApi(this Profile other)
        {
            return new ApiProfile
            {
                Id = other.Id,
                Name = other.Name,
                Description = other.Description,
                DefaultProfile = other.DefaultProfile
            };
        }

        /// <summary>
        /// Products stay null when the API order has none; otherwise each one gets this order's id.
        /// </summary>
        private static Order ToLocal(ApiOrder other)
        {
            return new Order()
            {
                Id = other.Id,
                BasePrice = other.BasePrice,
                ValueAddedTax = other.ValueAddedTax,
                TotalPrice = other.TotalPrice,
                Date = other.Date,
                Products = other.Products?.ToLocal(other.Id)
            };
        }

        private static IEnumerable<OrderProduct> ToLocal(this IEnumerable<ApiOrderProduct> others, int orderId)
        {
            // Deferred like the other sequence mappings, with orderId captured for every item.
            return others.Select(x => ToLocal(x, orderId));
        }

        private static OrderProduct ToLocal(this ApiOrderProduct other, int orderId)
        {
            // OrderId comes from the parent order, not from the API product.
            return new OrderProduct()
            {
                Id = other.Id,
                ProductId = other.ProductId,
                ProfileId = other.ProfileId,
                Quantity = other.Quantity,
                ProductName = other.ProductName,
                ProfileName = other.ProfileName,
                Price = other.Price,
                BasePrice = other.BasePrice,
                ValueAddedTax = other.ValueAddedTax,
                TotalPrice = other.TotalPrice,
                OrderId = orderId
            };
        }
    }
}
