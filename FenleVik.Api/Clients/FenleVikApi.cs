/*
 * Wraps an HttpClient as one entry point for a REST service. The constructor adds a trailing slash
 * to the base address if it is missing and builds one resource object per area, handing each this
 * instance. Send builds a request from a method, a path relative to BaseUri, an optional JSON body
 * and an optional token header. Transport failures come back as FenleVikNetworkException.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Clients.Api;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Extensions;
using Newtonsoft.Json;

namespace FenleVik.Api.Clients
{
    public class FenleVikApi
    {
        private readonly HttpClient httpClient;

        public FenleVikApi(string baseAddress, HttpClient httpClient)
        {
            // The slash matters because new Uri(base, relative) replaces the last segment of a
            // base without one: ".../api" plus "catalog" resolves to ".../catalog", while
            // ".../api/" resolves to ".../api/catalog".
            BaseUri = new Uri(baseAddress.EndsWith("/") ? baseAddress : baseAddress + "/");
            this.httpClient = httpClient;
            Catalog = new CatalogApi(this);
            Customer = new CustomerApi(this);
            Sale = new SaleApi(this);
            Ticket = new TicketApi(this);
            Security = new SecurityApi(this);
            Parameter = new ParameterApi(this);
            Misc = new MiscApi(this);
        }

        public Uri BaseUri { get; }
        public CatalogApi Catalog { get; }
        public CustomerApi Customer { get; }
        public SaleApi Sale { get; }
        public TicketApi Ticket { get; }
        public SecurityApi Security { get; }
        public ParameterApi Parameter { get; }
        public MiscApi Misc { get; }

        public async Task<HttpResponseMessage> Send(HttpMethod method, string relativeUri, object content = null, string authToken = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HttpRequestMessage(method, new Uri(BaseUri, relativeUri));
            // A null content sends no body at all, rather than the JSON literal null.
            if (content != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(content, HttpExtensions.JsonSettings), Encoding.UTF8, "application/json");
            if (authToken != null)
                request.Headers.Add("X-Auth-Token", authToken);
            try
            {
                // SendAsync returns non-success status codes rather than throwing, so callers must
                // check the response themselves.
                return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                // Only HttpRequestException is wrapped; cancellation and other exceptions pass
                // through unchanged.
                throw new FenleVikNetworkException(e.Message, e);
            }
        }
    }
}
