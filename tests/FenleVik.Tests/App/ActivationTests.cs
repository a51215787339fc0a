/*
 * Tests for the first run of the app: asking for an SMS code, choosing a country, typing the code
 * and the sign-up choice that follows. Each test starts on the activation screen of a fresh
 * AppHost and reads the codes and their send counts from the server's Otps map, whose keys begin
 * with the full number and a slash.
 */
using System.Linq;
using System.Threading.Tasks;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using Plugin.Connectivity;
using Xunit;

namespace FenleVik.Tests.App
{
    /// <summary>The first-run jobs: request a code, choose the country, confirm the code, the sign-up choice.</summary>
    [Collection("HOME")]
    public class ActivationTests
    {
        [Fact]
        public async Task RequestCode_NeedsAValidNumberAndSendsTheSms()
        {
            await using var app = new AppHost();
            // A four-digit number does not pass the check, so "show" prints CanNext as False.
            Assert.Contains("CanNext = False", app.Do("set PhoneNumber 6123", "show"));
            app.Do("set PhoneNumber 612345678", "tap Next");
            Assert.IsType<CodeVerificationViewModel>(AppHost.ViewModel);
            // The default country adds 33 before the number, so the server's key begins with
            // "33612345678/".
            var otp = Assert.Single(app.Server.State.Otps, o => o.Key.StartsWith("33612345678/")).Value;
            string first = otp.Code;

            // Asking again reuses the same entry: its send count goes to 2 and its code changes.
            app.Do("tap RequestCode");
            Assert.Equal(2, otp.Sent);
            Assert.NotEqual(first, otp.Code);
        }

        [Fact]
        public async Task ChooseCountry_ReturnsTheCountryWhoseRulesTheNumberFollows()
        {
            await using var app = new AppHost();
            app.Do("tap SelectPhoneCodes", "set SearchQuery bel");
            Assert.Equal("Belgique", Assert.Single(((PhoneCodesViewModel)AppHost.ViewModel).Countries).Name);

            app.Do("tap SelectCountry Countries[0]");
            // Once a country is chosen, the country list no longer listens for connectivity
            // changes.
            Assert.DoesNotContain(AppHost.Listeners(CrossConnectivity.Current, "ConnectivityChanged"), l => l is PhoneCodesViewModel);
            var activation = Assert.IsType<PhoneActivationViewModel>(AppHost.ViewModel);
            Assert.Equal("+32", activation.Country.PhoneCode);
            app.Do("set PhoneNumber 41234567");
            Assert.True(activation.CanNext);
            app.Do("tap Next");
            // The key now begins with 32, the Belgian code, in place of the default 33.
            Assert.Contains(app.Server.State.Otps.Keys, k => k.StartsWith("3241234567/"));
        }

        [Fact]
        public async Task ConfirmCode_RightCodeOpensTheSignUpChoice()
        {
            await using var app = new AppHost();
            app.Activate();
            Assert.IsType<SignUpAskViewModel>(AppHost.ViewModel);
            Assert.True(AppSettings.IsPhoneChecked);
            Assert.Equal("+33612345678", AppSettings.PhoneNumber);
        }

        [Fact]
        public async Task ConfirmCode_WrongCodeAndTheAttemptLimitShowTheirMessages()
        {
            await using var app = new AppHost();
            app.Do("set PhoneNumber 612345678", "tap Next", "set Code 000000");
            Assert.Contains("[toast] The code is not correct.", app.Do("tap Next"));
            // After the first wrong code, two more tries reach the attempt limit. The screen stays
            // and the phone is still not marked as checked.
            Assert.Contains("Too many attempts. Please request a new code.", app.Do("tap Next", "tap Next"));
            Assert.IsType<CodeVerificationViewModel>(AppHost.ViewModel);
            Assert.False(AppSettings.IsPhoneChecked);
        }

        [Fact]
        public async Task SignUpChoice_OpensSignUpAndLogIn_SkipStartsTheSessionAndIsRemembered()
        {
            await using var app = new AppHost();
            app.Activate();
            app.Do("tap LogIn");
            Assert.IsType<LogInViewModel>(AppHost.ViewModel);
            // Launch restarts the app on the same HOME, and since activation is kept it comes back
            // to the sign-up choice.
            app.Launch();
            app.Do("tap SignUp");
            Assert.IsType<SignUpViewModel>(AppHost.ViewModel);
            // Skip starts a session without sign-up, with a token and a public key stored.
            app.Do("back", "tap Skip");
            AppHost.Shown<HomeViewModel>();
            Assert.False(string.IsNullOrEmpty(AppSettings.AuthToken));
            Assert.False(string.IsNullOrEmpty(AppSettings.PublicKey));

            // The skip is kept, so a further restart goes straight to the home screen.
            app.Launch();
            AppHost.Shown<HomeViewModel>();
        }
    }
}
