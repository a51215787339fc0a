/*
 * Drives the FenleVikApi client against FakeHandler, which answers with one preset status and
 * body. The tests check how each HTTP status and error code becomes a typed exception, what a
 * purchase sends and returns, when the auth token header is set, and how transport failure and
 * cancellation surface. Each theory builds a fresh client through FakeHandler.Api, so its cases
 * share no state. The facts instead keep one handler and change its Status and Body between calls.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Activation;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Api.Models;
using Xunit;

namespace FenleVik.Tests.Api
{
    public class ApiLayerTests
    {
        /// <summary>
        /// A case whose call succeeds also fails here, because Record.ExceptionAsync then gives
        /// null. IsType demands the exact type, so a subclass of the expected exception does not
        /// pass.
        /// </summary>
        private static async Task Throws(Type expected, Func<Task> call) =>
            Assert.IsType(expected, await Record.ExceptionAsync(call));

        /// <summary>
        /// The four 400 answers are told apart only by the status string in the body, while a 403
        /// maps to BlacklistedException even with an empty body.
        /// </summary>
        [Theory]
        [InlineData(400, "{\"status\":\"VALIDATION_DELAY_EXCEEDED\"}", typeof(ValidationDelayException))]
        [InlineData(400, "{\"status\":\"MAX_ATTEMPTS_EXCEEDED\"}", typeof(ValidationAttemptsException))]
        [InlineData(400, "{\"status\":\"FAIL\"}", typeof(WrongOtpCodeException))]
        [InlineData(400, "{\"status\":\"DEVICE_NOT_FOUND\"}", typeof(DeviceNotFoundException))]
        [InlineData(403, "", typeof(BlacklistedException))]
        public Task ValidateOtp_MapsErrors(int status, string body, Type expected) =>
            Throws(expected, () => FakeHandler.Api(status, body, out _).Customer.ValidateOtp("dev", "33612345678", "1234"));

        [Theory]
        [InlineData(400, typeof(WrongPhoneNumberException))]
        [InlineData(403, typeof(BlacklistedException))]
        public Task RequestOtp_MapsErrors(int status, Type expected) =>
            Throws(expected, () => FakeHandler.Api(status, "", out _).Customer.RequestOtp("dev", "33612345678"));

        /// <summary>
        /// The mapping depends on the call as well as the code. Code 1 gives
        /// MissingParameterException on sign-up, but on sign-in, with the message "Bad UUID", it
        /// gives InvalidUuidException. Code 14001 gives UuidNotFoundException on both calls.
        /// </summary>
        [Theory]
        [InlineData(true, 400, "{\"code\":2002}", typeof(DuplicateUserNameException))]
        [InlineData(true, 400, "{\"code\":14001}", typeof(UuidNotFoundException))]
        [InlineData(true, 400, "{\"code\":1}", typeof(MissingParameterException))]
        [InlineData(false, 400, "{\"code\":2001}", typeof(BadCredentialsException))]
        [InlineData(false, 400, "{\"code\":14001}", typeof(UuidNotFoundException))]
        [InlineData(false, 400, "{\"code\":3005}", typeof(SignatureErrorException))]
        [InlineData(false, 400, "{\"code\":1,\"message\":\"Bad UUID\"}", typeof(InvalidUuidException))]
        [InlineData(false, 401, "", typeof(AccessDeniedException))]
        [InlineData(false, 404, "", typeof(CustomerNotFoundException))]
        public Task SignUpSignIn_MapErrors(bool signUp, int status, string body, Type expected)
        {
            var customer = FakeHandler.Api(status, body, out _).Customer;
            return Throws(expected, () => signUp ? customer.SignUp("uuid", new Customer()) : customer.SignIn("uuid", new Customer()));
        }

        [Theory]
        [InlineData(401, "", typeof(AccessDeniedException))]
        [InlineData(404, "{\"code\":7003}", typeof(ProductProfileNotFoundException))]
        [InlineData(404, "{\"code\":9001}", typeof(ProductNotFoundException))]
        [InlineData(400, "{\"code\":9002,\"message\":\"Product Metro is not yet on sale\"}", typeof(ProductNotYetOnSaleException))]
        [InlineData(400, "{\"code\":9003,\"message\":\"Product Metro is not on sale any more\"}", typeof(ProductNotOnSaleAnyMoreException))]
        [InlineData(400, "{\"code\":10006}", typeof(MaximumSaleNumberPerCustomerException))]
        public async Task SaveCart_MapsErrors(int status, string body, Type expected)
        {
            // For the two on-sale cases, the product name must be the second word of the
            // exception's message, so "Product Metro is not yet on sale" yields Metro.
            var e = await Record.ExceptionAsync(() => FakeHandler.Api(status, body, out _).Sale.SaveCart(new Cart(new[] { new CartProduct(1, 2, 3) }), "tok"));
            Assert.IsType(expected, e);
            if (body.Contains("Metro"))
                Assert.Equal("Metro", e.Message.Split(' ')[1]);
        }

        [Fact]
        public async Task Purchase_SendsOrderAndMapsAnswers()
        {
            // A 204 answer gives null, and the request body shows MasterCard sent as
            // EUROCARD_MASTERCARD with camel-case field names.
            var sale = FakeHandler.Api(204, "", out var handler).Sale;
            Assert.Null(await sale.Purchase(new PurchaseOrder(CardType.MasterCard, 150, true), "tok"));
            Assert.Equal("{\"scheme\":\"EUROCARD_MASTERCARD\",\"amount\":150,\"saveCard\":true}", handler.LastBody);
            Assert.Equal("http://api.test/api/mobile/sale/cart/purchase", handler.Last.RequestUri.AbsoluteUri);
            // Only Status changes on the same handler, so this call gets a 200 with an empty body
            // and must return the request's own URI.
            handler.Status = System.Net.HttpStatusCode.OK;
            Assert.Equal(handler.Last.RequestUri, await sale.Purchase(new PurchaseOrder(CardType.CB, 1, false), "tok"));
            handler.Status = System.Net.HttpStatusCode.BadRequest;
            handler.Body = "{\"code\":1}";
            await Assert.ThrowsAsync<PaymentException>(() => sale.Purchase(new PurchaseOrder(CardType.CB, 1, false), "tok"));
        }

        /// <summary>
        /// Every case is a 400, so only the numeric code in the body picks the exception.
        /// </summary>
        [Theory]
        [InlineData(3007, typeof(InvalidParameterException))]
        [InlineData(3008, typeof(NotEnoughTokenException))]
        [InlineData(3011, typeof(TicketValidationException))]
        [InlineData(3013, typeof(MaximumConnectionsAllowedException))]
        [InlineData(3016, typeof(ValidationBeforeStartingDateException))]
        public Task TicketValidate_MapsErrorCodes(int code, Type expected) =>
            Throws(expected, () => FakeHandler.Api(400, "{\"code\":" + code + "}", out _).Ticket.Validate(5, new ValidationInfo("1", "2", DateTime.UtcNow, 1, 0), "tok"));

        [Fact]
        public async Task Security_TokenHeaderAndErrors()
        {
            // LogIn must send no X-Auth-Token header, while RefreshLogIn sends the old token in
            // it.
            var api = FakeHandler.Api(200, "{\"token\":\"jwt\"}", out var handler);
            Assert.Equal("jwt", await api.Security.LogIn("u", "p"));
            Assert.False(handler.Last.Headers.Contains("X-Auth-Token"));
            Assert.Equal("jwt", await api.Security.RefreshLogIn("old"));
            Assert.Equal("old", Assert.Single(handler.Last.Headers.GetValues("X-Auth-Token")));

            // A 200 body with no token field and a body that is not JSON both give
            // FenleVikJsonException. A 400 on refresh and a 401 on log-in both give
            // AccessDeniedException.
            handler.Body = "{}";
            await Assert.ThrowsAsync<FenleVikJsonException>(() => api.Security.LogIn("u", "p"));
            handler.Body = "<html>";
            await Assert.ThrowsAsync<FenleVikJsonException>(() => api.Security.LogIn("u", "p"));
            handler.Status = System.Net.HttpStatusCode.BadRequest;
            await Assert.ThrowsAsync<AccessDeniedException>(() => api.Security.RefreshLogIn("old"));
            handler.Status = System.Net.HttpStatusCode.Unauthorized;
            await Assert.ThrowsAsync<AccessDeniedException>(() => api.Security.LogIn("u", "p"));
        }

        [Fact]
        public async Task Transport_FailureAndCancellation()
        {
            var api = FakeHandler.Api(200, "", out var handler);
            // An already cancelled token must surface as OperationCanceledException or a subclass
            // of it, hence ThrowsAnyAsync. The HttpRequestException that the handler throws must
            // come out as FenleVikNetworkException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => api.Misc.GetDateTime(new CancellationToken(true)));
            handler.Fail = true;
            await Assert.ThrowsAsync<FenleVikNetworkException>(() => api.Misc.GetDateTime());
        }
    }
}
