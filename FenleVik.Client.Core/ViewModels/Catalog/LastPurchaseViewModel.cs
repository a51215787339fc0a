/*
 * Represents one recent purchase shown on the catalog screen and lets the user buy the same
 * product again. AddToCart puts one unit of the purchase's product and profile into the cart
 * through ISaleService, then opens the cart.
 */
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.Catalog
{
    public class LastPurchaseViewModel : ViewModelBase
    {
        private readonly ISaleService saleService;
        private MvxAsyncCommand addToCart;

        public LastPurchaseViewModel(ProductInfo productInfo, ISaleService saleService)
        {
            this.saleService = saleService;

            ProductInfo = productInfo;
        }

        public ProductInfo ProductInfo { get; }

        public MvxAsyncCommand AddToCart
        {
            get { return addToCart ?? (addToCart = new MvxAsyncCommand(AddToCartImpl)); }
        }

        private async Task AddToCartImpl()
        {
            var cartEntry = new CartEntry(ProductInfo.Product.Id, ProductInfo.Profile.Id, 1);
            await saleService.AddToCart(cartEntry, this).ConfigureAwait(false);
            // Runs only after AddToCart has completed; an exception from it skips the navigation.
            ShowViewModel<CartViewModel>();
        }
    }
}
