using System.Threading;
using System.Threading.Tasks;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Parameter service
    /// </summary>
    public interface IParameterService
    {
        /// <summary>
        ///     Ensures that parameters are synchronized with distant server
        /// </summary>
        Task Update(CancellationToken cancellationToken = default(CancellationToken));
    }
}
