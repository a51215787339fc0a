/*
 * Loads one product by id together with every profile it is sold under, preselects a quantity of 1
 * for the profile that best fits the current customer, and sends all profiles with a positive
 * quantity to the cart in one call. Initialize clears the previous product, gathers data off the
 * UI thread, and then publishes Product and Profiles together on the main thread.
 * GetCustomerProfile turns any failure of the customer lookup into no profile, so the screen still
 * loads when that lookup fails.
 */
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Core.Extensions;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.User;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.Catalog
{
    public class ProductDetailViewModel : InitAsyncViewModel<int>
    {
        private readonly IOfferService offerService;
        private readonly ISaleService saleService;
        private readonly ICustomerService customerService;

        private Product product;

        private IMvxAsyncCommand addToCart;

        public ProductDetailViewModel(IOfferService offerService, ISaleService saleService, ICustomerService customerService)
        {
            this.offerService = offerService;
            this.saleService = saleService;
            this.customerService = customerService;

            Profiles = new ObservableCollection<ProductDetailProfileViewModel>();
        }

        public Product Product
        {
            get { return product; }
            private set { SetProperty(ref product, value); }
        }

        public ObservableCollection<ProductDetailProfileViewModel> Profiles { get; }

        public IMvxAsyncCommand AddToCart
        {
            get { return addToCart ?? (addToCart = new MvxAsyncCommand(AddToCartImpl)); }
        }

        protected override bool IsTimedUpdateEnable
        {
            get { return true; }
        }

        protected override async Task Initialize(int productId)
        {
            // Resets on the main thread before loading, so the previous product and profiles are
            // gone while the new ones load.
            await InvokeOnMainThreadAsync(() =>
            {
                Product = null;
                Profiles.Clear();
            }).ConfigureAwait(false);

            var product = await offerService.GetProduct(productId).ConfigureAwait(false);
            var profiles = (await offerService.GetProfilesFromProduct(productId).ConfigureAwait(false)).ToList();
            var customerProfile = await GetCustomerProfile().ConfigureAwait(false);

            var vms = new List<ProductDetailProfileViewModel>();
            var customerProfileFound = false;
            ProductDetailProfileViewModel defaultProfileVm = null;
            foreach (var profile in profiles)
            {
                // Product info is fetched once per profile, one after another.
                var productInfo = await offerService.GetProductInfo(product, profile).ConfigureAwait(false);
                var vm = new ProductDetailProfileViewModel(productInfo);
                // The customer's profile takes priority over the product default. Example:
                // profiles 2 (customer) and 5 (default) both get 1 in the loop, then the reset
                // below sets 5 back to 0. If the customer profile is 5 itself, only this branch
                // runs and defaultProfileVm stays null. The reset comes after the loop because the
                // default profile may be reached before the customer's.
                if (customerProfile != null && customerProfile.Id == profile.Id)
                {
                    customerProfileFound = true;
                    vm.Quantity = 1;
                }
                else if (product.DefaultProfileId == vm.ProductInfo.Profile.Id)
                {
                    defaultProfileVm = vm;
                    vm.Quantity = 1;
                }
                vms.Add(vm);
            }

            // Reset the default quantity if the customer profile was found
            if (customerProfileFound && defaultProfileVm != null)
            {
                defaultProfileVm.Quantity = 0;
            }

            await InvokeOnMainThreadAsync(() =>
            {
                Product = product;
                Profiles.AddRange(vms);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds one CartEntry per profile with Quantity above 0, carrying that quantity, and adds
        /// them all in a single AddToCart call before opening the cart.
        /// </summary>
        private async Task AddToCartImpl()
        {
            var cartSelectedEntries = new List<CartEntry>();

            // Add each selected ware to the cart
            foreach (var profileVm in Profiles.Where(x => x.Quantity > 0))
            {
                var cartEntry = new CartEntry(profileVm.ProductInfo.Product.Id, profileVm.ProductInfo.Profile.Id, profileVm.Quantity);
                cartSelectedEntries.Add(cartEntry);
            }
             
            // If there is no valid item
            // do nothing
            if (!cartSelectedEntries.Any())
            {
                return;
            }
             
            await saleService.AddToCart(cartSelectedEntries, this).ConfigureAwait(false);

            ShowViewModel<CartViewModel>();
        }

        /// <summary>
        /// Every exception from GetCustomer is swallowed and yields null, as does a customer
        /// without profiles; only the first profile is used.
        /// </summary>
        private async Task<Profile> GetCustomerProfile()
        {
            Customer customer = null;
            try
            {
                customer = await customerService.GetCustomer(false).ConfigureAwait(false);
            }
            catch (Api.Exceptions.Customer.CustomerNotFoundException)
            {
                // Do nothing, return default
            }
            catch (Api.Exceptions.AccessDeniedException)
            {
                // Do nothing, return default
            }
            catch (System.Exception)
            {
                // Do nothing, return default
            }

            return customer?.Profiles?.FirstOrDefault();
        }
    }
}
