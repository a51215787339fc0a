/*
 * Shows one product with its price in a category list and adds a single unit of it to the cart,
 * choosing the customer's profile when the product offers it.
 */
using System.Linq;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace FenleVik.Client.Core.ViewModels.Catalog
{
    public class ProductViewModel : ViewModelBase
    {
        private readonly ISaleService saleService;
        private readonly ICustomerService customerService;
        private readonly IOfferService offerService;

        private IMvxAsyncCommand addToCart;

        public ProductViewModel(ProductInfo productInfo, ISaleService saleService, ICustomerService customerService, IOfferService offerService)
        {
            this.saleService = saleService;
            this.customerService = customerService;
            this.offerService = offerService;

            // Only Product and Price are kept from productInfo; the profile it was built with is
            // not stored.
            Product = productInfo.Product;
            Price = productInfo.Price;
        }

        public Product Product { get; private set; }

        public double Price { get; private set; }

        public IMvxAsyncCommand AddToCart
        {
            get { return addToCart ?? (addToCart = new MvxAsyncCommand(AddToCartImpl)); }
        }

        private async Task AddToCartImpl()
        {
            var customer = await customerService.GetCustomer(true).ConfigureAwait(false);
            // Example: product profiles 3 and 7 with a customer whose first profile is 7 gives 7.
            // A first profile of 5, no profiles, or a null customer matches nothing, so
            // DefaultIfEmpty supplies Product.DefaultProfileId.
            var profileId = (await offerService.GetProfilesFromProduct(Product.Id).ConfigureAwait(false)).ToList().Where(x => x.Id == customer?.Profiles?.FirstOrDefault()?.Id).Select(x => x.Id).DefaultIfEmpty(Product.DefaultProfileId).First();
            var cartEntry = new CartEntry(Product.Id, profileId, 1);

            // The cart opens only after the add completes, with skip set to true in the bundle.
            await saleService.AddToCart(cartEntry, this).ConfigureAwait(false);

            // If the current view model come from catalog
            // bypass the purchase return option
            ShowViewModel<CartViewModel>(new MvvmCross.Core.ViewModels.MvxBundle(new Dictionary<string, string> { { "skip", "true" } }));
        }
    }
}
