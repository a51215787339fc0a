/*
 * Lets tests run the real FenleVikApi client without a network: Api wires a new handler into an
 * HttpClient with a fixed base URL, and SendAsync records each request before answering or
 * failing.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Clients;

namespace FenleVik.Tests.Api
{
    // Transport for the API tests: answers every request with Status + Body and keeps the last request.
    public class FakeHandler : HttpMessageHandler
    {
        public HttpStatusCode Status = HttpStatusCode.OK;
        public string Body = "";
        public bool Fail;
        public HttpRequestMessage Last;
        public string LastBody;

        public static FenleVikApi Api(int status, string body, out FakeHandler handler)
        {
            handler = new FakeHandler { Status = (HttpStatusCode)status, Body = body };
            return new FenleVikApi("http://api.test/api", new HttpClient(handler));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Last = request;
            // The body is read before the Fail and cancellation checks, so LastBody holds the
            // request even when the call then throws.
            LastBody = request.Content == null ? null : await request.Content.ReadAsStringAsync();
            if (Fail)
                throw new HttpRequestException("unreachable");
            cancellationToken.ThrowIfCancellationRequested();
            return new HttpResponseMessage(Status) { Content = new StringContent(Body), RequestMessage = request };
        }
    }
}
