/*
 * Tests for the purchase flow, from the cart through the choice of payment to the screen that
 * shows the result. Each test skips sign-up, puts one product of the first category into the cart
 * and taps Buy. It then picks the card payment, a saved card or nothing at all for a free product.
 * The server state's PaymentAnswersPaid flag decides whether the card payment ends as paid.
 * Refused payments keep the cart, while completed ones put the ticket in the wallet and empty the
 * cart.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Droid.Activities.Sale;
using Xunit;
using static FenleVik.Tests.App.AppHost;

namespace FenleVik.Tests.App
{
    /// <summary>
    /// The class shares its collection with the other HOME-changing classes, so it never runs
    /// alongside them.
    /// </summary>
    [Collection("HOME")]
    public class PurchaseTests
    {
        /// <summary>The implicit account, product i of the first category into the cart, then Buy.</summary>
        private static void Buy(AppHost app, int product)
        {
            // Product index 2 of the first category is the free welcome ticket, and index 0 is a
            // paid single ticket.
            app.Activate();
            app.Do("tap Skip");
            Until(() => AppHost.ViewModel is HomeViewModel);
            app.Do("tap ShowCatalog", "tap SubmitCategory Categories[0]", $"tap AddToCart Products[{product}]", "tap Buy");
        }

        private static void AssertCompleted(PaymentStatus status, string title)
        {
            // The status is checked on the view model and the title on the activity, so both
            // layers must agree.
            Assert.Equal(status, Assert.IsType<PurchaseCompletedViewModel>(AppHost.ViewModel).Status);
            Assert.Equal(title, ((Activity)AppHost.TopView).Title);
        }

        /// <summary>The cart shown, once loaded.</summary>
        private static CartViewModel Cart()
        {
            var cart = Assert.IsType<CartViewModel>(AppHost.ViewModel);
            // The cart loads in the background, so its contents are read only after IsBusy drops.
            Until(() => !cart.IsBusy);
            return cart;
        }

        /// <summary>The wallet holds the bought ticket and the cart is empty.</summary>
        private static void AssertBought(AppHost app)
        {
            app.Do("tap ShowTickets");
            var wallet = Assert.IsType<TicketsViewModel>(AppHost.ViewModel).Wallet;
            // Tickets reach the wallet asynchronously, so the count is polled before it is checked
            // to be exactly one.
            Until(() => wallet.IdleTickets.Count > 0);
            Assert.Single(wallet.IdleTickets);
            app.Do("tap ShowCatalog", "tap ShowCart");
            Assert.True(Cart().IsCartEmpty);
        }

        [Fact]
        public async Task FreeOrder_IsDoneWithoutPayment()
        {
            await using var app = new AppHost();
            Buy(app, 2);
            AssertCompleted(PaymentStatus.Done, "Payment accepted");
            AssertBought(app);
        }

        [Fact]
        public async Task CardPayment_Unpaid_IsRefusedAndKeepsTheCart()
        {
            await using var app = new AppHost();
            Buy(app, 0);
            Assert.IsType<PaymentMeanViewModel>(AppHost.ViewModel);
            // The card choice opens the payment screen, printed as "[screen] PaymentActivity".
            // With PaymentAnswersPaid left false, the payment ends as refused.
            Assert.Contains("[screen] PaymentActivity", app.Do("tap Next Types[1]"));
            AssertCompleted(PaymentStatus.Refused, "Payment not completed");
            // Going back from the result keeps the refused result in view.
            app.Do("back");
            AssertCompleted(PaymentStatus.Refused, "Payment not completed");
            app.Do("tap ShowCart");
            // A refused payment leaves the product in the cart.
            Assert.Single(Cart().Entries);
        }

        [Fact]
        public async Task CardPayment_Paid_IsDone()
        {
            await using var app = new AppHost();
            app.Server.State.PaymentAnswersPaid = true;
            Buy(app, 0);
            app.Do("tap Next Types[1]");
            AssertCompleted(PaymentStatus.Done, "Payment accepted");
            AssertBought(app);

            // The session ends while the card is paid: the purchase is still shown done
            app.Do("tap AddNew", "tap SubmitCategory Categories[0]", "tap AddToCart Products[0]", "tap Buy");
            // The handler drops the token lifetime to zero once the payment screen appears, so the
            // session ends during the card payment. It is removed right after, so that later steps
            // get the normal lifetime.
            Action<object> expire = view => { if (view is PaymentActivity) app.Server.State.TokenLifetime = TimeSpan.Zero; };
            Device.Shown += expire;
            app.Do("tap Next Types[1]");
            Device.Shown -= expire;
            AssertCompleted(PaymentStatus.Done, "Payment accepted");
        }

        [Fact]
        public async Task SavedCard_Unpaid_IsRefused_ThenDeleted()
        {
            await using var app = new AppHost();
            app.Server.State.PaymentAnswersPaid = true;
            Buy(app, 0);
            // The first paid purchase stores the card on the account. The server is then switched
            // to unpaid, so the later saved-card payment is refused.
            app.Do("set SaveCard True", "tap Next Types[1]");
            Until(() => AppHost.ViewModel is PurchaseCompletedViewModel);
            app.Server.State.PaymentAnswersPaid = false;
            var seen = app.Do("tap ShowCart", "tap AddNew", "tap SubmitCategory Categories[0]", "tap AddToCart Products[0]", "tap Buy", "show");
            // The saved card shows as the brand, masked digits, two clear digits and an expiry of
            // month/year.
            Assert.Matches(@"#SavedCard_Information: VISA +\*+\d\d +\d+/\d{4}", seen);

            // A stored card date that does not read as MMyy: no saved card is offered
            string date = app.Account.Customer.CardDate;
            // A stored value with a slash does not read as MMyy, so no saved card is offered. The
            // real value is put back afterwards so the card returns.
            app.Account.Customer.CardDate = "12/27";
            app.Do("back", "tap Buy");
            var means = Assert.IsType<PaymentMeanViewModel>(AppHost.ViewModel);
            Until(() => !means.DoesSavedCardExist);
            Assert.False(means.DoesSavedCardExist);
            app.Account.Customer.CardDate = date;
            app.Do("back", "tap Buy");

            // Paying with the saved card while the server answers unpaid gives a toast and a
            // refused result.
            Assert.Contains("[toast] The payment is not complete.", app.Do("tap UseSavedCardForPurchase"));
            AssertCompleted(PaymentStatus.Refused, "Payment not completed");

            // Deleting the card needs the warning dialog to be confirmed; the deletion is then
            // awaited before Buy is reopened to check the card is gone.
            app.Do("tap ShowCart", "tap Buy", "tap ShowWarningDeleteCard", "press oui");
            means = Assert.IsType<PaymentMeanViewModel>(AppHost.ViewModel);
            Until(() => !means.DoesSavedCardExist);
            app.Do("back", "tap Buy");
            Assert.False(Assert.IsType<PaymentMeanViewModel>(AppHost.ViewModel).DoesSavedCardExist);
        }
    }
}
