/*
 * Update pulls the server's parameter set through the injected API service and copies each value
 * into the static AppSettings store, which is how OTP, ticket, account and URL settings reach the
 * rest of the app. If the API call throws, the exception propagates before any assignment runs, so
 * a failed call leaves every setting as it was.
 */
using FenleVik.Api;
using FenleVik.Api.Models;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace

namespace FenleVik.Business.Services
{
  /// <summary>
  /// This service manage all parameter related operations.
  /// </summary>
  public class ParameterService : IParameterService
  {
    /// <summary>
    /// The only dependency; Update reaches the parameter endpoint through its FenleVik.Parameter
    /// member and keeps no local copy of the result.
    /// </summary>
    private readonly IApiService apiService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterService"/> class.
    /// </summary>
    /// <param name="apiService"></param>
    public ParameterService(IApiService apiService)
    {
      this.apiService = apiService;
    }

    /// <summary>
    /// Updates the parameters
    /// </summary>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns></returns>
    public async Task Update(CancellationToken cancellationToken = new CancellationToken())
    {
      Parameters p = await apiService.FenleVik.Parameter.GetParameters(cancellationToken).ConfigureAwait(false);

      // Each setting is overwritten with the server value as received, with no merging against
      // what AppSettings already holds.
      AppSettings.SmsSender = p.OtpSmsSender;
      AppSettings.OtpMaxAttempts = p.OtpMaxAttempts;
      AppSettings.OtpMaxSmsAllowed = p.OtpMaxSmsAllowed;
      AppSettings.TicketRecentlyValidatedDurationSeconds = p.TicketRecentlyValidatedDurationSeconds;
      AppSettings.TicketRetentionTime = p.TicketRetentionTime;
      AppSettings.TicketMaxTransferCount = p.TicketMaxTransferCount;
      AppSettings.OtpBlacklistingMinutes = p.OtpBlacklistingMinutes;
      AppSettings.DisclaimerUrl = p.DisclaimerUrl;
      AppSettings.MaxOffLine = p.MaxOffLine;
      AppSettings.IsValidationConnectionEnable = p.IsValidationConnectionEnable;
      AppSettings.IsImplicitAccountEnable = p.IsImplicitAccountEnable;
      AppSettings.OtpCodeSize = p.OtpCodeSize;
      AppSettings.CustomerPasswordSize = p.CustomerPasswordSize;
      AppSettings.TermsOfSaleUrl = p.TermsOfSaleUrl;
    }

    private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<ParameterService>();
  }
}
