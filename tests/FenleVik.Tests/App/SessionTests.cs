/*
 * Tests for a started session: loading the catalogue at launch, the main menu, expired tokens and
 * logging out. Each test gets a session from Session(), which activates the phone and skips
 * sign-up to land on the home screen. The tests then restart the app with Launch or change the
 * server's token lifetime, the API address or AppSettings to steer which way the start-up goes.
 * Event listeners are read by reflection to check that pages unhook from the services.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities;
using FenleVik.Core.Helpers;
using MvvmCross.Platform;
using Plugin.Connectivity;
using Xunit;
using static FenleVik.Tests.App.AppHost;

namespace FenleVik.Tests.App
{
    [Collection("HOME")]
    public class SessionTests
    {
        /// <summary>Types the lines, then waits for a view with a T view model.</summary>
        private static T Shown<T>(AppHost app, params string[] lines)
        {
            app.Do(lines);
            Until(() => AppHost.ViewModel is T);
            return Assert.IsType<T>(AppHost.ViewModel);
        }

        private static AppHost Session()
        {
            var app = new AppHost();
            app.Activate();
            Shown<HomeViewModel>(app, "tap Skip");
            return app;
        }

        [Fact]
        public async Task StartSession_FetchesTheCatalogueThenHome_OrSaysThereIsNone()
        {
            await using var app = Session();
            // The catalogue service gets its categories from the server, which offers two.
            Assert.Equal(2, (await Mvx.Resolve<IOfferService>().GetCategories()).Count());

            // A restart with the catalogue cached and the server reachable lands on home again.
            app.Launch();
            Shown<HomeViewModel>(app);

            // With the cache flag cleared and the API pointed at port 1, where nothing answers,
            // the start-up cannot load the catalogue. It shows a dialog and stays on the
            // initialization screen.
            AppSettings.IsCatalogCached = false;
            Environment.SetEnvironmentVariable("FENLEVIK_API", "http://127.0.0.1:1/api/");
            app.Launch();
            Until(() => Device.Dialog != null);
            Assert.Equal("The ticket catalogue could not be loaded.", Device.Dialog?.Message);
            Assert.IsType<AppInitializationViewModel>(AppHost.ViewModel);
        }

        [Fact]
        public async Task MainMenu_ShowsTheCustomerAndOpensEachPage()
        {
            await using var app = Session();
            // The menu header is filled in once the customer loads: the fare profile, then an
            // empty cart count.
            Until(() => Device.Texts().Contains("nav_header_profile: Full fare"));
            Assert.Contains("nav_header_cart: 0 items in the cart", Device.Texts());

            Shown<TicketsViewModel>(app, "menu My tickets");
            // The menu marks the tickets page as position 1 and home as position 0.
            Assert.Equal(1, ((MainActivity)Device.TopActivity).MenuPosition);
            Shown<CatalogViewModel>(app, "menu Buy tickets");
            Shown<CartViewModel>(app, "menu Cart");
            Shown<MyProfileViewModel>(app, "menu My profile");
            Shown<OrdersViewModel>(app, "menu My orders");
            Shown<DisclaimerViewModel>(app, "menu Legal notice");
            // Back from the legal notice returns to the page opened before it.
            Shown<OrdersViewModel>(app, "back");
            Shown<HomeViewModel>(app, "menu Home");
            Assert.Equal(0, ((MainActivity)Device.TopActivity).MenuPosition);

            Shown<TicketsViewModel>(app, "tap ShowMyTickets");
            Shown<HomeViewModel>(app, "menu Home");
            Shown<CatalogViewModel>(app, "tap ShowCatalog");

            // The pages left and the main screen shown again keep no handler on the services
            var main = ((MainActivity)Device.TopActivity).ViewModel;
            // After all this navigation, the main view model should be the only MainViewModel on
            // the cart and ticket events. More than one would mean the pages left behind had not
            // unhooked.
            Assert.Equal(new object[] { main }, Listeners(Mvx.Resolve<ISaleService>(), "CartUpdated").OfType<MainViewModel>());
            Assert.Equal(new object[] { main }, Listeners(Mvx.Resolve<ITimedUpdateService>(), "TicketsUpdated").OfType<MainViewModel>());
            // Only a tickets view model and a catalog view model, in that order, stay on the
            // connectivity event.
            Assert.Equal(new[] { typeof(TicketsViewModel), typeof(CatalogViewModel) }, Listeners(CrossConnectivity.Current, "ConnectivityChanged").Select(l => l.GetType()));
        }

        [Fact]
        public async Task AccessDenied_LogsInAgainWithTheKeptPassword_OrOpensLogIn()
        {
            await using var app = Session();
            // A zero lifetime makes the token expire at once, so the restart shows "Session
            // expired". The lifetime is set back before OK, so the log-in again with the kept
            // password succeeds.
            app.Server.State.TokenLifetime = TimeSpan.Zero;
            app.Launch();
            Until(() => Device.Dialog != null);
            Assert.Equal("Session expired", Device.Dialog?.Title);
            app.Server.State.TokenLifetime = TimeSpan.FromDays(1);
            Shown<HomeViewModel>(app, "press OK");

            app.Server.State.TokenLifetime = TimeSpan.Zero;
            // With no password kept, OK opens the log-in screen with the username filled in.
            AppSettings.Password = null;
            app.Launch();
            Until(() => Device.Dialog != null);
            Assert.Equal(AppSettings.Username, Shown<LogInViewModel>(app, "press OK").Username);
        }

        [Fact]
        public async Task LogOut_SoftKeepsTheUsername_HardGoesBackToActivation()
        {
            await using var app = Session();
            string username = AppSettings.Username;
            // Answering No at the log-out prompt goes back to home with the session intact.
            Shown<LogoutViewModel>(app, "menu Log out");
            Shown<HomeViewModel>(app, "press No");

            Shown<LogoutViewModel>(app, "menu Log out");
            // This log-out clears the token but keeps the username for the log-in screen.
            Assert.Equal(username, Shown<LogInViewModel>(app, "press Log out").Username);
            Assert.Null(AppSettings.AuthToken);

            // Logging out from the log-in screen goes back to phone activation, and a restart
            // stays there.
            Shown<PhoneActivationViewModel>(app, "tap LogOut");
            app.Launch();
            Shown<PhoneActivationViewModel>(app);
        }
    }
}
