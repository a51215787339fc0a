/*
 * Runs the startup sequence after login: create local tables, refresh the login, update
 * parameters, synchronize the catalog, then open the main screen. Only a denied login refresh
 * stops the sequence. Network, JSON and API errors are swallowed, so startup can go on with cached
 * data. Whether a screen opens depends on AppSettings.IsCatalogCached after the sync attempt; if
 * nothing is cached, CatalogNotFound fires on the main thread instead.
 */
using System;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Catalog;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;

namespace FenleVik.Client.Core.ViewModels
{

    public class AppInitializationViewModel : ViewModelBase
    {
        private readonly IOfferService offerService;
        private readonly ICustomerService customerService;
        private readonly IParameterService parameterService;
        public event EventHandler CatalogNotFound;

        public AppInitializationViewModel(IOfferService offerService, ICustomerService customerService,IParameterService parameterService)
        {
            this.offerService = offerService;
            this.customerService = customerService;
            this.parameterService = parameterService;
        }

        public async Task Init()
        {
            await App.InitializeDatabase().ConfigureAwait(false);
            if (!await RefreshToken().ConfigureAwait(false))
            {
                return;
            }
            await UpdateParameters().ConfigureAwait(false);
            if (await InitializeCatalog().ConfigureAwait(false))
            {
                // iOS opens MainViewModel, and every other platform opens HomeViewModel.
                if (CrossDeviceInfo.Current.Platform == Platform.iOS)
                {
                        ShowViewModel<MainViewModel>();
                }
                else
                {
                        ShowViewModel<HomeViewModel>();
                }
            }
        }

        private async Task UpdateParameters()
        {
            try
            {
                await parameterService.Update().ConfigureAwait(false);
            }
            catch (FenleVikJsonException) { }
            catch (FenleVikNetworkException) { }
            catch (FenleVikApiException) { }
        }

        /// <summary>
        /// Returns false only on AccessDeniedException, after reporting it through
        /// NotifyUnauthorizedException; the other listed errors yield true. Keep the specific
        /// catches above FenleVikApiException, since C# rejects a catch for a derived type that
        /// follows a catch for its base.
        /// </summary>
        private async Task<bool> RefreshToken()
        {
            try
            {
                await customerService.RefreshLogIn().ConfigureAwait(false);
            }
            catch (FenleVikJsonException) {}
            catch (AccessDeniedException)
            {
               NotifyUnauthorizedException();
               return false;
            }
            catch (FenleVikNetworkException)
            {
            }
            catch (FenleVikApiException)
            {
            }
            return true;
        }

        private void OnCatalogNotFound()
        {
            InvokeOnMainThread(() => CatalogNotFound?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// A successful sync and every caught error both end in VerifyCachedCatalog, so a catalog
        /// cached earlier still lets startup continue. A denied access is reported here but does
        /// not stop navigation.
        /// </summary>
        private async Task<bool> InitializeCatalog()
        {
            try
            {
                await offerService.SynchronizeCatalog().ConfigureAwait(false);
                return VerifyCachedCatalog();
            }
            catch (FenleVikNetworkException) { }
            catch (FenleVikJsonException) {}
            catch (AccessDeniedException)
            {
                NotifyUnauthorizedException();
            }
            catch (CategoryNotFoundException) { }
            catch (FenleVikApiException) {}

            return VerifyCachedCatalog();
        }

        /// <summary>
        /// Raises CatalogNotFound and returns false when no catalog is cached.
        /// </summary>
        private bool VerifyCachedCatalog()
        {
            if (!AppSettings.IsCatalogCached)
            {
                OnCatalogNotFound();
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
