/*
 * Drives the catalog screen: it loads categories into Categories, and when shown it either jumps
 * straight to the products of the only category or, with several categories, shows the catalog
 * plus the recent purchases whose products are still on sale. Init and RetryLoadingImpl both go
 * through LoadCategories, which sets State to Loading and then to Visible or Empty. OnVisible
 * fetches the categories again rather than reading Categories, because that collection stays empty
 * when there is only one category. Collection changes go through InvokeOnMainThread so bound views
 * receive them on the UI thread.
 */
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Core.Extensions;
using FenleVik.Core.Helpers;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FenleVik.Client.Core.ViewModels.Catalog
{
    public class CatalogViewModel : StateViewModel
    {
        private readonly IOfferService offerService;
        private readonly ISaleService saleService;

        private IMvxCommand showCart;
        private MvxCommand<CategoryViewModel> submitCategory;

        public CatalogViewModel(IOfferService offerService, ISaleService saleService)
        {
            this.offerService = offerService;
            this.saleService = saleService;

            Categories = new ObservableCollection<CategoryViewModel>();
            LastPurchases = new ObservableCollection<LastPurchaseViewModel>();
        }

        public ObservableCollection<CategoryViewModel> Categories { get; }

        public ICommand ShowCart
        {
            // Created on first read and then reused, so every binding gets the same command
            // instance.
            get { return showCart ?? (showCart = new MvxCommand(ShowCartImpl)); }
        }

        public MvxCommand<CategoryViewModel> SubmitCategory
        {
            get { return submitCategory ?? (submitCategory = new MvxCommand<CategoryViewModel>(SubmitCategoryImpl)); }
        }

        public ObservableCollection<LastPurchaseViewModel> LastPurchases { get; }

        public async Task Init()
        {
            await LoadCategories().ConfigureAwait(false);
        }

        /// <summary>
        /// With zero categories neither branch runs, so base.OnVisible and the last-purchases load
        /// are both skipped.
        /// </summary>
        public override async void OnVisible()
        {
            var categories = (await offerService.GetCategories().ConfigureAwait(false)).ToList();
            if (categories.Count() == 1)
            {
                // One category: navigate to ProductsViewModel with that category's Id instead of
                // showing the catalog.
                ShowViewModelParam<ProductsViewModel, int>(categories.ElementAt(0).Id);
            }
            else if (categories.Count() > 1)
            {
                base.OnVisible();
                await LoadLastPurchases().ConfigureAwait(true);
            }
        }

        protected override async Task RetryLoadingImpl(CancellationToken cancellationToken = default(CancellationToken))
        {
            await LoadCategories().ConfigureAwait(false);
        }

        private void ShowCartImpl()
        {
            ShowViewModel<CartViewModel>();
        }

        private void SubmitCategoryImpl(CategoryViewModel categoryViewModel)
        {
            ShowViewModelParam<ProductsViewModel, int>(categoryViewModel.Category.Id);
        }

        private async Task LoadCategories()
        {
            State = ViewState.Loading;
            InvokeOnMainThread(() => { Categories.Clear(); });

            var cats = (await offerService.GetCategories().ConfigureAwait(false)).ToList();

            var vms = cats.Select(x => new CategoryViewModel(x)).ToList();

            // If a single category should be displayed, don't display the catalog UI and go to it directly
            if (cats.Count() == 1)
            {
                // Visible rather than Empty even though Categories stays empty, because OnVisible
                // performs the navigation.
                State = ViewState.Visible;
            }
            else if (vms.Any())
            {
                // The list is added in one main-thread call after every view model has been built
                // off the UI thread.
                InvokeOnMainThread(() =>
                {
                    Categories.AddRange(vms);
                });

                State = ViewState.Visible;
            }
            else
            {
                State = ViewState.Empty;
            }
        }

        /// <summary>
        /// Clears LastPurchases first, then fetches each purchase's product info one at a time,
        /// keeps only products currently on sale, and adds the kept ones in a single main-thread
        /// call.
        /// </summary>
        private async Task LoadLastPurchases(CancellationToken cancellationToken = default(CancellationToken))
        {
            await InvokeOnMainThreadAsync(() => LastPurchases.Clear()).ConfigureAwait(false);

            var purchases = await saleService.GetLastPurchases(cancellationToken).ConfigureAwait(true);

            var vms = new List<LastPurchaseViewModel>();
            foreach(var purchase in purchases)
            {
                var info = await GetProductInfo(purchase).ConfigureAwait(true);
                // Start is inclusive and stop is exclusive: a product whose StopSellingDate equals
                // Now is dropped, and one whose StartSellingDate equals Now is kept.
                if (Now.DateTime >= info.Product.StartSellingDate && Now.DateTime < info.Product.StopSellingDate)
                {
                    var vm = new LastPurchaseViewModel(info, saleService);
                    vms.Add(vm);
                }
            }

            await InvokeOnMainThreadAsync(() => LastPurchases.AddRange(vms)).ConfigureAwait(false);
        }

        /// <summary>
        /// Looks up product info using the product and profile ids recorded on the purchase.
        /// </summary>
        private async Task<ProductInfo> GetProductInfo(PurchaseHistory purchase)
        {
            return await offerService.GetProductInfo(purchase.ProductId, purchase.ProfileId).ConfigureAwait(false);
        }
    }
}
