/*
 * Tests for sign-up, log-in and account recovery, driven through the app as a user would. Each
 * test builds its own AppHost, disposed by await using, which brings a fresh HOME directory and an
 * in-process server. The test types "tap", "set", "press" and "show" lines, then checks the
 * printed text that Do returns, the view model on top and the values kept in AppSettings. Most
 * tests first activate the phone and put a known account on the server, so that sign-up refusals
 * and log-ins have an existing user to meet.
 */
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FenleVik.Api.Models;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using Xunit;
using static FenleVik.Tests.App.AppHost;

namespace FenleVik.Tests.App
{
    /// <summary>
    /// xUnit runs test classes that share a collection name one after another, which these classes
    /// need because they all change the process-wide HOME variable and the static AppSettings and
    /// Device.
    /// </summary>
    [Collection("HOME")]
    public class AccountTests
    {
        /// <summary>Activates the phone, and makes the account ann / ann@example.com / secret12 on the server as the sign-up call would.</summary>
        private static void ActivateWithAnAccount(AppHost app)
        {
            app.Activate();
            // The account is written straight into the server state under the device Uuid that
            // activation stored, so the test skips the sign-up screens; the Uuid is set by then
            // because Activate waits for it.
            app.Server.State.Locked(() => app.Server.State.SignUp(AppSettings.Uuid,
                new Customer { Username = "ann", Mail = "ann@example.com", Password = "secret12" }));
        }

        [Fact]
        public async Task SignUp_CreatesTheAccountAndStartsTheSession()
        {
            await using var app = new AppHost();
            app.Activate();
            // The mail is typed with capitals, and the second fare profile is chosen before the
            // form is filled in; Save succeeds only if every check passes.
            app.Do("tap SignUp", "tap ProfileChanged Profiles[1]", "set SignUpInfo.FirstName Bob", "set SignUpInfo.LastName Ray",
                "set SignUpInfo.Mail Bob@Example.info", "set SignUpInfo.Username bob", "set SignUpInfo.Password secret12",
                "set SignUpInfo.Password2 secret12", "set IsTermsAccepted true", "tap Save");
            Shown<HomeViewModel>();
            Assert.Equal("bob", AppSettings.Username);
            Assert.NotEmpty(AppSettings.AuthToken);
        }

        [Fact]
        public async Task SignUp_EachCheckAndRefusal_ShowsItsMessageAndCreatesNothing()
        {
            await using var app = new AppHost();
            ActivateWithAnAccount(app);
            app.Do("tap SignUp");
            // Dialogs print as "[dialog] title | message", and "press OK" closes this one so the
            // next steps reach the sign-up form again.
            Assert.Contains("[dialog] Password rules | Your password must be at least 8 characters long.", app.Do("tap ShowPasswordRules", "press OK"));
            app.Do("tap ShowTermsOfSale");
            Assert.IsType<TermsOfSaleViewModel>(AppHost.ViewModel);
            app.Do("back");

            // Each row holds field edits, with the expected message last. Field values carry over
            // from row to row, so each row clears the error the row before it raised and uncovers
            // the next check. The rows also pin the order of the checks: an empty username is
            // reported before a bad mail, mismatched passwords before the missing terms, and so
            // on. The last two rows are the server's refusals, because the username and then the
            // mail clash with the account that was put on the server.
            string[][] steps =
            {
                new[] { "set SignUpInfo.FirstName Bob", "set SignUpInfo.LastName Ray", "set SignUpInfo.Mail bob@example", "Please enter a username." },
                new[] { "set SignUpInfo.Username ann", "set SignUpInfo.Password abc", "set SignUpInfo.Password2 abd", "The passwords do not match." },
                new[] { "set SignUpInfo.Password2 abc", "Please accept the terms and conditions." },
                new[] { "set IsTermsAccepted true", "This e-mail address is not valid." },
                new[] { "set SignUpInfo.Mail ann@example.com", "set SignUpInfo.Birthdate 2030-01-01", "The birth date must be before today." },
                new[] { "set SignUpInfo.Birthdate 1990-01-01", "The password does not follow the password rules." },
                new[] { "set SignUpInfo.Password secret12", "set SignUpInfo.Password2 secret12", "This username is already used by another account." },
                new[] { "set SignUpInfo.Username bob", "This e-mail address is already used by another account." },
            };
            foreach (var step in steps)
            {
                // SkipLast drops the message and Append adds the Save tap, so the row { edits...,
                // message } becomes edits then "tap Save", and the text printed during those taps
                // must contain the message.
                Assert.Contains(step.Last(), app.Do(step.SkipLast(1).Append("tap Save").ToArray()));
                Assert.IsType<SignUpViewModel>(AppHost.ViewModel);
            }
            // No token after all eight refusals shows that none of the Save attempts signed anyone
            // in.
            Assert.Null(AppSettings.AuthToken);
        }

