/*
 * Client for listing, reading, validating and checking tickets under "mobile/ticket", always
 * sending the caller's auth token. Each method sends one request, then deserializes or returns on
 * success. On failure a 401 becomes AccessDenied, a 404 becomes TicketNotFound where handled, and
 * in single Validate the numeric code of a 400 body picks a specific validation exception. Batch
 * Validate hands the submitted validations to TicketsValidation, and Check hands its request to
 * TicketCheck on 417, so those builders receive what was sent alongside the response.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static FenleVik.Api.Exceptions.ExFactory;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Api.Exceptions.Customer;

namespace FenleVik.Api.Clients.Api
{
    public class TicketApi : FenleVikApiResource
    {
        public TicketApi(FenleVikApi api) : base(api, "mobile/ticket")
        {
        }

        public async Task<IEnumerable<Ticket>> GetTickets(string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The list path is ResourcePath + "/tickets".
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/tickets", authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return await response.Content.ReadAs<IEnumerable<Ticket>>().ConfigureAwait(false);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    throw await TicketNotFound(response).ConfigureAwait(false);
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        public async Task<Ticket> GetTicket(int ticketId, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The single-ticket path has no "tickets" segment, so ticketId 7 gives ResourcePath +
            // "/7".
            var response = await Api.Send(HttpMethod.Get, $"{ResourcePath}/{ticketId}", authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return await response.Content.ReadAs<Ticket>().ConfigureAwait(false);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    throw await TicketNotFound(response).ConfigureAwait(false);
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        public async Task Validate(int ticketId, ValidationInfo validationInfo, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Posts validationInfo to ResourcePath + "/tickets/{ticketId}/validate", so ticketId 7
            // gives ".../tickets/7/validate".
            var response = await Api.Send(HttpMethod.Post, $"{ResourcePath}/tickets/{ticketId}/validate", validationInfo, authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) return;
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    throw await TicketNotFound(response).ConfigureAwait(false);
                case HttpStatusCode.BadRequest:
                    // The 400 body is read as a ValidationError whose Code chooses the exception
                    // and whose Message is passed into the directly built exceptions.
                    var error = await response.Content.ReadAs<ValidationError>().ConfigureAwait(false);
                    switch (error.Code)
                    {
                        // Code 3007 and any unlisted code both become InvalidParameter, built from
                        // the response rather than from error.Message.
                        case 3007:
                            throw await InvalidParameter(response).ConfigureAwait(false);
                        // Codes 3008 and 3009 both become NotEnoughTokenException, and 3010 to
                        // 3012 all become TicketValidationException, so callers cannot tell those
                        // codes apart by exception type.
                        case 3008:
                            throw new NotEnoughTokenException(error.Message);
                        case 3009:
                            throw new NotEnoughTokenException(error.Message);
                        case 3010:
                            throw new TicketValidationException(error.Message);
                        case 3011:
                            throw new TicketValidationException(error.Message);
                        case 3012:
                            throw new TicketValidationException(error.Message);
                        case 3013:
                            // Code 3013 is the only one mapped to
                            // MaximumConnectionsAllowedException.
                            throw new MaximumConnectionsAllowedException(error.Message);
                        case 3016:
                            // Code 3016 marks a validation attempted before the starting date.
                            throw new ValidationBeforeStartingDateException(error.Message);
                        default:
                            throw await InvalidParameter(response).ConfigureAwait(false);
                    }
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The whole collection is posted in one request, so the batch succeeds or throws as one
        /// unit. A 400 is not decoded here but is handed to TicketsValidation together with the
        /// validations that were sent.
        /// </summary>
        public async Task Validate(IEnumerable<ValidationInfo> validations, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/tickets/validate", validations, authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) return;
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    throw await TicketNotFound(response).ConfigureAwait(false);
                case HttpStatusCode.BadRequest:
                    throw await TicketsValidation(response, validations).ConfigureAwait(false);
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike the other methods, authToken comes before the request object here.
        /// </summary>
        public async Task<CheckResponse> Check(string authToken, CheckRequest checkRequest, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/check", checkRequest, authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return await response.Content.ReadAs<CheckResponse>().ConfigureAwait(false);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await AccessDenied(response, authToken).ConfigureAwait(false);
                // A 417 ExpectationFailed, not a 400, is the status treated as a failed check, and
                // TicketCheck also receives checkRequest.
                case HttpStatusCode.ExpectationFailed:
                    throw await TicketCheck(response, checkRequest).ConfigureAwait(false);
                default:
                    throw await Exception(response).ConfigureAwait(false);
            }
        }
    }
}
