using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace FenleVik.Core.Helpers
{
    /// <summary>
    ///     Application settings, kept in a small JSON file in the Personal folder so that they survive a restart.
    /// </summary>
    public static class AppSettings
    {
        private const string FileName = "AppSettings.json";
        private static readonly object Sync = new object();
        /// <summary>
        /// The path the cached values were read from. When the Personal folder resolves to another
        /// path, the file is read again and unsaved state is replaced.
        /// </summary>
        private static string loadedPath;
        private static JObject values;

        #region Customer

        public static string AuthToken { get => Get<string>(nameof(AuthToken)); set => Set(nameof(AuthToken), value); }
        /// <summary>
        /// Reads true when the key is absent, so after HardResetCustomer it is true again.
        /// IsSignUpRequired works the same way.
        /// </summary>
        public static bool CanChangeUserName { get => Get(nameof(CanChangeUserName), true); set => Set(nameof(CanChangeUserName), value); }
        /// <summary>
        /// An absent key reads as the type default: 0 here, false for bools, null for strings.
        /// </summary>
        public static int CustomerId { get => Get<int>(nameof(CustomerId)); set => Set(nameof(CustomerId), value); }
        public static string EncryptedPrivateKey { get => Get<string>(nameof(EncryptedPrivateKey)); set => Set(nameof(EncryptedPrivateKey), value); }
        public static bool IsPhoneChecked { get => Get<bool>(nameof(IsPhoneChecked)); set => Set(nameof(IsPhoneChecked), value); }
        public static bool IsRefreshTokenNeeded { get => Get<bool>(nameof(IsRefreshTokenNeeded)); set => Set(nameof(IsRefreshTokenNeeded), value); }
        public static bool IsSignUpRequired { get => Get(nameof(IsSignUpRequired), true); set => Set(nameof(IsSignUpRequired), value); }
        public static bool IsValidationsSyncNeeded { get => Get<bool>(nameof(IsValidationsSyncNeeded)); set => Set(nameof(IsValidationsSyncNeeded), value); }
        public static string Password { get => Get<string>(nameof(Password)); set => Set(nameof(Password), value); }
        public static string PhoneNumber { get => Get<string>(nameof(PhoneNumber)); set => Set(nameof(PhoneNumber), value); }
        public static string PrivateKeyPassPhrase { get => Get<string>(nameof(PrivateKeyPassPhrase)); set => Set(nameof(PrivateKeyPassPhrase), value); }
        public static string PublicKey { get => Get<string>(nameof(PublicKey)); set => Set(nameof(PublicKey), value); }
        public static string Username { get => Get<string>(nameof(Username)); set => Set(nameof(Username), value); }
        public static string Uuid { get => Get<string>(nameof(Uuid)); set => Set(nameof(Uuid), value); }

        #endregion

        #region Device

        /// <summary>
        /// An absent key reads as DateTime.MinValue.
        /// </summary>
        public static DateTime CatalogLastUpdated { get => Get<DateTime>(nameof(CatalogLastUpdated)); set => Set(nameof(CatalogLastUpdated), value); }
        public static int DateTimeDelta { get => Get<int>(nameof(DateTimeDelta)); set => Set(nameof(DateTimeDelta), value); }
        public static bool IsCatalogCached { get => Get<bool>(nameof(IsCatalogCached)); set => Set(nameof(IsCatalogCached), value); }
        public static bool IsConnectionRequired { get => Get<bool>(nameof(IsConnectionRequired)); set => Set(nameof(IsConnectionRequired), value); }
        public static DateTime LastDateTimeSync { get => Get<DateTime>(nameof(LastDateTimeSync)); set => Set(nameof(LastDateTimeSync), value); }

        #endregion

        #region Server parameters

        public static bool CustomerIsVisibleValidateWereCaptchaButtom { get => Get<bool>(nameof(CustomerIsVisibleValidateWereCaptchaButtom)); set => Set(nameof(CustomerIsVisibleValidateWereCaptchaButtom), value); }
        public static int CustomerPasswordSize { get => Get<int>(nameof(CustomerPasswordSize)); set => Set(nameof(CustomerPasswordSize), value); }
        public static string DisclaimerUrl { get => Get<string>(nameof(DisclaimerUrl)); set => Set(nameof(DisclaimerUrl), value); }
        public static bool IsImplicitAccountEnable { get => Get<bool>(nameof(IsImplicitAccountEnable)); set => Set(nameof(IsImplicitAccountEnable), value); }
        public static bool IsValidationConnectionEnable { get => Get<bool>(nameof(IsValidationConnectionEnable)); set => Set(nameof(IsValidationConnectionEnable), value); }
        public static int MaxOffLine { get => Get<int>(nameof(MaxOffLine)); set => Set(nameof(MaxOffLine), value); }
        public static int OtpBlacklistingMinutes { get => Get<int>(nameof(OtpBlacklistingMinutes)); set => Set(nameof(OtpBlacklistingMinutes), value); }
        public static int OtpCodeSize { get => Get<int>(nameof(OtpCodeSize)); set => Set(nameof(OtpCodeSize), value); }
        public static int OtpMaxAttempts { get => Get<int>(nameof(OtpMaxAttempts)); set => Set(nameof(OtpMaxAttempts), value); }
        public static int OtpMaxSmsAllowed { get => Get<int>(nameof(OtpMaxSmsAllowed)); set => Set(nameof(OtpMaxSmsAllowed), value); }
        public static string SmsSender { get => Get<string>(nameof(SmsSender)); set => Set(nameof(SmsSender), value); }
        public static string TermsOfSaleUrl { get => Get<string>(nameof(TermsOfSaleUrl)); set => Set(nameof(TermsOfSaleUrl), value); }
        public static int TicketMaxTransferCount { get => Get<int>(nameof(TicketMaxTransferCount)); set => Set(nameof(TicketMaxTransferCount), value); }
        public static int TicketRecentlyValidatedDurationSeconds { get => Get<int>(nameof(TicketRecentlyValidatedDurationSeconds)); set => Set(nameof(TicketRecentlyValidatedDurationSeconds), value); }
        public static int TicketRetentionTime { get => Get<int>(nameof(TicketRetentionTime)); set => Set(nameof(TicketRetentionTime), value); }

        #endregion

        /// <summary>
        ///     Forgets the session (log out): the user name stays to log in again.
        /// </summary>
        public static void SoftResetCustomer()
        {
            Remove(nameof(AuthToken), nameof(Password));
        }

        /// <summary>
        ///     Forgets the customer and the phone check: back to a fresh install, server parameters and catalog cache aside.
        /// </summary>
        public static void HardResetCustomer()
        {
            Remove(nameof(AuthToken), nameof(Password), nameof(Username), nameof(CustomerId), nameof(Uuid), nameof(IsPhoneChecked), nameof(PhoneNumber),
                nameof(IsSignUpRequired), nameof(CanChangeUserName), nameof(IsRefreshTokenNeeded), nameof(IsValidationsSyncNeeded),
                nameof(EncryptedPrivateKey), nameof(PrivateKeyPassPhrase), nameof(PublicKey));
        }

        private static JObject Values
        {
            get
            {
                // The path is worked out on every access. The Create option makes the folder
                // exist.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), FileName);
                if (path != loadedPath)
                {
                    // loadedPath is set only after a successful parse. A malformed file therefore
                    // makes every later access parse again and throw.
                    values = System.IO.File.Exists(path) ? JObject.Parse(System.IO.File.ReadAllText(path)) : new JObject();
                    loadedPath = path;
                }
                return values;
            }
        }

        private static T Get<T>(string key, T defaultValue = default(T))
        {
            // Values and Save touch the shared static fields, so they are reached only while Sync
            // is held.
            lock (Sync)
            {
                JToken token = Values[key];
                // A stored value that cannot convert to T throws here rather than falling back to
                // the default.
                return token == null ? defaultValue : token.ToObject<T>();
            }
        }

        private static void Set<T>(string key, T value)
        {
            lock (Sync)
            {
                JObject settings = Values;
                // Setting null removes the key, so the getter then returns its default. A value
                // type is never null here.
                if (value == null)
                    settings.Remove(key);
                else
                    settings[key] = JToken.FromObject(value);
                // Every setter rewrites the whole file.
                Save();
            }
        }

        private static void Remove(params string[] keys)
        {
            lock (Sync)
            {
                foreach (string key in keys)
                    Values.Remove(key);
                // Several keys go out with a single write.
                Save();
            }
        }

        /// <summary>
        /// Relies on loadedPath and values set by an earlier read of Values under the same lock.
        /// </summary>
        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
            System.IO.File.WriteAllText(loadedPath, values.ToString());
            // The file holds the password and the private key's passphrase: readable by the app's own user alone, as the app's storage is on the phone.
            if (!OperatingSystem.IsWindows())
                System.IO.File.SetUnixFileMode(loadedPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }
    }
}
