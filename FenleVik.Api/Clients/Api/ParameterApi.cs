/*
 * Fetches two reference lists under "mobile/param" with GET requests that carry no token.
 * GetCountries reads a list of Country from the "prefix" endpoint, and GetParameters reads a
 * single Parameters object from "parameters". Each method deserializes the body on any success
 * status. Otherwise it throws the generic exception built from the response, and no status code
 * gets its own handling.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using FenleVik.Api.Exceptions;

namespace FenleVik.Api.Clients.Api
{
    public class ParameterApi : FenleVikApiResource
    {
        public ParameterApi(FenleVikApi api) : base(api, "mobile/param")
        {
        }

        public async Task<IEnumerable<Country>> GetCountries(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The endpoint is named "prefix", but its body is deserialized as a collection of
            // Country.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/prefix", cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return await response.Content.ReadAs<IEnumerable<Country>>().ConfigureAwait(false);
            throw await ExFactory.Exception(response).ConfigureAwait(false);
        }

        public async Task<Parameters> GetParameters(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The same pattern as GetCountries, only with a different path and result type.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/parameters", cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return await response.Content.ReadAs<Parameters>().ConfigureAwait(false);
            throw await ExFactory.Exception(response).ConfigureAwait(false);
        }
    }
}
