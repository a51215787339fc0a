/*
 * Keeps the quantity of one cart entry (one product with one profile) and writes each change back
 * to the cart. Increase and Decrease change Quantity first, then save on the thread pool through
 * the sale service, then publish an UpdatedPriceMessage so listeners can recompute the price.
 * Going below one deletes the entry and asks the owning view model to remove this row.
 */
using System;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models.Messages;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class CartEntryProfileViewModel : ViewModelBase
    {
        private readonly ISaleService saleService;
        private readonly ICartEntryProfileOwner owner;
        private readonly CartEntry cartEntry;
        private IMvxAsyncCommand decrease;
        private IMvxAsyncCommand increase;
        private int quantity;

        public CartEntryProfileViewModel(ISaleService saleService, ICartEntryProfileOwner owner, ProductInfo productInfo, CartEntry cartEntry)
        {
            this.saleService = saleService;
            this.owner = owner;
            ProductInfo = productInfo;
            this.cartEntry = cartEntry;
            // Quantity starts from the entry's stored quantity, and the same CartEntry object is
            // updated on each later save.
            Quantity = cartEntry.Quantity;
        }

        public IMvxAsyncCommand Decrease
        {
            get
            {
                return decrease ?? (decrease = new MvxAsyncCommand(DecreaseImpl));
            }
        }

        public IMvxAsyncCommand Increase
        {
            get
            {
                return increase ?? (increase = new MvxAsyncCommand(IncreaseImpl));
            }
        }

        public ProductInfo ProductInfo { get; private set; }

        public int Quantity
        {
            get
            {
                return quantity;
            }
            set
            {
                SetProperty(ref quantity, value);
            }
        }

        private async Task IncreaseImpl()
        {
            Quantity = Quantity + 1;
            await Task.Run(async () => await UpdateQuantity().ConfigureAwait(false)).ConfigureAwait(false);
            // refresh is false here because the row stays; DecreaseImpl passes true only when the
            // entry was deleted.
            SendUpdatedPriceMessage(false);
        }

        private async Task DecreaseImpl()
        { 
            bool refresh = false;
            // Example: from 3 the entry is saved with 2 and refresh stays false; from 1 or 0 the
            // quantity becomes 0, the entry is deleted and refresh is true.
            if(Quantity > 1)
            {
                Quantity = Quantity - 1;
                await Task.Run(async () => await UpdateQuantity().ConfigureAwait(false)).ConfigureAwait(false);
            }
            else
            {
                Quantity = 0;
                refresh = true;
                await Task.Run(async () => await Delete().ConfigureAwait(false)).ConfigureAwait(false);
            }

            SendUpdatedPriceMessage(refresh);
        }

        private async Task UpdateQuantity()
        {
            // The new value is copied onto the CartEntry before saving, so the service receives
            // the updated quantity.
            cartEntry.Quantity = Quantity;
            await saleService.SaveToCart(cartEntry, this).ConfigureAwait(false);
        }

        private async Task Delete()
        {
            // The cart deletion finishes before the owner drops this row, so if the deletion
            // throws, the row is not removed.
            await saleService.DeleteFromCart(cartEntry, this).ConfigureAwait(false);
            await owner.Remove(this).ConfigureAwait(false);
        }


        private void SendUpdatedPriceMessage(bool refresh = true) => MessengerHub.Publish(new UpdatedPriceMessage(this, refresh));
    }
}
