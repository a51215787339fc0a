using FenleVik.Api;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Models;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using FenleVik.Core.Security.Cryptography;
using FenleVik.Data;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using FenleVik.Data.User;
using Plugin.DeviceInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Customer = FenleVik.Data.User.Customer;
using AccountType = FenleVik.Data.User.AccountType;
using Country = FenleVik.Data.Country;
using Order = FenleVik.Data.Cart.Order;
using OrderProduct = FenleVik.Data.Cart.OrderProduct;
using Ticket = FenleVik.Data.Tickets.Ticket;

// ReSharper disable once CheckNamespace

namespace FenleVik.Business.Services
{
  /// <summary>
  /// This service manage all customer related operations.
  /// </summary>
  public class CustomerService : ICustomerService
  {
    private readonly IApiService apiService;

    private readonly SqliteClient db;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomerService"/> class.
    /// </summary>
    /// <param name="apiService"></param>
    /// <param name="sqlite"></param>
    public CustomerService(IApiService apiService, ISqlite sqlite)
    {
      this.apiService = apiService;
      // The connection is obtained once here and held for the lifetime of the service.
      db = new SqliteClient(sqlite.GetConnection());
    }

    /// <summary>
    /// Gets all countries.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>A countries list.</returns>
    public async Task<IEnumerable<Country>> GetCountries(CancellationToken cancellationToken = new CancellationToken())
    {
      return (await apiService.FenleVik.Parameter.GetCountries(cancellationToken).ConfigureAwait(false)).ToLocal();
    }

