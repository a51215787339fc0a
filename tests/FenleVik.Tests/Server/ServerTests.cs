/*
 * Runs the FenleVikApi client over HTTP against an in-process ServerHost, covering SMS-code
 * activation, accounts, catalog, sales and ticket validation. xUnit builds a new instance per
 * test, so each test starts its own server and disposes it afterwards. Tests read and change
 * server.State directly, to fetch the OTP code and to switch the payment answer. The helpers
 * chain: Activate requests and validates an OTP to get a device uuid, LoggedIn signs a customer up
 * on it and logs in for a token, and Buy saves a cart and then purchases it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FenleVik.Api.Clients;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Activation;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using FenleVik.Server;
using Xunit;

namespace FenleVik.Tests.Server
{
    public class ServerTests : IAsyncLifetime
    {
        private const string Phone = "33612345678";
        private ServerHost server;
        private FenleVikApi api;
        private readonly HttpClient http = new HttpClient();

        public Task InitializeAsync()
        {
            // Port 0 lets the operating system pick a free port, and BaseUrl carries the address
            // actually bound.
            server = ServerHost.Start("http://127.0.0.1:0");
            http.AcceptJson();
            api = new FenleVikApi(server.BaseUrl + "api/", http);
            return Task.CompletedTask;
        }

        public async Task DisposeAsync() => await server.DisposeAsync();

        /// <summary>
        /// Codes are held per phone and device, keyed as phone/device.
        /// </summary>
        private string Code(string device) => server.State.Otps[Phone + "/" + device].Code;

        private async Task<string> Activate(string device = "dev1")
        {
            await api.Customer.RequestOtp(device, Phone);
            return (await api.Customer.ValidateOtp(device, Phone, Code(device))).Uuid;
        }

        private async Task<string> LoggedIn(string user = "alice")
        {
            // Each account is signed up on a newly activated dev1 uuid.
            await api.Customer.SignUp(await Activate(), new Customer { Username = user, Mail = user + "@example.org", Password = "secret", AccountType = AccountType.Explicit });
            return await api.Security.LogIn(user, "secret");
        }

        private async Task Buy(string token, int product, int profile, int quantity, PurchaseOrder order = null)
        {
            await api.Sale.SaveCart(new Cart(new[] { new CartProduct(product, profile, quantity) }), token);
            // The default order names no card and a zero amount, which suits free products.
            await api.Sale.Purchase(order ?? new PurchaseOrder(CardType.None, 0, false), token);
        }

        [Fact]
        public async Task Activation_SmsCodeGivesADeviceUuid_WrongCodesBlacklist()
        {
            await api.Customer.RequestOtp("dev1", Phone);
            // A wrong code does not stop the correct one from working on the next try.
            await Assert.ThrowsAsync<WrongOtpCodeException>(() => api.Customer.ValidateOtp("dev1", Phone, "x"));
            Assert.False(string.IsNullOrEmpty((await api.Customer.ValidateOtp("dev1", Phone, Code("dev1"))).Uuid));

            await Assert.ThrowsAsync<WrongPhoneNumberException>(() => api.Customer.RequestOtp("dev2", "331234"));
            // Validating before any code was requested for dev2 fails.
            await Assert.ThrowsAsync<DeviceNotFoundException>(() => api.Customer.ValidateOtp("dev2", Phone, "123456"));
            await api.Customer.RequestOtp("dev2", Phone);
            await Assert.ThrowsAsync<WrongOtpCodeException>(() => api.Customer.ValidateOtp("dev2", Phone, "x"));
            await Assert.ThrowsAsync<WrongOtpCodeException>(() => api.Customer.ValidateOtp("dev2", Phone, "x"));
            // The third wrong code reaches the attempt limit, and after that dev2 is refused a new
            // code.
            await Assert.ThrowsAsync<ValidationAttemptsException>(() => api.Customer.ValidateOtp("dev2", Phone, "x"));
            await Assert.ThrowsAsync<BlacklistedException>(() => api.Customer.RequestOtp("dev2", Phone));
        }

        [Fact]
        public async Task Account_SignUpLogInAndCustomer_WithErrors()
        {
            var token = await LoggedIn();
            Assert.Equal("alice@example.org", (await api.Customer.Get(token)).Mail);
            // A refreshed token also authenticates.
            Assert.Equal("alice", (await api.Customer.Get(await api.Security.RefreshLogIn(token))).Username);

            var uuid = await Activate("dev2");
            // Usernames clash regardless of case.
            await Assert.ThrowsAsync<DuplicateUserNameException>(() => api.Customer.SignUp(uuid, new Customer { Username = "ALICE", Mail = "b@example.org", Password = "p" }));
            await Assert.ThrowsAsync<DuplicateEmailException>(() => api.Customer.SignUp(uuid, new Customer { Username = "bob", Mail = "alice@example.org", Password = "p" }));
            await Assert.ThrowsAsync<UuidNotFoundException>(() => api.Customer.SignUp("nope", new Customer { Username = "bob", Mail = "b@example.org", Password = "p" }));
            // SignIn tells a wrong password apart from an unknown user, whereas LogIn and an
            // unknown token both answer AccessDenied.
            await Assert.ThrowsAsync<BadCredentialsException>(() => api.Customer.SignIn(uuid, new Customer { Username = "alice", Password = "wrong" }));
            await Assert.ThrowsAsync<CustomerNotFoundException>(() => api.Customer.SignIn(uuid, new Customer { Username = "bob", Password = "p" }));
            await api.Customer.SignIn(uuid, new Customer { Username = "alice", Password = "secret" });
            await Assert.ThrowsAsync<AccessDeniedException>(() => api.Security.LogIn("alice", "wrong"));
            await Assert.ThrowsAsync<AccessDeniedException>(() => api.Customer.Get("unknown"));

            // After a reset, the old password no longer logs in.
            await api.Customer.ResetPassword("alice@example.org");
            await Assert.ThrowsAsync<AccessDeniedException>(() => api.Security.LogIn("alice", "secret"));
            await Assert.ThrowsAsync<CustomerNotFoundException>(() => api.Customer.SendUsername("nobody@example.org"));
        }

        [Fact]
        public async Task Catalog_NeedsAToken_AndHasProductsWithPrices()
        {
            await Assert.ThrowsAsync<AccessDeniedException>(() => api.Catalog.GetCatalog(null));
            var catalog = (await api.Catalog.GetCatalog(await LoggedIn())).ToList();
            // The catalog must offer at least one free profile and at least one paid default
            // profile.
            Assert.Contains(catalog.SelectMany(e => e.Products), p => p.Profiles.Any(f => f.Price == 0));
            Assert.Contains(catalog.SelectMany(e => e.Products), p => p.Profiles.Any(f => f.Price > 0 && f.DefaultProfile == true));
        }

        [Fact]
        public async Task Sale_FreeOrderIssuesTickets_PaidOrderIsRefusedUntilPaid()
        {
            var token = await LoggedIn();
            await api.Sale.SaveCart(new Cart(new[] { new CartProduct(3, 1, 1) }), token);
            // A free cart completes at once: no payment page is returned and one ticket is issued.
            Assert.Null(await api.Sale.Purchase(new PurchaseOrder(CardType.None, 0, false), token));
            Assert.Single(await api.Ticket.GetTickets(token));

            await api.Sale.SaveCart(new Cart(new[] { new CartProduct(1, 1, 2) }), token);
            // A paid cart returns a payment page URL instead, and the 330 sent here shows up later
            // as a total of 3.3.
            var page = await api.Sale.Purchase(new PurchaseOrder(CardType.Visa, 330, true), token);
            // While PaymentAnswersPaid is false, the page leads to the refused address and no
            // ticket is added.
            Assert.Contains("https://refused.checkout.example/", await http.GetStringAsync(page));
            Assert.Single(await api.Ticket.GetTickets(token));
            await Assert.ThrowsAsync<PaymentException>(() => api.Sale.PurchaseWithSavedCard(new PurchaseOrder(CardType.Visa, 330, false), token));

            server.State.PaymentAnswersPaid = true;
            // Once payment answers paid, reloading the same page succeeds and issues both tickets
            // of the quantity-2 line, three in all.
            Assert.Contains("https://success.checkout.example/", await http.GetStringAsync(page));
            Assert.Equal(3, (await api.Ticket.GetTickets(token)).Count());
            Assert.Equal(new[] { 0, 3.3 }, (await api.Sale.GetOrders(token)).Select(o => o.TotalPrice));
            // The card type of the paid order is kept on the customer.
            Assert.Equal("VISA", (await api.Customer.Get(token)).CardType);

            await Assert.ThrowsAsync<ProductNotFoundException>(() => Buy(token, 99, 1, 1));
            await Assert.ThrowsAsync<ProductProfileNotFoundException>(() => Buy(token, 4, 2, 1));
            // Product 3 was already bought once, which reaches its per-customer sale limit.
            await Assert.ThrowsAsync<MaximumSaleNumberPerCustomerException>(() => Buy(token, 3, 1, 1));
            server.State.Data.Catalog[0].Products.First().StartSellingDate = DateTime.UtcNow.AddDays(1);
            // The first product of the first catalog entry now goes on sale only tomorrow, and the
            // message's second word must be Single.
            Assert.Equal("Single", (await Assert.ThrowsAsync<ProductNotYetOnSaleException>(() => Buy(token, 1, 1, 1))).Message.Split(' ')[1]);
        }

        [Fact]
        public async Task Tickets_ValidateJourneysConnectionsAndTokens()
        {
            var token = await LoggedIn();
            // Set before buying, so the paid purchase of product 2 ends with a ticket, which the
            // lookups below need.
            server.State.PaymentAnswersPaid = true;
            await Buy(token, 2, 1, 1, new PurchaseOrder(CardType.CB, 1430, false));
            await Buy(token, 3, 1, 1);
            var tickets = (await api.Ticket.GetTickets(token)).ToList();
            var book = tickets.Single(t => t.Type == Ticket.TicketType.TokenTicket);
            var single = tickets.Single(t => t.Type == Ticket.TicketType.TimeTicket);
            Assert.All(tickets, t => Assert.Equal(Ticket.TicketStatus.New, t.Status));
            Assert.NotEmpty(book.Sign);

            // Builds a validation at fixed coordinates, offset by the given minutes from now and
            // spending the given tokens; id stays 0 when the ticket id is passed separately.
            ValidationInfo At(int tokens, int minutes = 0, int id = 0) => new ValidationInfo("48.85", "2.35", DateTime.UtcNow.AddMinutes(minutes), tokens, id);
            // A zero-token connection cannot come first on an unused ticket.
            await Assert.ThrowsAsync<InvalidParameterException>(() => api.Ticket.Validate(single.Id, At(0), token));
            // A time an hour in the past is before the ticket's starting date.
            await Assert.ThrowsAsync<ValidationBeforeStartingDateException>(() => api.Ticket.Validate(single.Id, At(1, -60), token));
            await api.Ticket.Validate(single.Id, At(1), token);
            // Three connections go through in one batch, and the fourth below exceeds the allowed
            // count.
            await api.Ticket.Validate(new[] { At(0, 1, single.Id), At(0, 2, single.Id), At(0, 3, single.Id) }, token);
            await Assert.ThrowsAsync<MaximumConnectionsAllowedException>(() => api.Ticket.Validate(single.Id, At(0, 4), token));
            // A second journey on the single ticket and a connection 100 minutes on are both
            // refused.
            await Assert.ThrowsAsync<TicketValidationException>(() => api.Ticket.Validate(single.Id, At(1, 5), token));
            await Assert.ThrowsAsync<TicketValidationException>(() => api.Ticket.Validate(single.Id, At(0, 100), token));

            await Assert.ThrowsAsync<NotEnoughTokenException>(() => api.Ticket.Validate(book.Id, At(11), token));
            await api.Ticket.Validate(book.Id, At(10), token);
            // Eleven tokens fail and ten pass, so the book held exactly ten, and afterwards even
            // one is too many.
            await Assert.ThrowsAsync<NotEnoughTokenException>(() => api.Ticket.Validate(book.Id, At(1, 200), token));
            // An unknown ticket id in a batch fails the whole call.
            await Assert.ThrowsAsync<TicketNotFoundException>(() => api.Ticket.Validate(new[] { At(1, 0, 999) }, token));

            book = (await api.Ticket.GetTickets(token)).Single(t => t.Id == book.Id);
            // Only the accepted validation is recorded, and the spent book reports Activated with
            // 0 tokens.
            Assert.Equal((Ticket.TicketStatus.Activated, 0, 1), (book.Status, book.TokenCount.Value, book.Validations.Count()));
        }
    }
}
