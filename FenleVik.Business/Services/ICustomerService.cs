using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Data;
using FenleVik.Data.Offer;
using FenleVik.Data.User;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Customer service
    /// </summary>
    public interface ICustomerService
    {
        /// <summary>
        ///     Fetches the countries available
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Countries</returns>
        Task<IEnumerable<Country>> GetCountries(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Requests an OTP
        /// </summary>
        /// <returns>Nothing to return</returns>
        /// <param name="phoneCode">PhoneCode</param>
        /// <param name="phoneNumber">PhoneNumber</param>
        /// <param name="cancellationToken"></param>
        Task RequestOtp(string phoneCode, string phoneNumber, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Validate an OTP
        /// </summary>
        /// <returns>Nothing to return</returns>
        /// <param name="phoneCode">PhoneCode</param>
        /// <param name="phoneNumber">PhoneNumber</param>
        /// <param name="otp">Otp</param>
        /// <param name="cancellationToken"></param>
        Task ValidateOtp(string phoneCode, string phoneNumber, string otp, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Signs up the customer on distant
        ///     Do not use with clerk !
        /// </summary>
        /// <param name="customer">Customer</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Nothing to return</returns>
        Task SignUp(Customer customer, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Signs up the clerk on distant
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Nothing to return</returns>
        Task SignUp(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Sign In the customer
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Nothing to return</returns>
        Task SignIn(string username, string password, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Log In the user
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Nothing to return</returns>
        Task LogIn(string username, string password, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Refreshes the log in
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task RefreshLogIn(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Fetches in database the profiles available
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Profiles</returns>
        Task<IEnumerable<Profile>> GetProfiles(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Retrieves the profiles of the distant server
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Distant profiles</returns>
        Task<IEnumerable<Profile>> GetDistantProfiles(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Fetches in database the customer (only 1 customer can be available in local database)
        /// </summary>
        /// <param name="localOnly"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Customer</returns>
        Task<Customer> GetCustomer(bool localOnly = false, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Updates the local database
        /// </summary>
        /// <param name="customer">Customer</param>
        /// <returns></returns>
        Task UpdateCustomer(Customer customer);

        /// <summary>
        ///     Log out. The local database is not deleted. Return true if the server trace it.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Success state</returns>
        Task<bool> LogOut(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Log out and erase all local customer data
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Success state</returns>
        Task<bool> LogOutHard(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Invalidates token at caller position
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Nothing to return</returns>
        Task InvalidateAuthenticationToken(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Reset the password on server side
        /// </summary>
        /// <param name="mail">Customer mail</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Nothing to return</returns>
        Task ResetPassword(string mail, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Resend username
        /// </summary>
        /// <param name="mail">Customer mail</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Nothing to return</returns>
        Task SendUsername(string mail, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Deletes the card from the server
        /// </summary>
        Task DeleteCard(CancellationToken cancellationToken = default(CancellationToken));
    }
}
