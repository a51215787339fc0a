/*
 * Lists the products of one category that are on sale now, each priced for the product's default
 * profile. Initialize clears Products, loads the category and its products, builds a
 * ProductViewModel per product off the UI thread, then sets CategoryName and fills Products on the
 * main thread. ShowDetail opens ProductDetailViewModel for a product's Id, and AddToCart adds one
 * unit of it to the cart.
 */
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Core.Extensions;
using FenleVik.Core.Helpers;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System;
using FenleVik.Data.Cart;

namespace FenleVik.Client.Core.ViewModels.Catalog
{
    public class ProductsViewModel : InitAsyncViewModel<int>
    {
        private readonly IOfferService offerService;
        private readonly ISaleService saleService;
        private readonly ICustomerService customerService;

        private MvxCommand<ProductViewModel> showDetail;
        private string categoryName;

        private MvxAsyncCommand<ProductViewModel> addToCart;

        public ProductsViewModel(IOfferService offerService, ISaleService saleService, ICustomerService customerService)
        {
            this.offerService = offerService;
            this.saleService = saleService;
            this.customerService = customerService;
            Products = new ObservableCollection<ProductViewModel>();
        }

        public MvxCommand<ProductViewModel> ShowDetail
        {
            get { return showDetail ?? (showDetail = new MvxCommand<ProductViewModel>(ShowDetailImpl)); }
        }

        public string CategoryName
        {
            get { return categoryName; }
            private set { SetProperty(ref categoryName, value); }
        }

        public ObservableCollection<ProductViewModel> Products { get; }

        public MvxAsyncCommand<ProductViewModel> AddToCart
        {
            get { return addToCart ?? (addToCart = new MvxAsyncCommand<ProductViewModel>(AddToCartImpl)); }
        }

        protected override bool IsTimedUpdateEnable
        {
            get { return true; }
        }

        protected override async Task Initialize(int categoryId)
        {
            InvokeOnMainThread(() => { Products.Clear(); });

            var category = await offerService.GetCategory(categoryId).ConfigureAwait(false);
            var products = await offerService.GetProductsFromCategory(categoryId).ConfigureAwait(false);
            var vms = new List<ProductViewModel>();
            // Both bounds are exclusive here: a product whose StartSellingDate or StopSellingDate
            // equals Now is left out, while CatalogViewModel's last-purchase filter keeps a
            // product at its start instant.
            foreach (var product in products.Where(x => Now.DateTime > x.StartSellingDate
                                        && Now.DateTime < x.StopSellingDate))
            {
                // Product info is requested one product at a time with DefaultProfileId, so Price
                // reflects the default profile.
                var productInfo =
                        await offerService.GetProductInfo(product.Id, product.DefaultProfileId).ConfigureAwait(false);
                vms.Add(new ProductViewModel(productInfo, saleService, customerService, offerService));
            }

            InvokeOnMainThread(() =>
            {
                CategoryName = category.Name;
                Products.AddRange(vms);
            });
        }

        /// <summary>
        /// Passes only the product Id; the detail screen loads the product and its profiles itself.
        /// </summary>
        private void ShowDetailImpl(ProductViewModel vm)
        {
            ShowViewModelParam<ProductDetailViewModel, int>(vm.Product.Id);
        }

        private async Task AddToCartImpl(ProductViewModel vm)
        {
            // Always uses the product's default profile, unlike ProductViewModel.AddToCart, which
            // prefers the customer's profile, and it opens the cart without the skip bundle.
            var cartEntry = new CartEntry(vm.Product.Id, vm.Product.DefaultProfileId, 1);
            await saleService.AddToCart(cartEntry, this).ConfigureAwait(false);
            ShowViewModel<CartViewModel>();
        }
    }
}
