/*
 * Wraps the catalog endpoints under "mobile/catalog". It fetches either the general category list
 * or the list for one operator, and it reads the catalog's last modification date. Both public
 * GetCatalog overloads only build a relative path and hand it to the private GetCatalog. That
 * method sends an authenticated GET, deserializes the body on a success status and otherwise turns
 * the status code into an exception. GetLastModified does its own send and only separates success
 * from any failure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Catalog;

namespace FenleVik.Api.Clients.Api
{
    public class CatalogApi : FenleVikApiResource
    {
        public CatalogApi(FenleVikApi api) : base(api, "mobile/catalog")
        {
        }

        /// <summary>
        /// Requests ResourcePath + "/categories" with no operator segment.
        /// </summary>
        public async Task<IEnumerable<CatalogEntry>> GetCatalog(string authToken, CancellationToken cancellationToken = default(CancellationToken)) =>
            await GetCatalog(ResourcePath + "/categories", authToken, cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// The operator id sits between ResourcePath and "/categories", so operatorId 42 gives
        /// ResourcePath + "/42/categories".
        /// </summary>
        public async Task<IEnumerable<CatalogEntry>> GetCatalog(string authToken, int operatorId, CancellationToken cancellationToken = default(CancellationToken)) =>
            await GetCatalog($"{ResourcePath}/{operatorId}/categories", authToken, cancellationToken).ConfigureAwait(false);

        public async Task<DateTime> GetLastModified(string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The token is sent, but unlike GetCatalog a 401 here is not given special handling.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/lastModificationDate", authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return (await response.Content.ReadAs<CatalogLastModified>().ConfigureAwait(false)).LastModificationDate;
            throw await ExFactory.Exception(response).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by both public overloads, so the status-to-exception mapping for catalog reads
        /// lives only here.
        /// </summary>
        private async Task<IEnumerable<CatalogEntry>> GetCatalog(string relativeUri, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await Api.Send(HttpMethod.Get, relativeUri, authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode) 
                return await response.Content.ReadAs<IEnumerable<CatalogEntry>>().ConfigureAwait(false);
            // A 401 becomes AccessDenied, which also receives the token that was used. A 404
            // becomes CategoryNotFound, and every other failure becomes the generic exception.
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw await ExFactory.AccessDenied(response, authToken).ConfigureAwait(false);
                case HttpStatusCode.NotFound:
                    throw await ExFactory.CategoryNotFound(response).ConfigureAwait(false);
                default:
                    throw await ExFactory.Exception(response).ConfigureAwait(false);
            }
        }
    }
}
