/*
 * Tests for browsing the catalogue, adding products and fares to the cart, and the rules the cart
 * and server apply before Buy. Catalogue() sets up a session on the account created by skipping
 * sign-up and opens the catalogue, waiting at each step for the screen's view model to be ready.
 * Carts are compared as lines of "product: fare ×quantity" together with a total rounded to cents.
 * The prices come from the server catalogue: single ticket 1.65, book of 10 14.3, welcome ticket
 * 0, monthly pass 66. Some tests change the server's catalogue or customer data to reach the cases
 * they need.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities;
using FenleVik.Core.Helpers;
using MvvmCross.Droid.Views;
using Xunit;
using static FenleVik.Tests.App.AppHost;
using Remote = FenleVik.Api.Models;

namespace FenleVik.Tests.App
{
    [Collection("HOME")]
    public class ShoppingTests
    {
        /// <summary>A session on the implicit account, on the catalogue.</summary>
        private static AppHost Catalogue()
        {
            var app = new AppHost();
            // Each step waits on the view model's type, because a step typed too early would act
            // on the screen before.
            Shown<PhoneActivationViewModel>(_ => true);
            app.Do("set PhoneNumber 612345678", "tap Next");
            Shown<CodeVerificationViewModel>(_ => true);
            app.Do($"set Code {app.SmsCode}", "tap Next");
            Shown<SignUpAskViewModel>(_ => true);
            app.Do("tap Skip");
            Shown<HomeViewModel>(_ => true);
            app.Do("tap ShowCatalog");
            // The catalogue counts as ready only once its categories have loaded.
            Shown<CatalogViewModel>(c => c.Categories.Count > 0);
            return app;
        }

        /// <summary>Polls on the UI thread until the condition holds: on a busy machine the phone's idle wait can end while a screen still loads.</summary>
        private static void AssertCart(double total, params string[] lines)
        {
            // A cart with one product in two fares gives two lines, such as the single ticket at
            // full fare ×2 and at reduced fare ×1.
            static string[] Lines(CartViewModel c) =>
                c.Entries.SelectMany(e => e.Profiles.Select(p => $"{e.Product?.Name}: {p.ProductInfo.Profile.Name} ×{p.Quantity}")).ToArray();
            // The wait ends once the lines match and the total rounded to two places equals the
            // expected total. The asserts that follow then report any mismatch left when the
            // 30-second wait ran out.
            var cart = Shown<CartViewModel>(c => Lines(c).SequenceEqual(lines) && Math.Round(c.Total, 2) == total);
            Assert.Equal(lines, Lines(cart));
            Assert.Equal(total, cart.Total, 2);
        }

        private static void AssertDialog(string message)
        {
            // The dialog may appear after Do returns, so its message is polled first.
            Until(() => Device.Dialog?.Message == message);
            Assert.Equal(message, Device.Dialog?.Message);
        }

        [Fact]
        public async Task BrowseCatalogue_CategoriesOpenProductsAndRecentPurchasesGoBackToTheCart()
        {
            await using var app = Catalogue();
            var catalog = (CatalogViewModel)AppHost.ViewModel;
            // The two categories come in server order: tickets, then passes.
            Assert.Equal(new[] { "Tickets", "Passes" }, catalog.Categories.Select(c => c.Category.Name));
            Assert.Empty(catalog.LastPurchases);

            app.Do("tap Categories[1].SubmitCategory");
            Shown<ProductsViewModel>(p => p.CategoryName == "Passes");

            // The free welcome ticket bought becomes a recent purchase
            app.Do("back");
            Shown<CatalogViewModel>(c => c.Categories.Count > 0);
            app.Do("tap SubmitCategory Categories[0]");
            Shown<ProductsViewModel>(p => p.Products.Count == 3);
            app.Do("tap Products[2].AddToCart");
            // The welcome ticket costs 0, so the cart total is 0. Buy then completes without
            // payment and empties the cart.
            AssertCart(0, "Welcome ticket: Full fare ×1");
            app.Do("tap Buy");
            Shown<PurchaseCompletedViewModel>(p => true);
            app.Do("tap ShowCart");
            AssertCart(0);
            app.Do("tap AddNew");
            // The bought welcome ticket is now offered as the one recent purchase on the
            // catalogue.
            var recent = Shown<CatalogViewModel>(c => c.LastPurchases.Count > 0).LastPurchases.Single();
            Assert.Equal("Welcome ticket", recent.ProductInfo.Product.Name);

            app.Do("tap LastPurchases[0].AddToCart");
            // Adding from the recent purchase puts it back at full fare. Leaving for the catalogue
            // and coming back keeps it in the cart.
            AssertCart(0, "Welcome ticket: Full fare ×1");
            app.Do("tap AddNew");
            Shown<CatalogViewModel>(c => c.Categories.Count > 0);
            app.Do("tap ShowCart");
            AssertCart(0, "Welcome ticket: Full fare ×1");
        }

        [Fact]
        public async Task PickProducts_FromTheListAndFromTheDetailOfEachFare()
        {
            await using var app = Catalogue();
            app.Do("tap Categories[0].SubmitCategory");
            var products = Shown<ProductsViewModel>(p => p.CategoryName != null);
            Assert.Equal("Tickets", products.CategoryName);
            // Invariant formatting prints the prices with a dot, whatever the machine's culture.
            Assert.Equal(new[] { "Single ticket 1.65", "Book of 10 14.3", "Welcome ticket 0" },
                products.Products.Select(p => FormattableString.Invariant($"{p.Product.Name} {p.Price}")));

            app.Do("tap Products[0].AddToCart");
            AssertCart(1.65, "Single ticket: Full fare ×1");
            app.Do("tap AddNew", "tap Categories[0].SubmitCategory");
            Shown<ProductsViewModel>(p => p.Products.Count == 3);
            app.Do("tap AddToCart Products[0]");
            // Adding the same product again raises its quantity to 2 rather than adding a line: 2
            // × 1.65 = 3.3.
            AssertCart(3.3, "Single ticket: Full fare ×2");

            app.Do("tap AddNew", "tap Categories[0].SubmitCategory");
            Shown<ProductsViewModel>(p => p.Products.Count == 3);
            app.Do("tap ShowDetail Products[1]");
            var detail = Shown<ProductDetailViewModel>(d => d.Profiles.Count == 2);
            Assert.IsType<ProductDetailActivity>(AppHost.TopView);
            Assert.Equal("Book of 10", detail.Product.Name);
            // The detail starts with one full fare and no reduced fare.
            Assert.Equal(new[] { 1, 0 }, detail.Profiles.Select(p => p.Quantity));

            // Nothing chosen: nothing added
            app.Do("tap Profiles[0].Decrease", "tap Profiles[0].Decrease", "tap AddToCart");
            Assert.Same(detail, AppHost.ViewModel);

            app.Do("tap Profiles[1].Increase", "tap Profiles[1].Increase", "tap AddToCart");
            // The total 17.6 is 3.3 for the single tickets plus 2 × 7.15, the reduced fare of the
            // book of 10.
            AssertCart(17.6, "Single ticket: Full fare ×2", "Book of 10: Reduced fare ×2");
        }

        [Fact]
        public async Task AddToCart_CustomerWithoutFare_TakesTheProductsDefaultFare()
        {
            await using var app = new AppHost();
            app.Activate();
            var ann = new Remote.Customer { Username = "ann", Mail = "ann@example.com", Password = "secret12" };
            app.Server.State.Locked(() => app.Server.State.SignUp(AppSettings.Uuid, ann));
            // The customer is left with no fare profiles, so adding a product has to fall back on
            // the product's default fare, full fare at 1.65.
            ann.Profiles = new Remote.Profile[0];
            app.Do("tap LogIn", "set Username ann", "set Password secret12", "tap LogIn");
            Shown<HomeViewModel>(_ => true);
            app.Do("tap ShowCatalog", "tap Categories[0].SubmitCategory");
            Shown<ProductsViewModel>(p => p.Products.Count == 3);
            app.Do("tap Products[0].AddToCart");
            AssertCart(1.65, "Single ticket: Full fare ×1");
        }

        [Fact]
        public async Task ManageCart_OtherFareIncreaseDeleteAddNewAndBuy()
        {
            await using var app = Catalogue();
            app.Do("tap Categories[0].SubmitCategory");
            Shown<ProductsViewModel>(p => p.Products.Count == 3);
            app.Do("tap Products[0].AddToCart");
            AssertCart(1.65, "Single ticket: Full fare ×1");
            app.Do("tap Entries[0].OtherFare");
            var profiles = Shown<ProfilesViewModel>(p => p.Profiles.Count == 2);
            Assert.IsType<ProfilesActivity>(AppHost.TopView);
            Assert.Equal(new[] { "Full fare", "Reduced fare" }, profiles.Profiles.Select(p => p.Name));

            // The cart, shown again as the sub-screen closes, may read the cart before the chosen fare is saved: open it afresh
            app.Do("tap SubmitProfile Profiles[1]", "menu Cart");
            AssertCart(2.47, "Single ticket: Full fare ×1", "Single ticket: Reduced fare ×1");
            app.Do("tap Entries[0].Profiles[0].Increase", "tap AddNew", "tap Categories[1].SubmitCategory");
            Shown<ProductsViewModel>(p => p.Products.Count == 2);
            app.Do("tap Products[0].AddToCart");
            // After one more full fare the single tickets make 4.12, and the day pass adds 5.5 for
            // 9.62.
            AssertCart(9.62, "Single ticket: Full fare ×2", "Single ticket: Reduced fare ×1", "Day pass: Full fare ×1");

            app.Do("tap Entries[1].Delete");
            // Entries are per product: entry 0 is the single ticket with its two fares and entry 1
            // the day pass, so deleting entry 1 leaves 4.12.
            AssertCart(4.12, "Single ticket: Full fare ×2", "Single ticket: Reduced fare ×1");

            app.Do("tap Buy");
            Shown<PaymentMeanViewModel>(p => true);
        }

        [Fact]
        public async Task Cart_TotalsRemovalAtZeroMaximumPerCustomerAndSaleWindow()
        {
            await using var app = Catalogue();
            app.Do("tap Categories[1].SubmitCategory");
            Shown<ProductsViewModel>(p => p.Products.Count == 2);
            app.Do("tap Products[1].AddToCart");
            AssertCart(66, "Monthly pass: Full fare ×1");
            app.Do("tap Entries[0].Profiles[0].Increase", "tap Entries[0].Profiles[0].Increase");
            // Two increases bring the monthly pass to ×3, at 3 × 66 = 198.
            AssertCart(198, "Monthly pass: Full fare ×3");

            // Above the product's maximum per customer: refused here, then by the server across fares
            app.Do("tap Buy");
            // The app refuses three of a product whose maximum per customer is 2.
            AssertDialog("You can buy at most 2 tickets of Monthly pass");
            app.Do("back", "tap Entries[0].Profiles[0].Decrease", "tap Entries[0].OtherFare");
            Shown<ProfilesViewModel>(p => p.Profiles.Count == 2);
            app.Do("tap SubmitProfile Profiles[1]");
            // Splitting into two full fares and one reduced fare, 2 × 66 + 33 = 165, passes the
            // app's check for each fare. The server still refuses because the fares together make
            // three.
            AssertCart(165, "Monthly pass: Full fare ×2", "Monthly pass: Reduced fare ×1");
            app.Do("tap Buy");
            AssertDialog("The maximum number of tickets for this product has been reached.");

            // Down to zero a fare leaves the cart, then the product
            app.Do("back", "tap Entries[0].Profiles[1].Decrease");
            // The reduced fare at zero leaves the cart, which goes back to 2 × 66 = 132.
            AssertCart(132, "Monthly pass: Full fare ×2");

            // Id 5 is the monthly pass in the server's catalogue data. Moving its start of sale to
            // tomorrow, and then its end of sale to yesterday, gives the two sale-window messages.
            var monthly = app.Server.State.Data.Catalog.SelectMany(c => c.Products).Single(p => p.Id == 5);
            var start = monthly.StartSellingDate;
            monthly.StartSellingDate = DateTime.UtcNow.AddDays(1);
            app.Do("tap Buy");
            AssertDialog("This product is not on sale yet.");
            monthly.StartSellingDate = start;
            monthly.StopSellingDate = DateTime.UtcNow.AddDays(-1);
            app.Do("back", "tap Buy");
            AssertDialog("This product can no longer be bought.");

            app.Do("back", "tap Entries[0].Profiles[0].Decrease", "tap Entries[0].Profiles[0].Decrease");
            // Two more decreases take full fare to zero, which removes the product. The empty cart
            // then totals 0 and Buy is disabled.
            AssertCart(0);
            Assert.False(((CartViewModel)AppHost.ViewModel).CanBuy);
        }
    }
}
