/*
 * Holds the home screen commands. ShowCatalog reads the categories from the offer service and
 * picks a screen, and ShowMyTickets opens the ticket list.
 */
using System.Linq;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Core.Helpers;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        private IMvxCommand showMyTickets;
        private readonly IOfferService offerService;
        private MvxAsyncCommand showCatalog;

        public HomeViewModel(IOfferService offerService)
        {
            this.offerService = offerService; 
        }

        /// <summary>
        /// Both commands are created on first access and cached in their fields, so bindings get
        /// the same instance each time.
        /// </summary>
        public MvxAsyncCommand ShowCatalog => showCatalog ?? (showCatalog = new MvxAsyncCommand(ShowCatalogImpl));

        public IMvxCommand ShowMyTickets => showMyTickets ?? (showMyTickets = new MvxCommand(() => { ShowViewModel<TicketsViewModel>(); }));
        
        /// <summary>
        /// One category skips the catalog and opens its products: a single category with Id 4 shows
        /// ProductsViewModel with 4. Several categories open CatalogViewModel, and none leaves the
        /// screen as it is.
        /// </summary>
        private async System.Threading.Tasks.Task ShowCatalogImpl()
        {
            var categories = (await offerService.GetCategories().ConfigureAwait(false)).ToList();
            int count = categories.Count;
            if (count == 1)
            {
                ShowViewModelParam<ProductsViewModel, int>(categories.ElementAt(0).Id);
            }
            else if (count > 1)
            {
                ShowViewModel<CatalogViewModel>();
            }
        }

    }
}