    /// <summary>
    /// Requests the otp.
    /// /!\ phoneCode and phoneNumber MUST not contains white space.
    /// </summary>
    /// <param name="phoneCode">The phone code.</param>
    /// <param name="phoneNumber">The phone number.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns></returns>
    /// <exception cref="InvalidPhoneNumberException">If phone number is not valid.</exception>
    public async Task RequestOtp(string phoneCode, string phoneNumber, CancellationToken cancellationToken = new CancellationToken())
    {
      // The number is normalised and sent without a leading plus.
      string phone = FormatPhone(phoneNumber, phoneCode);

      await apiService.FenleVik.Customer.RequestOtp(CrossDeviceInfo.Current.Id, phone, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Validates the otp.
    /// /!\ phoneCode and phoneNumber MUST not contains white space.
    /// </summary>
    /// <param name="phoneCode">The phone code.</param>
    /// <param name="phoneNumber">The phone number.</param>
    /// <param name="otp">The otp.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <exception cref="InvalidPhoneNumberException">If phone number is not valid.</exception>
    /// <exception cref="OtpExpiredException">OTP is valid but expired.</exception>
    /// <exception cref="OtpMismatchException">OTP if valid but invalid (request new OTP)</exception>
    /// <exception cref="OtpNotFoundException">No OTP found for given arguments.</exception>
    /// <exception cref="OtpAttemptsLimitException">If otp attempts limit is reached. Deny any further attempts. </exception>
    public async Task ValidateOtp(string phoneCode, string phoneNumber, string otp, CancellationToken cancellationToken = new CancellationToken())
    {
      string phone = FormatPhone(phoneNumber, phoneCode);

      // AppSettings below is updated only if this call returns without throwing.
      ValidateOtpResponse result = await apiService.FenleVik.Customer.ValidateOtp(CrossDeviceInfo.Current.Id, phone, otp, cancellationToken).ConfigureAwait(false);

      AppSettings.IsPhoneChecked = true;
      // This identifier is later sent by both SignUp overloads and by SignIn.
      AppSettings.Uuid = result.Uuid;
    }

    /// <summary>
    /// Creates a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <exception cref="ApiResultWrongFormatException">If validation failed, mails an email to customer with a validation link.</exception>
    /// <exception cref="InvalidPhoneNumberException">If phone number is invalid.</exception>
    /// <exception cref="EmailAlreadyUsedException">If email is already used.</exception>
    /// <exception cref="UsernameAlreadyUsedException">If username is already used.</exception>
    public async Task SignUp(Customer customer, CancellationToken cancellationToken = new CancellationToken())
    {
      // A new key pair is generated before every sign-up, replacing any stored keys; only the
      // public half is sent.
      GenerateKeys();
      customer.PublicKey = AppSettings.PublicKey;

      await apiService.FenleVik.Customer.SignUp(AppSettings.Uuid, customer.ToApi(), cancellationToken).ConfigureAwait(false);

      // Credentials are stored locally only after the server accepts the account.
      SaveCustomer(customer);
    }

    /// <summary>
    /// Creates an implicit account.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <exception cref="ApiResultWrongFormatException">If validation failed, mails an email to customer with a validation link.</exception>
    /// <exception cref="InvalidPhoneNumberException">If phone number is invalid.</exception>
    /// <exception cref="EmailAlreadyUsedException">If email is already used.</exception>
    /// <exception cref="UsernameAlreadyUsedException">If username is already used.</exception>
    public async Task SignUp(CancellationToken cancellationToken = new CancellationToken())
    {
      // Implicit account: a random 10-character name under a fixed domain serves as both username
      // and mail.
      string username = Rand.String(10) + "@mobile.ticketing";
      string password = Rand.String(10);

      GenerateKeys();

      Customer customer = new Customer
      {
        AccountType = AccountType.Public,
        Username = username,
        Password = password,
        Mail = username,
        PublicKey = AppSettings.PublicKey
      };

      // Converted before the call, so the public key set above is included.
      Api.Models.Customer apiCustomer = customer.ToApi();

      await apiService.FenleVik.Customer.SignUp(AppSettings.Uuid, apiCustomer, cancellationToken).ConfigureAwait(false);

      SaveCustomer(customer);
    }

    /// <summary>
    /// Sign In a customer.
    /// </summary>
    /// <param name="username">The username.</param>
    /// <param name="password">The password.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <exception cref="CustomerNotFoundException">No customer found.</exception>
    public async Task SignIn(string username, string password, CancellationToken cancellationToken = new CancellationToken())
    {
      // Every sign-in also rotates the key pair, so the server receives the newly generated public
      // key.
      GenerateKeys();

      var customer = new Api.Models.Customer
      {
        Username = username,
        Password = password,
        PublicKey = AppSettings.PublicKey
      };

      await apiService.FenleVik.Customer.SignIn(AppSettings.Uuid, customer, cancellationToken).ConfigureAwait(false);

      // SaveCustomer keeps only the username and password from this object.
      SaveCustomer(customer.ToLocal());
    }

    /// <summary>
    /// Logs the in.
    /// </summary>
    /// <param name="username">The username.</param>
    /// <param name="password">The password.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>A string representing the authentication token.</returns>
    /// <exception cref="AccessDeniedException">If email or password are not correct.</exception>
    public async Task LogIn(string username, string password, CancellationToken cancellationToken = new CancellationToken())
    {
      // The new token replaces any stored one; if login throws, the old token is left in place.
      AppSettings.AuthToken = await apiService.FenleVik.Security.LogIn(username, password, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Refresh the log in.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>A string representing the authentication token.</returns>
    /// <exception cref="NotAuthenticatedException">If current token is not valid. Got to logic page.</exception>
    public async Task RefreshLogIn(CancellationToken cancellationToken = new CancellationToken())
    {
      // The current token is sent to obtain its replacement, which then overwrites it.
      AppSettings.AuthToken = await apiService.FenleVik.Security.RefreshLogIn(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets all profiles.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>The profiles.</returns>
    public async Task<IEnumerable<Data.Offer.Profile>> GetProfiles(CancellationToken cancellationToken = new CancellationToken())
    {
      // Null means no online result, and it triggers the local fallback below.
      IEnumerable<Api.Models.Profile> profiles = null;

      // Online
      try
      {
        profiles = await apiService.FenleVik.Customer.GetProfiles(cancellationToken).ConfigureAwait(false);
      }
      catch (FenleVikApiException)
      {
        // no network available
      }

      // Offline
      if (profiles == null)
      {
        // Falls back to cached profiles; an exception is thrown only if the store returns null,
        // not when the result is empty.
        IEnumerable<Data.Offer.Profile> localProfiles = await db.GetAll<Data.Offer.Profile>();
        if (localProfiles == null)
        {
          throw new ProfileNotFoundException();
        }

        return localProfiles;
      }

      // Cache
      foreach (Data.Offer.Profile profile in profiles.ToLocal())
      {
        // Each fetched profile is saved, so later offline calls can return it.
        await db.Save(profile).ConfigureAwait(false);
      }

      // Response
      return profiles.ToLocal();
    }

    /// <summary>
    /// Online only: unlike GetProfiles, API failures propagate and nothing is cached.
    /// </summary>
    public async Task<IEnumerable<Data.Offer.Profile>> GetDistantProfiles(CancellationToken cancellationToken = new CancellationToken())
    {
      try
      {
        return (await apiService.FenleVik.Customer.GetProfiles(cancellationToken).ConfigureAwait(false)).ToLocal();
      }
      catch (FenleVikApiException)
      {
         throw;
      }
    }

    /// <summary>
    /// Gets the customer.
    /// </summary>
    /// <param name="localOnly">User only local data (local database data). No online call performed.</param>
    /// <param name="cancellationToken">A cancellation token</param>
    /// <returns>The customer</returns>
    /// <exception cref="CustomerNotFoundException"> No customer found.</exception>
    /// <exception cref="AccessDeniedException">You do not have a token or the token is outdated.</exception>
    public async Task<Customer> GetCustomer(bool localOnly = false, CancellationToken cancellationToken = new CancellationToken())
    {
      // This can still be null on return if no stored customer matches AppSettings.CustomerId.
      Customer customer = null;

      // OFFLINE
      if (localOnly)
      {
        customer = await GetLocalCustomer(cancellationToken).ConfigureAwait(false);
      }
      // ONLINE
      else
      {
        // Get customer online
        try
        {
          // Not-found and access-denied errors are rethrown; other API failures fall through to
          // the local copy.
          customer = await GetOnlineCustomer(cancellationToken).ConfigureAwait(false);
        }
        catch (CustomerNotFoundException)
        {
          throw;
        }
        catch (AccessDeniedException)
        {
          throw;
        }
        catch (FenleVikApiException)
        {
          // no network available
        }

        // Local fallback
        if (customer == null)
        {
          // Also reached when the online call returns no customer.
          customer = await GetLocalCustomer(cancellationToken).ConfigureAwait(false);
        }
      }

      return customer;
    }

    /// <summary>
    /// Updates a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <exception cref="NetworkRequiredException">You're trying to change sensitive data without network.</exception>
    /// <exception cref="AccessDeniedException">You're trying to change some phone number without otp validation.</exception>
    /// <exception cref="NotAuthenticatedException">Your session is not valid</exception>
    /// <exception cref="InvalidOtpSessionException">You're trying to change some phone number without otp validation.</exception>
    public async Task UpdateCustomer(Customer customer)
    {
      // 1 - Update Api
      await apiService.FenleVik.Customer.Update(AppSettings.AuthToken, customer.ToApi()).ConfigureAwait(false);

      // 2 - Update Local
      if (customer != null)
      {
        // Local data is saved only after the API accepts the update; if the API call throws, local
        // data stays unchanged.
        await db.Save(customer).ConfigureAwait(false);

        // When Profiles is null, the existing links are kept; when it is empty, every link is
        // removed.
        if (customer.Profiles != null)
        {
          // The whole link table is cleared, not just this customer's rows, and is then rebuilt
          // from the given profiles.
          await db.DeleteAll<CustomerProfile>().ConfigureAwait(false);
          foreach (Data.Offer.Profile profile in customer.Profiles)
          {
            var customerProfile = new CustomerProfile(customer.Id, profile.Id);
            await db.Save(customerProfile).ConfigureAwait(false);
          }
        }
      }
    }

    /// <summary>
    /// Log the user out.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token</param>
    /// <returns>Always <code>false</code>.</returns>
    public async Task<bool> LogOut(CancellationToken cancellationToken = new CancellationToken())
    {
      // A soft reset keeps all local tables; LogOutHard drops them.
      AppSettings.SoftResetCustomer();

      return false;
    }

    /// <summary>
    /// Hard log out remove implicit customer.
    /// /!\ This will also remove cart and its products
    /// </summary>
    /// <returns></returns>
    public async Task<bool> LogOutHard(CancellationToken cancellationToken = new CancellationToken())
    {
      // Settings are reset before tables are dropped; if one drop fails, the tables after it
      // remain.
      AppSettings.HardResetCustomer();
      await db.DropTable<Api.Models.Validation>(cancellationToken).ConfigureAwait(false);
      await db.DropTable<Order>(cancellationToken).ConfigureAwait(false);
      await db.DropTable<OrderProduct>(cancellationToken).ConfigureAwait(false);
      await db.DropTable<Ticket>(cancellationToken).ConfigureAwait(false);
      await db.DropTable<CartEntry>(cancellationToken).ConfigureAwait(false);
      await db.DropTable<Customer>(cancellationToken).ConfigureAwait(false);
      await db.DropTable<CustomerProfile>(cancellationToken).ConfigureAwait(false);
      await db.DropTable<PurchaseHistory>(cancellationToken).ConfigureAwait(false);
      return true;
    }

    /// <summary>
    /// Just invalidate authentication token.
    /// </summary>
    /// <returns>A task</returns>
    public Task InvalidateAuthenticationToken(CancellationToken cancellationToken = new CancellationToken())
    {
      AppSettings.SoftResetCustomer();
      // Completes synchronously and makes no network call.
      AppSettings.IsRefreshTokenNeeded = true;

      return Task.FromResult<object>(null);
    }

    /// <summary>
    /// Sends the username.
    /// </summary>
    /// <param name="mail">The mail.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public async Task SendUsername(string mail, CancellationToken cancellationToken = new CancellationToken())
    {
      await apiService.FenleVik.Customer.SendUsername(mail, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Resets the password.
    /// </summary>
    /// <param name="mail">The mail.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <exception cref="InvalidMailException"></exception>
    /// <exception cref="CustomerNotFoundException"></exception>
    /// <exception cref="FenleVikApiException"></exception>
    public async Task ResetPassword(string mail, CancellationToken cancellationToken = new CancellationToken())
    {
      await apiService.FenleVik.Customer.ResetPassword(mail, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Deletes stored card for signed in customer.
    /// </summary>
    /// <param name="cancellationToken"></param>
    public async Task DeleteCard(CancellationToken cancellationToken = new CancellationToken())
    {
      await apiService.FenleVik.Customer.DeleteCard(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
    }

    private static string FormatPhone(string phoneNumber, string phoneCode = null)
    {
      // Any leading plus is removed after formatting; for example, "+15550100" becomes "15550100".
      return (string.IsNullOrEmpty(phoneCode)
                      ? PhoneHelper.Format(phoneNumber)
                      : PhoneHelper.Format(phoneCode, phoneNumber)).TrimStart('+');
    }

    private static void GenerateKeys()
    {
      // A new 24-character passphrase encrypts the private key; both are stored in AppSettings.
      string passphrase = Rand.String(24);
      AppSettings.PrivateKeyPassPhrase = passphrase;

      // Each call replaces the stored key pair and passphrase.
      KeyPair keyPair = KeyGenerator.Create().GenerateKeyPair();
      AppSettings.EncryptedPrivateKey = keyPair.ToEncryptedPrivateKeyString(passphrase);
      AppSettings.PublicKey = keyPair.ToPublicKeyString();
    }

    private async Task<Customer> GetOnlineCustomer(CancellationToken cancellationToken = new CancellationToken())
    {
      Api.Models.Customer customer;

      // Sends the stored AuthToken; the documented AccessDeniedException covers a missing or
      // outdated token.
      customer = await apiService.FenleVik.Customer.Get(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
      if (customer != null)
      {
        Customer c = customer.ToLocal();
        await db.Save(c, cancellationToken).ConfigureAwait(false);

        // When Profiles is null, the stored links are kept; otherwise every link is replaced.
        if (customer.Profiles != null)
        {
          await db.DeleteAll<CustomerProfile>(cancellationToken).ConfigureAwait(false);
          IEnumerable<Data.Offer.Profile> profiles = customer.Profiles.ToLocal();
          foreach (Data.Offer.Profile profile in profiles)
          {
            var customerProfile = new CustomerProfile(customer.Id, profile.Id);
            await db.Save(customerProfile, cancellationToken).ConfigureAwait(false);
          }
        }
      }

      return customer.ToLocal();
    }

    private async Task<Customer> GetLocalCustomer(CancellationToken cancellationToken = new CancellationToken())
    {
      Customer c = null;

      // Picks the stored customer whose Id matches AppSettings.CustomerId; if several match, the
      // last one wins.
      IEnumerable<Customer> customers = await db.GetAll<Customer>(cancellationToken);

      // An empty table returns null without reading any profiles.
      if (customers.Count() > 0)
      {
        IList<Customer> customerList = customers as IList<Customer> ?? customers.ToList();
        foreach (Customer localCustomer in customerList)
        {
          if (localCustomer.Id == AppSettings.CustomerId)
          {
            c = localCustomer;
          }
        }

        // Profiles are read even when no customer matched, but they are attached only when one
        // did.
        IEnumerable<Data.Offer.Profile> localProfiles = await GetCustomerProfiles(AppSettings.CustomerId, cancellationToken).ConfigureAwait(false);
        if (localProfiles != null && c != null)
        {
          c.Profiles = localProfiles;
        }
      }

      return c;
    }

    private async Task<IEnumerable<Data.Offer.Profile>> GetCustomerProfiles(int customerId, CancellationToken cancellationToken = new CancellationToken())
    {
      return await db.GetCustomerProfiles(customerId, cancellationToken).ConfigureAwait(false);
    }

    private static void SaveCustomer(Customer customer)
    {
      // Stores the credentials and blocks further username changes.
      AppSettings.Username = customer.Username;
      AppSettings.Password = customer.Password;
      AppSettings.CanChangeUserName = false;
    }

    private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<CustomerService>();
  }
}
