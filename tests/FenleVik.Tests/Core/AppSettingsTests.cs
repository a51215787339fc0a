/*
 * Tests that AppSettings values are kept in a file under the HOME (Personal) folder and read back
 * from there. NewHome points HOME at an empty temporary folder, so switching HOME shows defaults,
 * and switching back shows the saved values. The old HOME is restored in finally. The test then
 * checks which values the soft and hard customer resets clear.
 */
using System;
using System.IO;
using FenleVik.Core.Helpers;
using Xunit;

namespace FenleVik.Tests.Core
{
    /// <summary>Tests that change HOME (the Personal folder) or AppSettings join this collection; it runs alone.</summary>
    [CollectionDefinition("HOME", DisableParallelization = true)]
    public class HomeCollection
    {
    }

    [Collection("HOME")]
    public class AppSettingsTests
    {
        /// <summary>
        /// Creates a unique temporary folder and makes it HOME for the rest of the test.
        /// </summary>
        private static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            return home;
        }

        [Fact]
        public void Values_SurviveReload_AndResetsClearTheCustomer()
        {
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            try
            {
                string home = NewHome();
                // In an empty folder, the defaults require sign-up, allow changing the user name,
                // and have no token.
                Assert.True(AppSettings.IsSignUpRequired && AppSettings.CanChangeUserName && AppSettings.AuthToken == null);
                AppSettings.IsSignUpRequired = false;
                AppSettings.Username = "bob";
                AppSettings.Password = "pw";
                AppSettings.AuthToken = "token";
                AppSettings.IsPhoneChecked = true;
                AppSettings.OtpCodeSize = 4;
                AppSettings.LastDateTimeSync = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AppSettings.json");
                // The settings file must be readable and writable by its owner only.
                Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, System.IO.File.GetUnixFileMode(file));

                NewHome();
                Assert.True(AppSettings.IsSignUpRequired && AppSettings.Username == null);
                // Pointing HOME back at the first folder must bring back the values written there.
                Environment.SetEnvironmentVariable("HOME", home);
                Assert.Equal(("bob", "token", false, 4), (AppSettings.Username, AppSettings.AuthToken, AppSettings.IsSignUpRequired, AppSettings.OtpCodeSize));
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), AppSettings.LastDateTimeSync);

                // The soft reset keeps the user name, clears token and password, and leaves the
                // phone checked.
                AppSettings.SoftResetCustomer();
                Assert.Equal(("bob", null, null, true), (AppSettings.Username, AppSettings.AuthToken, AppSettings.Password, AppSettings.IsPhoneChecked));

                // The hard reset also clears the user name and phone check and restores the
                // sign-up defaults, while OtpCodeSize keeps its value.
                AppSettings.HardResetCustomer();
                Assert.Equal((null, false, true, true, 4), (AppSettings.Username, AppSettings.IsPhoneChecked, AppSettings.IsSignUpRequired, AppSettings.CanChangeUserName, AppSettings.OtpCodeSize));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", oldHome);
            }
        }
    }
}
