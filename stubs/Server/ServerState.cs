// Stand-in for the ticketing backend's state and rules: countries, parameters and catalogue from data.json;
// devices, customers, tokens, carts, orders and tickets in memory. The SMS and e-mails it would send are printed on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FenleVik.Api.Extensions;
using FenleVik.Api.Models;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace FenleVik.Server
{
    /// <summary>
    /// Loads countries, parameters, catalogue and pages once from data.json beside the executable,
    /// and keeps one-time codes, device uuids, accounts and tokens in memory. A phone first calls
    /// RequestOtp, then ValidateOtp, which returns a device uuid. SignUp or SignIn ties that uuid's
    /// msisdn to an account. LogIn issues a random hex token, which Authed and Refresh look up from
    /// the X-Auth-Token header, dropping any token past TokenLifetime. Locked and Authed run the
    /// handler they are given under a lock on the instance, and errors go out as JSON bodies that
    /// carry a status and a numeric code.
    /// </summary>
    public class ServerData
    {
        public List<Country> Countries { get; set; }
        public Parameters Parameters { get; set; }
        public DateTime LastModificationDate { get; set; }
        public List<CatalogEntry> Catalog { get; set; }
        public List<TicketKind> TicketKinds { get; set; }
        public Dictionary<string, string> Pages { get; set; }
    }

    /// <summary>What a product's tickets are: a template ticket (type, duration, tokens) and how long it stays valid.</summary>
    public class TicketKind
    {
        public int ProductId { get; set; }
        public int ValidityDays { get; set; }
        public Ticket Ticket { get; set; }
    }

    public class Otp
    {
        public string Code;
        public int Attempts, Sent;
        public DateTime BlacklistedUntil;
    }

    public class Account
    {
        public Customer Customer;
        public string Msisdn;
        public List<CartProduct> Cart;
        public List<Ticket> Tickets = new List<Ticket>();
    }

    public partial class ServerState
    {
        /// <summary>The very settings the API clients read and write JSON with.</summary>
        public static readonly JsonSerializerSettings Json = HttpExtensions.JsonSettings;

        public ServerData Data { get; } = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), Json);

        /// <summary>How long a token is known after it is issued (--TokenLifetime hh:mm:ss on the command line).</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromDays(30);

        /// <summary>Billing stand-in: payments are refused unless this is set.</summary>
        public bool PaymentAnswersPaid { get; set; }

        /// <summary>One-time passwords by "msisdn/deviceId".</summary>
        public Dictionary<string, Otp> Otps { get; } = new Dictionary<string, Otp>();

        private readonly Dictionary<string, string> devices = new Dictionary<string, string>();
        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<string, (Account Account, DateTime Issued)> tokens = new Dictionary<string, (Account, DateTime)>();
        private int lastId;

        private Parameters P => Data.Parameters;

        public static IResult Ok(object body, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(body, Json), "application/json", Encoding.UTF8, status);

        public static IResult Error(int status, int code, string message) => Ok(new FenleVikErrorBase { Code = code, Message = message }, status);

        private static T Clone<T>(T o) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o, Json), Json);

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public IResult Locked(Func<IResult> f)
        {
            lock (this) return f();
        }

        public IResult Authed(HttpRequest r, Func<Account, IResult> f)
        {
            lock (this)
                return Known(r, out var a) ? f(a) : Error(401, 401, "Missing or unknown token");
        }

        public IResult GetParameters(string root)
        {
            var p = Clone(P);
            p.DisclaimerUrl = root + p.DisclaimerUrl;
            p.TermsOfSaleUrl = root + p.TermsOfSaleUrl;
            return Ok(p);
        }

        public IResult RequestOtp(string msisdn, string deviceId)
        {
            if (!msisdn.All(char.IsDigit) || !Data.Countries.Any(c => msisdn.StartsWith(c.PhoneCode.TrimStart('+'))
                    && msisdn.Length - c.PhoneCode.Length + 1 >= c.PhoneNumberMinSize && msisdn.Length - c.PhoneCode.Length + 1 <= c.PhoneNumberMaxSize))
                return Error(400, 400, "Invalid phone number");
            var key = msisdn + "/" + deviceId;
            var otp = Otps.TryGetValue(key, out var o) ? o : Otps[key] = new Otp();
            if (otp.BlacklistedUntil > DateTime.UtcNow)
                return Error(403, 403, "Blacklisted");
            if (++otp.Sent > P.OtpMaxSmsAllowed)
            {
                Blacklist(otp);
                return Error(403, 403, "Blacklisted");
            }
            otp.Code = RandomNumberGenerator.GetString("0123456789", P.OtpCodeSize);
            otp.Attempts = 0;
            Console.WriteLine($"SMS from {P.OtpSmsSender} to +{msisdn}: your FenleVik code is {otp.Code}");
            return Ok(new RequestOtpResponse());
        }

        public IResult ValidateOtp(string msisdn, string deviceId, string code)
        {
            Otps.TryGetValue(msisdn + "/" + deviceId, out var otp);
            if (otp?.BlacklistedUntil > DateTime.UtcNow)
                return Error(403, 403, "Blacklisted");
            if (otp?.Code == null)
                return Ok(new ValidateOtpResponse { Status = ValidateOtpResponse.ValidationStatus.DeviceNotFound }, 400);
            if (otp.Code != code)
            {
                if (++otp.Attempts < P.OtpMaxAttempts)
                    return Ok(new ValidateOtpResponse { Status = ValidateOtpResponse.ValidationStatus.Fail }, 400);
                Blacklist(otp);
                return Ok(new ValidateOtpResponse { Status = ValidateOtpResponse.ValidationStatus.MaxAttemptsExceeded }, 400);
            }
            otp.Code = null;
            otp.Sent = 0;
            var uuid = Guid.NewGuid().ToString();
            devices[uuid] = msisdn;
            return Ok(new ValidateOtpResponse { Uuid = uuid, Status = ValidateOtpResponse.ValidationStatus.Success });
        }

        private void Blacklist(Otp otp)
        {
            otp.BlacklistedUntil = DateTime.UtcNow.AddMinutes(P.OtpBlacklistingMinutes);
            otp.Code = null;
            otp.Sent = otp.Attempts = 0;
        }

        public IResult SignUp(string uuid, Customer c)
        {
            if (!devices.TryGetValue(uuid, out var msisdn))
                return Error(400, 14001, "UUID not found");
            var error = CheckCustomer(c, null);
            if (error != null)
                return error;
            c.Id = ++lastId;
            c.Profiles = KnownProfiles(c.Profiles);
            accounts.Add(new Account { Customer = c, Msisdn = msisdn });
            return Results.Ok();
        }

        public IResult SignIn(string uuid, Customer c)
        {
            if (!devices.TryGetValue(uuid, out var msisdn))
                return Error(400, 14001, "UUID not found");
            if (string.IsNullOrEmpty(c.Username) || string.IsNullOrEmpty(c.Password))
                return Error(400, 2000, "Parameter missing: username and password are required");
            var account = accounts.FirstOrDefault(a => Same(a.Customer.Username, c.Username));
            if (account == null)
                return Error(404, 2001, "Customer not found");
            if (account.Customer.Password != c.Password)
                return Error(400, 2001, "Bad credentials");
            account.Customer.PublicKey = c.PublicKey;
            account.Msisdn = msisdn;
            return Results.Ok();
        }

        public IResult GetCustomer(Account a)
        {
            var c = Clone(a.Customer);
            c.Password = null;
            return Ok(c);
        }

        public IResult UpdateCustomer(Account a, Customer c)
        {
            var error = CheckCustomer(c, a);
            if (error != null)
                return error;
            var old = a.Customer;
            c.Id = old.Id;
            c.PublicKey ??= old.PublicKey;
            c.CardType = old.CardType;
            c.CardDate = old.CardDate;
            c.CardLastTwoDigits = old.CardLastTwoDigits;
            c.Profiles = KnownProfiles(c.Profiles);
            a.Customer = c;
            return Results.Ok();
        }

        private IResult CheckCustomer(Customer c, Account self)
        {
            if (string.IsNullOrEmpty(c.Username) || string.IsNullOrEmpty(c.Mail))
                return Error(400, 2000, "Parameter missing: username and mail are required");
            if (string.IsNullOrEmpty(c.Password))
                return Error(400, 2003, "Password missing");
            if (accounts.Any(a => a != self && Same(a.Customer.Username, c.Username)))
                return Error(400, 2002, "Username already used");
            if (accounts.Any(a => a != self && Same(a.Customer.Mail, c.Mail)))
                return Error(400, 2006, "E-mail already used");
            return null;
        }

        public List<Profile> Profiles() => Data.Catalog.SelectMany(e => e.Products).SelectMany(p => p.Profiles).GroupBy(p => p.Id)
            .Select(g => new Profile { Id = g.Key, Name = g.First().Name, Description = g.First().Description, DefaultProfile = g.Any(p => p.DefaultProfile == true) })
            .ToList();

        /// <summary>The known profiles among those wanted; the default fare when none is.</summary>
        private List<Profile> KnownProfiles(IEnumerable<Profile> wanted)
        {
            var known = wanted?.Select(w => Profiles().FirstOrDefault(p => p.Id == w.Id)).Where(p => p != null).ToList();
            return known?.Count > 0 ? known : Profiles().Where(p => p.DefaultProfile == true).ToList();
        }

        /// <summary>Reset password (new password) or lost account (username), sent by e-mail.</summary>
        public IResult MailTo(Customer body, bool resetPassword)
        {
            if (string.IsNullOrEmpty(body.Mail) || !body.Mail.Contains('@'))
                return Error(400, 2000, "Invalid mail");
            var found = accounts.Where(a => Same(a.Customer.Mail, body.Mail)).ToList();
            if (found.Count == 0)
                return Error(404, 2001, "Customer not found");
            if (found.Count > 1)
                return Error(404, 2005, "Several customers use this mail");
            var c = found[0].Customer;
            if (resetPassword)
                c.Password = RandomNumberGenerator.GetString("abcdefghjkmnpqrstuvwxyz23456789", P.CustomerPasswordSize);
            Console.WriteLine(resetPassword
                ? $"E-mail to {c.Mail}: your new FenleVik password is {c.Password}"
                : $"E-mail to {c.Mail}: your FenleVik username is {c.Username}");
            return Results.Ok();
        }

        public IResult DeleteCard(Account a)
        {
            if (a.Customer.CardType == null)
                return Error(404, 2007, "No stored card");
            a.Customer.CardType = a.Customer.CardDate = a.Customer.CardLastTwoDigits = null;
            return Results.Ok();
        }

        public IResult LogIn(string username, string password)
        {
            var account = accounts.FirstOrDefault(a => Same(a.Customer.Username, username) && a.Customer.Password == password);
            return account == null ? Error(401, 401, "Bad username or password") : Ok(new { token = NewToken(account) });
        }

        public IResult Refresh(HttpRequest r) => Known(r, out var a)
            ? Ok(new { token = NewToken(a) })
            : Error(400, 400, "Missing or unknown token");

        /// <summary>The account of the request's token; a token past its lifetime is forgotten.</summary>
        private bool Known(HttpRequest r, out Account a)
        {
            var token = r.Headers["X-Auth-Token"].ToString();
            a = tokens.TryGetValue(token, out var t) && DateTime.UtcNow - t.Issued < TokenLifetime ? t.Account : null;
            if (a == null) tokens.Remove(token);
            return a != null;
        }

        private string NewToken(Account a)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
            tokens[token] = (a, DateTime.UtcNow);
            return token;
        }
    }
}