        [Fact]
        public async Task LogIn_SignsTheDeviceInAndStartsTheSession()
        {
            await using var app = new AppHost();
            ActivateWithAnAccount(app);
            app.Do("tap LogIn", "set Username ann", "set Password secret12", "tap LogIn");
            Shown<HomeViewModel>();
            Assert.NotEmpty(AppSettings.AuthToken);
        }

        [Fact]
        public async Task LogIn_EmptyFieldWrongPasswordOrUnknownUser_LogsNobodyIn()
        {
            await using var app = new AppHost();
            ActivateWithAnAccount(app);
            app.Do("tap LogIn", "set Username ann");
            // With the password still empty the LogIn command cannot run, so no request is sent.
            Assert.False(Shown<LogInViewModel>().LogIn.CanExecute());
            // "show" prints the screen's labels as "#id: text". A wrong password and an unknown
            // user both get the same message.
            Assert.Contains("#LogIn_Error_Label: Wrong username or password.", app.Do("set Password wrong", "tap LogIn", "show"));
            Assert.Contains("#LogIn_Error_Label: Wrong username or password.", app.Do("set Username nobody", "set Password secret12", "tap LogIn", "show"));
            Assert.IsType<LogInViewModel>(AppHost.ViewModel);
            Assert.Null(AppSettings.AuthToken);
        }

        [Fact]
        public async Task ResetPassword_MailsANewPasswordThatLogsIn()
        {
            await using var app = new AppHost();
            ActivateWithAnAccount(app);
            app.Do("tap LogIn", "tap ResetPassword");
            Assert.Contains("#ResetPassword_Error: No account uses this e-mail address.", app.Do("set Email nobody@example.com", "tap ResetPassword", "show"));

            // A trailing space and capitals in the address still find the account.
            string seen = app.Do("set Email Ann@Example.com ", "tap ResetPassword");
            Assert.Contains("[dialog] Success | An e-mail to reset your password has been sent.", seen);
            // The server's mail is printed into the captured output, and the regex takes the run
            // of non-space characters after "is" as the new password.
            string password = Regex.Match(seen, "E-mail to ann@example.com: your new FenleVik password is (\\S+)").Groups[1].Value;
            app.Do("press OK", "set Username ann", $"set Password {password}", "tap LogIn");
            Shown<HomeViewModel>();
        }

        [Fact]
        public async Task SendUsername_MailsTheUsername()
        {
            await using var app = new AppHost();
            ActivateWithAnAccount(app);
            app.Do("tap LogIn", "tap ForgotLogin");
            // An unknown address leaves the error label set and no mail printed.
            Assert.Contains("#SendUsername_Error: No account was found.", app.Do("set Email nobody@example.com", "tap SendUsername", "show"));

            string seen = app.Do("set Email ann@example.com", "tap SendUsername", "press OK");
            Assert.Contains("E-mail to ann@example.com: your FenleVik username is ann", seen);
            Assert.Contains("[dialog] Success | An e-mail with your username has been sent.", seen);
            // Closing the success dialog goes back to the log-in screen.
            Assert.IsType<LogInViewModel>(AppHost.ViewModel);
        }
    }
}
