/*
 * Logs in and refreshes a login against the "security" resource, returning the raw token string
 * from the response body. LogIn posts a Credentials object without any auth token, while
 * RefreshLogIn sends a GET that carries the current token. Both read a JwtToken on success and
 * return its Token. If a success status comes with a body that deserializes to null, control falls
 * through to the error mapping. The two private classes fix the JSON shape of the request and the
 * response.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Extensions;

namespace FenleVik.Api.Clients.Api
{
    public class SecurityApi : FenleVikApiResource
    {
        public SecurityApi(FenleVikApi api) : base(api, "security")
        {
        }

        public async Task<string> LogIn(string username, string password, CancellationToken cancellationToken = default(CancellationToken))
        {
            var credentials = new Credentials(username, password);
            // Credentials is the request body; no authToken is passed because none exists before
            // login.
            var response = await Api.Send(HttpMethod.Post, ResourcePath + "/login", credentials, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var jwtToken = await response.Content.ReadAs<JwtToken>().ConfigureAwait(false);
                // A null JwtToken on a success status does not return here. The status is then not
                // 401, so the generic exception is thrown.
                if (jwtToken != null) return jwtToken.Token;
            }

            // Only a 401 maps to AccessDenied, given null because no token exists yet.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw await Exceptions.ExFactory.AccessDenied(response, null).ConfigureAwait(false);
            throw await Exceptions.ExFactory.Exception(response).ConfigureAwait(false);
        }

        public async Task<string> RefreshLogIn(string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Expects the server to send back a new token string for the one sent.
            var response = await Api.Send(HttpMethod.Get, ResourcePath + "/login/refresh", authToken: authToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var jwtToken = await response.Content.ReadAs<JwtToken>().ConfigureAwait(false);
                if (jwtToken != null) return jwtToken.Token;
            }

            // On refresh it is a 400, not a 401, that maps to AccessDenied, and null is passed
            // even though a token was sent.
            if (response.StatusCode == HttpStatusCode.BadRequest)
                throw await Exceptions.ExFactory.AccessDenied(response, null).ConfigureAwait(false);
            throw await Exceptions.ExFactory.Exception(response).ConfigureAwait(false);
        }

        /// <summary>
        /// With OptIn only members marked JsonProperty are serialized, and Required.Always makes
        /// Json.NET throw when Username or Password is null instead of writing the request.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        private class Credentials
        {
            public Credentials(string username, string password)
            {
                Username = username;
                Password = password;
            }

            [JsonProperty("username", Required = Required.Always)]
            public string Username { get; set; }
            [JsonProperty("password", Required = Required.Always)]
            public string Password { get; set; }
        }

        [JsonObject(MemberSerialization.OptIn)]
        private class JwtToken
        {
            /// <summary>
            /// Required.Always makes Json.NET deserialization fail when "token" is missing or null,
            /// rather than yielding an object with a null Token.
            /// </summary>
            [JsonProperty("token", Required = Required.Always)]
            public string Token { get; set; }
        }
    }
}
