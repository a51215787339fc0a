/*
 * Keeps tickets and their validations in a local SQLite store and pushes validations to the
 * server. A validation is checked against the local ticket, saved as unsynchronized, applied to
 * the ticket, then sent at once; a general API failure sets AppSettings.IsValidationsSyncNeeded
 * instead of failing. While that flag is set, GetTickets serves local data, and Synchronize first
 * sends every unsynchronized validation in one batch and clears the flag. When the server answers,
 * the local ticket and validation tables are replaced with the server copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Api.Models;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using FenleVik.Data;
using FenleVik.Data.Tickets;
using Ticket = FenleVik.Data.Tickets.Ticket;
using Validation = FenleVik.Data.Tickets.Validation;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Ticket service
    /// </summary>
    public class TicketService : ITicketService
    {
        private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<TicketService>();

        private readonly IApiService apiService;
        /// <summary>
        /// Built once in the constructor from the connection ISqlite provides; every read and write
        /// in this class goes through it.
        /// </summary>
        private readonly SqliteClient db;

        /// <summary>
        ///     Constructor
        /// </summary>
        public TicketService(IApiService apiService, ISqlite sqlite)
        {
            this.apiService = apiService;
            db = new SqliteClient(sqlite.GetConnection());
        }

        /// <summary>
        ///     Gets the given ticket id
        /// </summary>
        /// <param name="id">Ticket id</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Ticket</returns>
        public async Task<Ticket> GetTicket(int id, CancellationToken cancellationToken = default(CancellationToken))
        {
            var localTickets = await db.GetAll<Ticket>(cancellationToken);
            Ticket ticket = null;

            // With no local tickets the method returns null, the same as when the id is not found.
            if (localTickets.Count() > 0)
            {
                var tickets = localTickets.ToList();

                ticket = tickets.Where(x => x.Id.Equals(id)).FirstOrDefault();
                if (ticket == null)
                {
                    return null;
                }

                // Validations live in their own table, so they are loaded by ticket id and
                // attached to the ticket here.
                var validations = await db.GetValidations(id, cancellationToken).ConfigureAwait(false);
                ticket.Validations = validations.ToList();
            }

            return ticket;
        }

        /// <summary>
        ///     Validate the user entrance for the given ticket id
        /// </summary>
        /// <param name="ticketId">Ticket id</param>
        /// <param name="count">Number of tokens consumed</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Validation> Validate(int ticketId, int count, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The position is read first, with a five-second timeout, and its coordinates are
            // stored on the validation.
            var position = await GeoLocator.GetPosition(TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);

            var validation = new Validation
            {
                TicketId = ticketId,
                TokenNumber = count,
                DeviceDate = Now.DateTime,
                Latitude = position.Latitude,
                Longitude = position.Longitude,
                IsSynchronized = false
            };

            var ticket = await db.Get<Ticket>(ticketId, cancellationToken).ConfigureAwait(false);

            // Expired and out-of-date tickets are rejected before anything is saved.
            if (ticket.Status.Equals(TicketStatus.Expired) || ticket.Status.Equals(TicketStatus.OutOfDate))
            {
                throw new TicketValidationException();
            }

            // A validation dated before the ticket's starting date is rejected, again before any
            // save.
            if (validation.DeviceDate < ticket.StartingDate)
            {
                throw new ValidationBeforeStartingDateException();
            }

            if (ticket.Type == Ticket.TicketType.PackMuseum)
            {
                // Only PackMuseum tickets carry a token balance: with TokenCount 3, a count of 3
                // leaves 0 and passes, a count of 4 gives -1 and throws.
                if (ticket.TokenCount - count < 0)
                {
                    throw new NotEnoughTokenException();
                }
            }

            // Saved with IsSynchronized false before the server is contacted, so it stays on the
            // device if sending fails and SynchronizeValidations picks it up later.
            await db.Save(validation, cancellationToken).ConfigureAwait(false);

            // Every successful validation sets PartiallyUsed, whatever the remaining token count.
            ticket.Status = TicketStatus.PartiallyUsed;

            if (ticket.Type == Ticket.TicketType.PackMuseum)
            {
                ticket.TokenCount -= count;
            }

            await db.Save(ticket, cancellationToken).ConfigureAwait(false);

            // The ticket read from the database may carry no list, so one is made before the new
            // validation is appended in memory.
            if (ticket.Validations == null)
            {
                ticket.Validations = new List<Validation>();
            }

            ticket.Validations.Add(validation);

            // The listed exceptions reach the caller after the local save, leaving the validation
            // unsynchronized and the pending flag unchanged.
            try
            {
                await SynchronizeValidation(validation, cancellationToken).ConfigureAwait(false);
            }
            catch (TicketNotFoundException)
            {
                throw;
            }
            catch (InvalidParameterException)
            {
                throw;
            }
            catch (MaximumConnectionsAllowedException)
            {
                throw;
            }
            catch (TicketValidationException)
            {
                throw;
            }
            catch (NotEnoughTokenException)
            {
                throw;
            }
            catch (FenleVikApiException)
            {
                // Any other API exception is absorbed: the flag makes the next Synchronize send
                // this validation, and the validation is still returned.
                AppSettings.IsValidationsSyncNeeded = true;
            }

            return validation;
        }

        /// <summary>
        ///     Synchronizes with server
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Tickets</returns>
        public async Task<IEnumerable<Ticket>> Synchronize(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Pending validations go out before tickets are fetched; if that batch throws, the
            // exception propagates and no tickets are fetched.
            if (AppSettings.IsValidationsSyncNeeded)
            {
                await SynchronizeValidations(cancellationToken).ConfigureAwait(false);
            }

            return await GetTickets(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Retrieve the used ticket count among the local tickets
        /// </summary>
        /// <param name="tickets"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Numbers of ticket used</returns>
        public async Task<int> GetTicketsCount(IEnumerable<Ticket> tickets = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // With no list given, tickets come from GetTickets, which may contact the server and
            // rewrite the local tables.
            if (tickets == null)
            {
                tickets = await GetTickets(cancellationToken).ConfigureAwait(false);
            }

            foreach (var ticket in tickets)
            {
                // Each ticket is passed to TicketLifeManager.Update before being counted with
                // IsUsed.
                TicketLifeManager.Update(ticket);
            }

            return tickets.Count(x => TicketLifeManager.IsUsed(x));
        }

        /// <summary>
        ///     Returns the tickets. They are synchronized if the network is available.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Tickets</returns>
        public async Task<IEnumerable<Ticket>> GetTickets(CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<Api.Models.Ticket> remoteTickets = null;

            // GetTickets deletes every local validation and stores the server's instead, so
            // fetching while unsynchronized validations exist would drop them; the server is
            // skipped in that case.
            if (!AppSettings.IsValidationsSyncNeeded)
            {
                try
                {
                    remoteTickets = await apiService.FenleVik.Ticket.GetTickets(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
                }
                catch (FenleVikApiException)
                {
                }
            }

            // Reached when the server was skipped or any API exception was swallowed above.
            if (remoteTickets == null)
            {
                return await GetLocalTickets(cancellationToken).ConfigureAwait(false);
            }

            var localTickets = Mapper.ToLocal(remoteTickets).ToList();

            // Delete then save makes the local ticket table match the server list exactly; tickets
            // missing from the server copy are removed.
            await db.DeleteAll<Ticket>(cancellationToken).ConfigureAwait(false);
            await db.SaveAll(localTickets, cancellationToken).ConfigureAwait(false);


            // Validations are flattened from all tickets; tickets whose Validations is null
            // contribute none.
            var validations = localTickets.Where(x => x.Validations != null).SelectMany(x => x.Validations).ToList();

            await db.DeleteAll<Validation>(cancellationToken).ConfigureAwait(false);
            await db.SaveAll(validations, cancellationToken).ConfigureAwait(false);


            return localTickets;
        }

        /// <summary>
        ///     Returns the local tickets. Local content is up to date since validations are performed in local only.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Tickets</returns>
        private async Task<IEnumerable<Ticket>> GetLocalTickets(CancellationToken cancellationToken = default(CancellationToken))
        {
            var localTickets = await db.GetAll<Ticket>(cancellationToken).ConfigureAwait(false);
            var tickets = localTickets.ToList();

            // One validation query runs per ticket.
            foreach (var ticket in tickets)
            {
                var validations = await db.GetValidations(ticket.Id, cancellationToken).ConfigureAwait(false);
                // The null-conditional keeps Validations null rather than throwing if the query
                // yields null.
                ticket.Validations = validations?.ToList();
            }

            return tickets;
        }

        /// <summary>
        ///     Synchronizes the validations with the distant service, then saves validation status
        /// </summary>
        /// <param name="cancellationToken"></param>
        private async Task SynchronizeValidations(CancellationToken cancellationToken = default(CancellationToken))
        {
            var localValidations = await db.GetAll<Validation>(cancellationToken).ConfigureAwait(false);
            // Only unsynchronized validations are sent, oldest DeviceDate first.
            var validationsToSync = localValidations.Where(x => !x.IsSynchronized).OrderBy(x => x.DeviceDate).ToList();
            // Coordinates use the invariant culture so the decimal separator is always a dot, for
            // example 48.85 and not 48,85 on a device with a comma locale.
            var validationsToSyncAsModel = validationsToSync.Select(x => new ValidationInfo(x.Latitude.ToString(CultureInfo.InvariantCulture), x.Longitude.ToString(CultureInfo.InvariantCulture), x.DeviceDate, x.TokenNumber, x.TicketId)).ToList();

            // One batch call for all of them; if it throws, none is marked and the pending flag
            // stays set. When nothing is pending the call is still made, with an empty list.
            await apiService.FenleVik.Ticket.Validate(validationsToSyncAsModel, AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);

            // Marking happens only after the batch call returned.
            foreach (var validation in validationsToSync)
            {
                validation.IsSynchronized = true;

                await db.Save(validation, cancellationToken).ConfigureAwait(false);
            }

            AppSettings.IsValidationsSyncNeeded = false;
        }

        /// <summary>
        ///     Synchronizes the validation with the distant service, then saves validation status
        /// </summary>
        /// <param name="validation"></param>
        /// <param name="cancellationToken"></param>
        private async Task SynchronizeValidation(Validation validation, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The ticket id goes as a separate argument in the call below, and 0 is passed in its
            // place in this info object.
            var validationInfo = new ValidationInfo(validation.Latitude.ToString(CultureInfo.InvariantCulture), validation.Longitude.ToString(CultureInfo.InvariantCulture), validation.DeviceDate, validation.TokenNumber, 0);

            await apiService.FenleVik.Ticket.Validate(validation.TicketId, validationInfo, AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);

            validation.IsSynchronized = true;

            await db.Save(validation, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks for location information in order to get permission
        /// </summary>
        /// <returns></returns>
        public async Task AskForLocalizationPermission()
        {
            // Requests the permission that the position lookup in Validate relies on.
            await GeoLocator.GetPermission().ConfigureAwait(false);
        }
    }
}
