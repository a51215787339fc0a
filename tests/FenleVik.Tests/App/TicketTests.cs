/*
 * Drives the phone app through whole ticket scenarios against an in-process server: buying the
 * free Welcome ticket, validating it online and offline, showing details and a signed QR code, and
 * periodic syncs. Each test builds an AppHost and calls BuyWelcome, which walks the catalogue by
 * tapping. The server state in app.Server.State is then edited, under its lock where the tests
 * take one, to provoke refusals or changes. Waits use SpinWait.SpinUntil with a timeout inside
 * Assert.True, so a condition that never comes true fails the test instead of hanging. AppSettings
 * is static and shared, which is why the class joins the non-parallel "HOME" collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Droid;
using FenleVik.Core.Helpers;
using FenleVik.Data.Tickets;
using FenleVik.Server;
using MvvmCross.Platform;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using Remote = FenleVik.Api.Models;

namespace FenleVik.Tests.App
{
    [Collection("HOME")]
    public class TicketTests
    {
        /// <summary>The wallet once loaded and, if given, showing what is expected.</summary>
        private static TicketsViewModel Wallet(Func<TicketsViewModel, bool> shows = null)
        {
            // The loop polls for up to 20 seconds until the top view model is a TicketsViewModel
            // that has finished loading and satisfies the optional condition; on timeout SpinUntil
            // returns false and the assertion fails.
            Assert.True(SpinWait.SpinUntil(() => AppHost.ViewModel is TicketsViewModel t && !t.IsLoading && (shows == null || shows(t)), 20000));
            return (TicketsViewModel)AppHost.ViewModel;
        }

        /// <summary>
        /// Waits until the wallet lists exactly one used ticket. Every scenario here validates a
        /// single ticket.
        /// </summary>
        private static TicketsViewModel Used() => Wallet(t => t.Wallet.UsedTickets.Count == 1);

        /// <summary>A new user's free Welcome ticket (product 3), bought from the catalogue; the wallet is shown.</summary>
        private static void BuyWelcome(AppHost app)
        {
            app.Activate();
            // Runs one scripted step, then waits up to 30 seconds for the view model it should
            // lead to. The step text is the failure message, so a stuck step is named.
            void Then(string line, Func<object, bool> shown)
            {
                app.Do(line);
                Assert.True(SpinWait.SpinUntil(() => shown(AppHost.ViewModel), 30000), line);
            }
            Then("tap Skip", vm => vm is HomeViewModel);
            // The catalogue is expected to show two categories, and the first category three
            // products; the third product, at index 2, is the one added to the cart.
            Then("tap ShowCatalog", vm => vm is CatalogViewModel c && c.Categories.Count == 2);
            Then("tap Categories[0].SubmitCategory", vm => vm is ProductsViewModel p && p.Products.Count == 3);
            Then("tap AddToCart Products[2]", vm => vm is CartViewModel c && c.CanBuy);
            Then("tap Buy", vm => vm is PurchaseCompletedViewModel);
            // The purchase is only finished once the loaded wallet holds exactly one idle ticket.
            Then("tap ShowTickets", vm => vm is TicketsViewModel t && !t.IsLoading && t.Wallet.IdleTickets.Count == 1);
        }

        /// <summary>
        /// Single throws unless the test account holds exactly one ticket, the Welcome ticket
        /// bought earlier.
        /// </summary>
        private static Remote.Ticket ServerTicket(AppHost app) => app.Account.Tickets.Single();

        /// <summary>Taps without waiting for the phone to be idle (the details screen's timers never let it be), then waits for the condition.</summary>
        private static void TapUntil(string line, Func<bool> until)
        {
            FenleVik.Phone.Program.Do(line);
            Assert.True(SpinWait.SpinUntil(until, 15000), line);
        }

        private static TicketDetailsViewModel ShowDetails()
        {
            // Waits until both the QR code and info view models are filled, so callers can read
            // them right away.
            TapUntil("tap Wallet.UsedTickets[0].ShowDetails", () => AppHost.ViewModel is TicketDetailsViewModel d && d.QrcodeViewModel != null && d.InfoViewModel.Ticket != null);
            return (TicketDetailsViewModel)AppHost.ViewModel;
        }

        [Fact]
        public async Task MyTickets_FromTheServer_LocalWhileOffline_PendingValidationsSentFirst()
        {
            await using var app = new AppHost();
            BuyWelcome(app);
            Assert.Equal("Welcome ticket", Assert.Single(Wallet().Wallet.IdleTickets).ProductInfo.Product.Name);

            // Stopping the server forces the validation below to be recorded only on the phone.
            await app.Server.App.StopAsync();
            app.Do("tap Wallet.IdleTickets[0].Validate", "tap Next", "tap Validate");
            Assert.Equal(TicketStatus.RecentlyUsed, Assert.Single(Used().Wallet.UsedTickets).Status);
            // The pending flag shows that the offline validation still has to be sent.
            Assert.True(AppSettings.IsValidationsSyncNeeded);

            // A new server on the same URL with the same State object keeps the account and its
            // ticket, so the phone can reconnect to the same data.
            await using var again = ServerHost.Build(new[] { "--urls", app.Server.BaseUrl, "--Logging:LogLevel:Default=Warning" }, app.Server.State);
            await again.StartAsync();
            app.Do("tap ShowHome", "tap ShowMyTickets");
            // After the wallet reloads, it is expected to show the ticket as used and no idle
            // tickets, which means the server's copy now carries the validation.
            Assert.Empty(Used().Wallet.IdleTickets);
            Assert.Equal(1, ServerTicket(app).Validations.Single().TokenNumber);
            Assert.False(AppSettings.IsValidationsSyncNeeded);
        }

        [Fact]
        public async Task Validate_OfflineLongerThanAllowed_OneNoConnectionDialog()
        {
            await using var app = new AppHost();
            BuyWelcome(app);
            await app.Server.App.StopAsync();
            // Moving the last sync two days back, with the server down, makes the offline period
            // longer than validation allows.
            AppSettings.LastDateTimeSync = DateTime.UtcNow.AddDays(-2);

            string shown = app.Do("tap Wallet.IdleTickets[0].Validate");
            Assert.IsType<ValidateTicketCountViewModel>(AppHost.ViewModel);
            // app.Do returns the output text; exactly one line of it must be the no-connection
            // dialog, so the dialog is not raised twice.
            Assert.Single(shown.Split('\n'), l => l.StartsWith("[dialog] No connection"));
        }

        [Fact]
        public async Task Validate_ChosenTokens_RecordedByTheServer_TicketInUse()
        {
            await using var app = new AppHost();
            // The ticket kind of product 3 is changed before buying, so the bought ticket is a
            // token ticket with 3 tokens.
            var kind = app.Server.State.Data.TicketKinds.Single(k => k.ProductId == 3).Ticket;
            kind.Type = Remote.Ticket.TicketType.TokenTicket;
            kind.TokenCount = 3;
            BuyWelcome(app);

            app.Do("tap Wallet.IdleTickets[0].Validate", "tap Increase", "tap Increase", "tap Increase");
            var count = (ValidateTicketCountViewModel)AppHost.ViewModel;
            // Three increases reach the token count, and CanAdd then turns false, so the count
            // cannot exceed the tokens the ticket holds.
            Assert.Equal((3, false), (count.Count, count.CanAdd));
            app.Do("tap Decrease", "tap Next");
            Assert.Contains("2 tickets will be validated", app.Do("show"));
            app.Do("tap Validate");

            var used = Assert.Single(Used().Wallet.UsedTickets);
            // Validating 2 of 3 tokens leaves 1 on the phone's copy.
            Assert.Equal((TicketStatus.RecentlyUsed, 1), (used.Status, used.Ticket.TokenCount));
            Assert.InRange(used.RemainingTime, TimeSpan.FromMinutes(89), TimeSpan.FromMinutes(90));
            // The server records one validation numbered 2 (the tokens used) and 1 remaining
            // token, matching the phone.
            Assert.Equal((2, 1), (ServerTicket(app).Validations.Single().TokenNumber, ServerTicket(app).TokenCount.Value));
        }

        [Fact]
        public async Task Validate_Refusals_ShowTheirMessages()
        {
            await using var app = new AppHost();
            BuyWelcome(app);
            string Refused(Action<Remote.Ticket> change, bool alsoOnThePhone = true)
            {
                // Each change to the server's ticket is made while holding the lock on
                // app.Server.State.
                lock (app.Server.State)
                    change(ServerTicket(app));
                // RetryLoading reloads the wallet so the phone sees the changed ticket. The expiry
                // case skips it, so the phone still thinks the ticket is valid and the refusal has
                // to come from the server.
                if (alsoOnThePhone)
                    app.Do("tap RetryLoading");
                app.Do("tap Wallet.IdleTickets[0].Validate", "tap Next", "tap Validate");
                // Waits up to 10 seconds for an "Error" dialog; if none appears, the message read
                // below is null and the caller's Equal fails.
                SpinWait.SpinUntil(() => Device.Dialog?.Title == "Error", 10000);
                string message = Device.Dialog?.Message;
                app.Do("press OK");
                // Waits for the wallet again, so the next case starts from the same screen.
                Wallet();
                return message;
            }

            // The original expiry is kept so the second case can restore it while moving the
            // starting date into the future.
            var expiry = ServerTicket(app).ExpirationDate;
            Assert.Equal("This ticket has expired.", Refused(t => t.ExpirationDate = DateTime.UtcNow.AddMinutes(-1), false));
            Assert.Equal("This ticket cannot be validated before its starting date.", Refused(t => (t.ExpirationDate, t.StartingDate) = (expiry, DateTime.UtcNow.AddHours(1))));
            // A token ticket with zero tokens left, and a starting date already past, is refused
            // as already validated.
            Assert.Equal("This ticket has already been validated.", Refused(t => (t.StartingDate, t.Type, t.TokenCount) = (DateTime.UtcNow.AddDays(-1), Remote.Ticket.TicketType.TokenTicket, 0)));

            var start = DateTime.UtcNow.AddMinutes(-2);
            lock (app.Server.State)
            {
                var t = ServerTicket(app);
                t.Type = Remote.Ticket.TicketType.TimeTicket;
                t.EndingDate = start.AddMinutes(90);
                // The ticket becomes a time ticket validated two minutes ago, with four server
                // validations one second apart; only the first uses a token.
                t.Validations = new[] { 1, 0, 0, 0 }.Select((n, i) => new Remote.Validation { TokenNumber = n, DeviceValidationDate = start.AddSeconds(i) }).ToList();
            }
            app.Do("tap RetryLoading");
            ShowDetails();
            // Revalidating from the details screen is expected to raise a dialog titled "FenleVik"
            // rather than "Error".
            TapUntil("tap InfoViewModel.Revalidate", () => Device.Dialog?.Title == "FenleVik");
            Assert.Equal("The validation of this ticket was refused.", Device.Dialog.Message);
            // The refused revalidation adds nothing: the server still holds exactly the four
            // validations set above.
            Assert.Equal(4, ServerTicket(app).Validations.Count());
            // Program.Do is used here because the details screen's timers keep the phone from
            // going idle.
            FenleVik.Phone.Program.Do("press OK");
            FenleVik.Phone.Program.Do("back");
        }

        [Fact]
        public async Task TicketDetails_RemainingTime_AndSignedQrCodeDrawn()
        {
            await using var app = new AppHost();
            BuyWelcome(app);
            app.Do("tap Wallet.IdleTickets[0].Validate", "tap Next", "tap Validate");
            var details = ShowDetails();
            var info = details.InfoViewModel;
            Assert.Equal(("Welcome ticket", "Full fare"), (info.ProductInfo.Product.Name, info.ProductInfo.Profile.Name));
            Assert.InRange(info.RemainingTime, TimeSpan.FromMinutes(89), TimeSpan.FromMinutes(90));
            // Just after validation, the progress is expected to be near the top of its range.
            Assert.InRange(info.Progress, 980, 1000);

            string content = details.QrcodeViewModel.QrCodeContent;
            var fields = content.Split(';');
            var server = ServerTicket(app);
            // The validation date is formatted with milliseconds and a Z suffix, the same way the
            // QR content writes it.
            string validated = server.Validations.Single().DeviceValidationDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            // The first eight ';' fields are expected to be: the server ticket id, "3", "1", the
            // customer's public key, the server signature, the validation date twice, and "1".
            Assert.Equal(new[] { server.Id.ToString(), "3", "1", app.Account.Customer.PublicKey, server.Sign, validated, validated, "1" }, fields.Take(8));
            using (var key = ECDsa.Create())
            {
                key.ImportFromPem(app.Account.Customer.PublicKey);
                // Field 9 holds a base64 DER ECDSA signature. It must verify with SHA-256 and the
                // customer's public key over all the text before the last ';'.
                Assert.True(key.VerifyData(Encoding.UTF8.GetBytes(content.Substring(0, content.LastIndexOf(';'))), Convert.FromBase64String(fields[9]),
                    HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));
            }
            string Drawn()
            {
                var bitmap = Device.Invoke(() => Device.TopActivity.FindViewById<ImageView>(Resource.Id.imageView1).Bitmap).Result;
                // Reads the ImageView bitmap on the UI thread and uses the low byte of each pixel
                // as a Gray8 luminance. This is enough to decode black-and-white QR modules; Text
                // is null when nothing decodes.
                var source = new RGBLuminanceSource(bitmap.Pixels.Select(p => (byte)(p & 0xFF)).ToArray(), bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.Gray8);
                return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)))?.Text;
            }
            // Waits up to 15 seconds until a bitmap exists and decodes to exactly the view model's
            // QR content.
            Assert.True(SpinWait.SpinUntil(() => Device.Invoke(() => Device.TopActivity.FindViewById<ImageView>(Resource.Id.imageView1).Bitmap != null).Result
                && Drawn() == details.QrcodeViewModel.QrCodeContent, 15000));

            // Waits until the QR view model holds a different ticket object than the details view
            // model.
            Assert.True(SpinWait.SpinUntil(() => details.Ticket != details.QrcodeViewModel.Ticket, 5000));
            // Gives the date of the second server validation, formatted like the QR field, or null
            // while there is only one.
            string Connection() => ServerTicket(app).Validations.Skip(1).SingleOrDefault()?.DeviceValidationDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            // Revalidating should add a second server validation; field 6 of the QR content must
            // then carry its date, and the drawn bitmap must match the new content.
            TapUntil("tap InfoViewModel.Revalidate", () => Connection() != null && details.QrcodeViewModel.QrCodeContent.Split(';')[6] == Connection() && Drawn() == details.QrcodeViewModel.QrCodeContent);
            // The revalidation is recorded as a validation that uses no token.
            Assert.Equal(new[] { 1, 0 }, ServerTicket(app).Validations.Select(v => v.TokenNumber));
            FenleVik.Phone.Program.Do("back");
        }

        [Fact]
        public async Task TicketGoneFromTheDevice_DetailsKeepShowingIt_WalletWithoutItsProductShowsTheError()
        {
            await using var app = new AppHost();
            BuyWelcome(app);
            app.Do("tap Wallet.IdleTickets[0].Validate", "tap Next", "tap Validate");
            var details = ShowDetails();
            lock (app.Server.State)
                ServerTicket(app).Id += 1000;
            // Forces a sync now instead of waiting for the timer.
            await Mvx.Resolve<ITimedUpdateService>().ForceAsync();
            var remaining = details.InfoViewModel.RemainingTime;
            // The details screen keeps counting down after the sync, so it still shows the ticket.
            Assert.True(SpinWait.SpinUntil(() => details.InfoViewModel.RemainingTime < remaining, 5000));
            FenleVik.Phone.Program.Do("back");
            Wallet();

            // The catalogue no longer holds the ticket's product
            app.Server.State.Data.Catalog[0].Products = app.Server.State.Data.Catalog[0].Products.Where(p => p.Id != 3).ToList();
            // The modification date is moved forward together with the catalogue change.
            app.Server.State.Data.LastModificationDate = DateTime.UtcNow;
            await Mvx.Resolve<ITimedUpdateService>().ForceAsync();
            app.Do("tap ShowHome", "tap ShowMyTickets");
            // The wallet cannot resolve the ticket's product, so it is expected to show a loading
            // error rather than a crash line in the output.
            Assert.True(Wallet().IsLoadingError);
            Assert.DoesNotContain("[crash]", app.Output);
        }

        [Fact]
        public async Task TicketLife_ValidatedTicket_InUse_ThenUsedUp_ThenRemoved()
        {
            await using var app = new AppHost();
            // The retention time is shortened, so the used ticket leaves the wallet once the clock
            // is moved two days ahead.
            app.Server.State.Data.Parameters.TicketRetentionTime = 1;
            BuyWelcome(app);
            app.Do("tap Wallet.IdleTickets[0].Validate", "tap Next", "tap Validate");
            var used = Assert.Single(Used().Wallet.UsedTickets);
            string At(int minutes)
            {
                // Shifts the app's clock by the given minutes (in milliseconds), waits 1.5 seconds
                // for the screens to refresh, and returns the screen dump.
                AppSettings.DateTimeDelta = minutes * 60000;
                Thread.Sleep(1500);
                return app.Do("show");
            }

            Assert.Equal(TicketStatus.RecentlyUsed, used.Status);
            // Two minutes after validation, the ticket moves from RecentlyUsed to Used, and the
            // out-of-date label is not shown.
            Assert.DoesNotContain("tv_ticket_detail_outofdate", At(2));
            Assert.Equal(TicketStatus.Used, used.Status);
            Assert.InRange(used.RemainingTime, TimeSpan.FromMinutes(87), TimeSpan.FromMinutes(88));
            // 91 minutes in, past a 90-minute use period, the out-of-date label appears with its
            // text.
            Assert.Contains("#tv_ticket_detail_outofdate: Use period over", At(91));
            Assert.Equal((TicketStatus.OutOfDate, true), (used.Status, used.IsTicketOutOfDate));
            // Two days ahead, beyond the retention time, the status becomes RetentionTimeExpired
            // and the ticket is removed from the wallet.
            At(2 * 24 * 60);
            Assert.Equal(TicketStatus.RetentionTimeExpired, used.Status);
            Assert.Empty(Wallet().Wallet.UsedTickets);
            // Resets the clock offset so later tests run on real time.
            AppSettings.DateTimeDelta = 0;
        }

        [Fact]
        public async Task PeriodicSync_RefreshesTicketsCartCatalogueAndClock_ForTheScreensThatListen()
        {
            await using var app = new AppHost();
            BuyWelcome(app);
            var wallet = Wallet();
            var timed = Mvx.Resolve<ITimedUpdateService>();
            // Opening the validation screen takes the wallet off the screen before the sync.
            app.Do("tap Wallet.IdleTickets[0].Validate");
            lock (app.Server.State)
                ServerTicket(app).Validations = new[] { new Remote.Validation { TokenNumber = 1, DeviceValidationDate = DateTime.UtcNow } };
            app.Server.State.Data.Catalog[0].Products.Single(p => p.Id == 3).Name = "Welcome journey";
            app.Server.State.Data.LastModificationDate = DateTime.UtcNow;
            AppSettings.DateTimeDelta = 3600000;
            // The server's validation, renamed product, one-hour clock offset and removed cart are
            // all expected to be picked up by a single forced sync.
            app.Account.Cart = null;

            await timed.ForceAsync();
            Assert.NotNull(app.Account.Cart);
            Assert.Equal("Welcome journey", (await Mvx.Resolve<IOfferService>().GetProduct(3)).Name);
            // The sync brings the clock offset back to within one second of zero.
            Assert.InRange(AppSettings.DateTimeDelta, -1000, 1000);
            // While the validation screen is on top, the earlier wallet view model does not
            // receive the used ticket within 2 seconds.
            Assert.False(SpinWait.SpinUntil(() => wallet.Wallet.UsedTickets.Count == 1, 2000));

            app.Do("back");
            // Back on the wallet, the server's validation shows as one used ticket.
            wallet = Used();
            lock (app.Server.State)
                ServerTicket(app).Validations = new List<Remote.Validation>();
            await timed.ForceAsync();
            // Once the server has no validations, the next sync turns the ticket back into an idle
            // one.
            Assert.True(SpinWait.SpinUntil(() => wallet.Wallet.IdleTickets.Count == 1 && wallet.Wallet.UsedTickets.Count == 0, 10000));
        }
    }
}
