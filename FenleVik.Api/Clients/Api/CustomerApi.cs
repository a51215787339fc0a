/*
 * Wraps the customer endpoints of a remote HTTP API: reading and updating a profile,
 * one-time-password request and check, password and username recovery, sign-up, sign-in, reference
 * lists and card deletion. Each method builds a path from ResourcePath, sends it through Api.Send
 * with an optional body and auth token, and either reads the JSON body or returns on a success
 * status. On failure it turns the HTTP status, and often a numeric code in the error body, into a
 * typed exception. Statuses or codes it doesn't recognise fall through to response.Exception().
 * The class holds no state of its own beyond what the base class keeps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Activation;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using BadCredentialsException = FenleVik.Api.Exceptions.Customer.BadCredentialsException;
using CardNotFoundException = FenleVik.Api.Exceptions.Customer.CardNotFoundException;
using CustomerNotFoundException = FenleVik.Api.Exceptions.Customer.CustomerNotFoundException;
using InvalidUuidException = FenleVik.Api.Exceptions.Customer.InvalidUuidException;
using InvalidParameterException = FenleVik.Api.Exceptions.Customer.InvalidParameterException;
using MailPasswordResetException = FenleVik.Api.Exceptions.Customer.MailPasswordResetException;
using MultipleCustomersException = FenleVik.Api.Exceptions.Customer.MultipleCustomersException;
using MissingParameterException = FenleVik.Api.Exceptions.Customer.MissingParameterException;

namespace FenleVik.Api.Clients.Api
{
    /// <summary>
    /// The same server code can mean different exceptions per endpoint: 2001 is
    /// CustomerNotFoundException in Update and SignUp but BadCredentialsException in SignIn, so
    /// check the method before reusing a mapping.
    /// </summary>
    public class CustomerApi : FenleVikApiResource
    {
        /// <summary>
        /// Passes the fixed resource segment to the base class; every path below is built by
        /// appending to ResourcePath.
        /// </summary>
        public CustomerApi(FenleVikApi api)
            : base(api, "mobile/customer")
        {
        }

        public async Task<Customer> Get(string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The token goes to Send separately from the path; every await here uses
            // ConfigureAwait(false), so continuations don't resume on the caller's synchronization
            // context.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/customer", null, authToken, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAs<Customer>().ConfigureAwait(false);
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    // 401 goes through the AccessDenied helper with the token, and 404 through the
                    // CustomerNotFound helper; every other failure gets the generic exception.
                    throw await response.AccessDenied(authToken).ConfigureAwait(false);

                case HttpStatusCode.NotFound:
                    throw await response.CustomerNotFound().ConfigureAwait(false);

                default:
                    throw await response.Exception().ConfigureAwait(false);
            }
        }

        public async Task Update(string authToken, Customer customer, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The whole customer object is sent as the PUT body.
            var response = await Api.Send(HttpMethod.Put, ResourcePath + "/customer", customer, authToken, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    // A 400 body is read as FenleVikErrorBase, and only its Code picks the
                    // exception.
                    var error = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);

                    switch (error.Code)
                    {
                        case 2001: throw new CustomerNotFoundException();
                        case 2002: throw new DuplicateUserNameException();
                        case 2003: throw new MissingPasswordException();
                        case 2006: throw new DuplicateEmailException();

                        // Any 400 code not listed, for example 2004, becomes
                        // MissingParameterException carrying the server's message text.
                        default: throw new MissingParameterException(error.Message);
                    }

                case HttpStatusCode.Unauthorized:
                    throw await response.AccessDenied(authToken).ConfigureAwait(false);
            }

            // Reached by every status other than 400 and 401, for example 404 or 500.
            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task<RequestOtpResponse> RequestOtp(string deviceId, string msisdn, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Unauthenticated GET whose path places msisdn before deviceId, for example
            // ResourcePath + "/otp/<msisdn>/<deviceId>/request", with both values concatenated as
            // given.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/otp/" + msisdn + "/" + deviceId + "/request", null, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAs<RequestOtpResponse>().ConfigureAwait(false);
            }

            switch (response.StatusCode)
            {
                // 400 and 403 map to factory exceptions without reading the response body.
                case HttpStatusCode.BadRequest: throw ExFactory.SmsNotSent();
                case HttpStatusCode.Forbidden: throw ExFactory.Blacklisted();
            }

            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task ResetPassword(string mail, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only Mail is set on the body; the other Customer fields keep their defaults.
            var customer = new Customer { Mail = mail };
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/resetPassword", customer, null, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    var error = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);

                    switch (error.Code)
                    {
                        // Within a 400, only code 2004 is distinguished; every other code becomes
                        // a parameterless InvalidParameterException and the server message is
                        // dropped.
                        case 2004: throw new MailPasswordResetException();

                        default: throw new InvalidParameterException();
                    }

                case HttpStatusCode.NotFound:
                    // A 404 here also carries an error body, so it is read again as
                    // FenleVikErrorBase to tell a missing customer (2001) from a mail matching
                    // several customers (2005).
                    var error2 = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);

                    switch (error2.Code)
                    {
                        case 2001: throw new CustomerNotFoundException();
                        case 2005: throw new MultipleCustomersException();

                        // A 404 with any other code falls back to the generic exception, the same
                        // as the default branch.
                        default: throw await response.Exception().ConfigureAwait(false);
                    }

                default:
                    throw await response.Exception().ConfigureAwait(false);
            }
        }

        public async Task SendUsername(string mail, CancellationToken cancellationToken = default(CancellationToken))
        {
            var customer = new Customer { Mail = mail };
            // Same request shape and error mapping as ResetPassword, but posted to the lostAccount
            // path.
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/lostAccount", customer, null, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    var error = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);

                    switch (error.Code)
                    {
                        case 2004: throw new MailPasswordResetException();

                        default: throw new InvalidParameterException();
                    }

                case HttpStatusCode.NotFound:
                    var error2 = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);

                    switch (error2.Code)
                    {
                        case 2001: throw new CustomerNotFoundException();
                        case 2005: throw new MultipleCustomersException();

                        default: throw await response.Exception().ConfigureAwait(false);
                    }

                default:
                    throw await response.Exception().ConfigureAwait(false);
            }
        }

        public async Task<ValidateOtpResponse> ValidateOtp(string deviceId, string msisdn, string code, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The code is appended as the last path segment of an unauthenticated POST with no
            // body.
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/otp/" + msisdn + "/" + deviceId + "/validate/" + code, null, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAs<ValidateOtpResponse>().ConfigureAwait(false);
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    // On 400 the body uses the success type, and its Status field says why
                    // validation failed.
                    var validateResponse = await response.Content.ReadAs<ValidateOtpResponse>().ConfigureAwait(false);

                    switch (validateResponse.Status)
                    {
                        case ValidateOtpResponse.ValidationStatus.ValidationDelayExceeded: throw new ValidationDelayException();
                        case ValidateOtpResponse.ValidationStatus.MaxAttemptsExceeded: throw new ValidationAttemptsException();
                        case ValidateOtpResponse.ValidationStatus.Fail: throw new WrongOtpCodeException();
                        case ValidateOtpResponse.ValidationStatus.DeviceNotFound: throw new DeviceNotFoundException();
                    }

                    // Reached when a 400 carries a Status not handled by the switch above.
                    throw await response.Exception().ConfigureAwait(false);

                // 403 maps to the same Blacklisted exception as in RequestOtp.
                case HttpStatusCode.Forbidden: throw ExFactory.Blacklisted();
            }
            
            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task SignUp(string uuid, Customer customer, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The uuid is a path segment placed before "/signup", and the customer is the POST
            // body.
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/" + uuid + "/signup", customer, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    var error = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);

                    switch (error.Code)
                    {
                        case 2001: throw new CustomerNotFoundException();
                        case 2002: throw new DuplicateUserNameException();
                        case 2003: throw new MissingPasswordException();
                        case 2006: throw new DuplicateEmailException();
                        // Code 14001 is the only case that puts the uuid into the exception.
                        case 14001: throw new UuidNotFoundException(uuid);

                        // Unlike Update, unknown codes here produce MissingParameterException
                        // without the server message.
                        default: throw new MissingParameterException();
                    }
            }

            // Every non-400 failure, including 401 and 404, ends up here.
            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task SignIn(string uuid, Customer customer, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/" + uuid + "/signin", customer, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            switch (response.StatusCode)
            {
                // 404 and 401 throw without reading the body; 401 uses a parameterless
                // AccessDeniedException because this call sends no token.
                case HttpStatusCode.NotFound: throw new CustomerNotFoundException();
                case HttpStatusCode.Unauthorized: throw new AccessDeniedException();

                case HttpStatusCode.BadRequest:
                    var error = await response.Content.ReadAs<FenleVikErrorBase>().ConfigureAwait(false);

                    switch (error.Code)
                    {
                        case 2001: throw new BadCredentialsException();
                        case 14001: throw new UuidNotFoundException(uuid);
                        case 3005: throw new SignatureErrorException();

                        default:
                            // For unlisted codes the message text decides, using case-sensitive
                            // substring checks; "UUID" is tested first, so a message containing
                            // both "UUID" and "Parameter" gives InvalidUuidException.
                            if (error.Message.Contains("UUID"))
                                throw new InvalidUuidException(uuid);
                            if (error.Message.Contains("Parameter"))
                                throw new InvalidParameterException(error.Message);
                            else
                                throw await response.Exception().ConfigureAwait(false);
                    }
            }

            // Reached by any status other than 404, 401 and 400.
            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task<IEnumerable<Profile>> GetProfiles(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Unauthenticated GET; any failure status gives the generic exception with no
            // status-specific mapping.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/profiles", null, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAs<IEnumerable<Profile>>().ConfigureAwait(false);
            }

            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task<IEnumerable<Feature>> GetFeatures(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same pattern as GetProfiles, but on the features path.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/features", null, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAs<IEnumerable<Feature>>().ConfigureAwait(false);
            }

            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task<IEnumerable<Profile>> GetDistantProfiles(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Builds the same path and request as GetProfiles, so both methods return the same
            // list.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/profiles", null, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAs<IEnumerable<Profile>>().ConfigureAwait(false);
            }

            throw await response.Exception().ConfigureAwait(false);
        }

        public async Task DeleteCard(string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Authenticated POST with no body; the card to delete is identified only through the
            // token.
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/deleteCard", null, authToken, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            // Only 404 gets its own exception; a 401 here goes to the generic exception, not to
            // AccessDenied.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new CardNotFoundException();
            }

            throw await response.Exception().ConfigureAwait(false);
        }
    }
}
