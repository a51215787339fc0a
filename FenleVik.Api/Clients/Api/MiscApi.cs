/*
 * Reads the server's current date and time with an unauthenticated GET to "dateTime" under
 * "mobile/misc". On a success status it returns the MiscDateTime field of the deserialized Misc
 * body; otherwise it throws the exception ExFactory builds from the response.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static FenleVik.Api.Extensions.HttpExtensions;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using FenleVik.Api.Exceptions;

namespace FenleVik.Api.Clients.Api
{
    public class MiscApi : FenleVikApiResource
    {
        public MiscApi(FenleVikApi api) : base(api, "mobile/misc")
        {
        }

        public async Task<DateTime> GetDateTime(CancellationToken cancellationToken = default(CancellationToken))
        {
            // No authToken argument is given to Send, unlike the catalog and sale calls.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/dateTime", cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return (await response.Content.ReadAs<Misc>().ConfigureAwait(false)).MiscDateTime;
            throw await ExFactory.Exception(response).ConfigureAwait(false);
        }
    }
}
