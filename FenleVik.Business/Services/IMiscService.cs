using System;
using System.Threading.Tasks;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Misc service
    /// </summary>
    public interface IMiscService
    {
        /// <summary>
        ///     Returns the remote date time and updates the local cookie to keep it synchronized
        /// </summary>
        /// <returns>DateTime on remote server</returns>
        Task<DateTime> GetDateTime();
    }
}
