/*
 * Runs the Android app against the server reached through app.Server, typing scripted lines and
 * waiting on screens with Shown. The tests check the orders list and invoice download, the profile
 * form's errors and save, and the legal pages' loaded and error layouts. Each test starts its own
 * AppHost and reaches the home screen through Activate and Skip.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using FenleVik.Api.Clients;
using FenleVik.Api.Extensions;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using Xunit;
using static FenleVik.Tests.App.AppHost;
using R = FenleVik.Client.Droid.Resource;

namespace FenleVik.Tests.App
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, and these tests all touch the HOME
    /// folder, where downloads land, and the static AppSettings.
    /// </summary>
    [Collection("HOME")]
    public class AccountPagesTests
    {
        /// <summary>Once the screen of T is ready, types the line.</summary>
        private static string Do<T>(AppHost app, string line, Func<T, bool> ready = null)
        {
            // Waiting first makes sure the typed line reaches T's screen rather than the one still
            // on display.
            Shown(ready);
            return app.Do(line);
        }

        /// <summary>Activates the phone and skips to the home screen (implicit account).</summary>
        private static void Home(AppHost app)
        {
            app.Activate();
            Do<SignUpAskViewModel>(app, "tap Skip");
            Shown<HomeViewModel>(_ => true);
        }

        /// <summary>
        /// Reads the view of the top activity on the device's thread and blocks on the result.
        /// </summary>
        private static ViewStates Visibility(int id) => Device.Invoke(() => Device.TopActivity.FindViewById<View>(id).Visibility).Result;

        [Fact]
        public async Task Orders_ListTheFreeOrder_AndDownloadItsInvoice()
        {
            await using var app = new AppHost();
            Home(app);
            app.Do("tap ShowCatalog");
            // Each wait names a count because the lists fill after the screen shows; Products[2]
            // needs at least three products.
            Do<CatalogViewModel>(app, "tap SubmitCategory Categories[0]", vm => vm.Categories.Count > 0);
            Do<ProductsViewModel>(app, "tap AddToCart Products[2]", vm => vm.Products.Count > 2);
            Do<CartViewModel>(app, "tap Buy", vm => vm.Entries.Count > 0);
            Do<PurchaseCompletedViewModel>(app, "tap ShowInvoices");

            var order = Shown<OrdersViewModel>(vm => vm.Orders.Count > 0).Orders.Single().Order;
            // The third product of the first category is expected to be the free Welcome ticket,
            // so the only order totals 0.0.
            Assert.Equal(("Welcome ticket", 0.0), (order.Products.Single().ProductName, order.TotalPrice));
            var seen = app.Do("tap Orders[0].DownloadInvoice");

            var downloads = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "sdcard", "Download");
            // The order id is padded to six digits, so order 42 gives "FenleVik - Invoice N000042
            // (*).pdf". The wildcard covers whatever is in the parentheses, and Single requires
            // exactly one match.
            var file = Directory.GetFiles(downloads, $"FenleVik - Invoice N{order.Id:000000} (*).pdf").Single();
            Assert.Contains("[download] " + file, seen);
            Assert.StartsWith("%PDF", System.IO.File.ReadAllText(file));
        }

        [Fact]
        public async Task MyProfile_ShowsEachError_ThenSavesAndRestartsTheSession()
        {
            await using var app = new AppHost();
            var http = new HttpClient();
            http.AcceptJson();
            var api = new FenleVikApi(app.Server.BaseUrl + "api/", http);
            // The client takes the device id first and the phone number second, while the server
            // keys codes by "msisdn/deviceId", hence the reversed lookup. The code is read from
            // the server's state because the SMS only goes to the console.
            await api.Customer.RequestOtp("other", "33699999999");
            var uuid = (await api.Customer.ValidateOtp("other", "33699999999", app.Server.State.Otps["33699999999/other"].Code)).Uuid;
            await api.Customer.SignUp(uuid, new FenleVik.Api.Models.Customer { Username = "bob", Mail = "taken@example.org", Password = "p" });
            Home(app);
            app.Do("menu My profile");
            Shown<MyProfileViewModel>(vm => vm.SignUpInfo.Phone != null && vm.Profiles.Count > 1);

            // The errors come in order. An empty first name comes first, then the malformed
            // ann@example, then, with a future birthdate, a general dialog. Only once the
            // birthdate is valid does the taken mail give its own error.
            Assert.Contains("[error] Please enter a valid first name.", app.Do("set SignUpInfo.FirstName ", "tap Save"));
            Assert.Contains("[error] This e-mail address is not valid.",
                app.Do("set SignUpInfo.FirstName Ann", "set SignUpInfo.LastName Lee", "set SignUpInfo.Mail ann@example", "tap Save"));
            Assert.Contains("[dialog] Error | Please check the information you entered.",
                app.Do("set SignUpInfo.Mail Taken@Example.org", "set SignUpInfo.Birthdate 2999-01-01", "tap Save", "press OK"));
            Assert.Contains("[error] This e-mail address cannot be used.", app.Do("set SignUpInfo.Birthdate 1990-01-01", "tap Save"));

            // Saving restarts the session through AppInitializationActivity and ends with a new
            // auth token, which is then used to read the saved customer back.
            var token = AppSettings.AuthToken;
            var seen = app.Do("set SignUpInfo.Mail Ann@Example.info", "tap ProfileChanged Profiles[1]", "tap Save");
            Assert.Contains("[screen] AppInitializationActivity", seen);
            Shown<HomeViewModel>(_ => true);
            Assert.NotEqual(token, AppSettings.AuthToken);
            var saved = await api.Customer.Get(AppSettings.AuthToken);
            Assert.Equal(("Ann", "ann@example.info", 2), (saved.FirstName, saved.Mail, saved.Profiles.Single().Id));
            var local = await Mvx.Resolve<ICustomerService>().GetCustomer(localOnly: true);
            Assert.Equal(2, local.Profiles.Single().Id);
        }

        [Fact]
        public async Task DisclaimerAndTermsOfSale_LoadTheirPages_OrShowTheErrorLayout()
        {
            await using var app = new AppHost();
            // Points the terms of sale at a page name the server is not expected to serve, so that
            // screen should end on its error layout. The disclaimer keeps its own page, which is
            // fetched from BaseUrl.
            app.Server.State.Data.Parameters.TermsOfSaleUrl = "pages/none";
            Home(app);

            app.Do("menu Legal notice");
            // The test waits for the loading layout to go before it checks which of the web view
            // and the error layout is visible. The two legal screens use different view ids for
            // the same parts.
            Shown<DisclaimerViewModel>(_ => Device.TopActivity.FindViewById<View>(R.Id.DisclaimerMainLayout_Loading).Visibility == ViewStates.Gone);
            Assert.Equal(app.Server.BaseUrl + "pages/disclaimer", Device.Invoke(() => Device.TopActivity.FindViewById<Android.Webkit.WebView>(R.Id.DisclaimerContentWeb).Url).Result);
            Assert.Equal((ViewStates.Visible, ViewStates.Gone), (Visibility(R.Id.DisclaimerContentWeb), Visibility(R.Id.DisclaimerMainLayout_Error)));

            app.Do("back");
            Shown<HomeViewModel>(_ => true);
            app.Do("menu My profile");
            Do<MyProfileViewModel>(app, "tap ShowTermsOfSale");
            Shown<TermsOfSaleViewModel>(_ => Device.TopActivity.FindViewById<View>(R.Id.layout_loading).Visibility == ViewStates.Gone);
            Assert.Equal((ViewStates.Gone, ViewStates.Visible), (Visibility(R.Id.webview), Visibility(R.Id.layout_error)));
        }
    }
}
