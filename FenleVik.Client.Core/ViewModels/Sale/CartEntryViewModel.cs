/*
 * Shows one product in the cart with one row per profile that has an entry for it. Initialize
 * resolves the product and each profile through the offer service and builds
 * CartEntryProfileViewModel rows, which call back into Remove when their quantity reaches zero.
 * When the last row goes, this view model removes itself from its own owner. Delete drops the
 * whole product from the cart, and OtherFare opens a profile picker whose choice adds a new entry
 * or raises the quantity of an existing row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Helpers;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Extensions;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class CartEntryViewModel : ViewModelBase, ICartEntryProfileOwner, IEnumerableOwner<CartEntryProfileViewModel>
    {
        private readonly ISaleService saleService;
        private readonly IOfferService offerService;
        private readonly ICartEntryOwner owner;
        private readonly IEnumerable<CartEntry> entries;
        private IMvxAsyncCommand delete;
        private IMvxCommand otherFare;
        private Product product;

        public CartEntryViewModel(ISaleService saleService, IOfferService offerService, ICartEntryOwner owner, IEnumerable<CartEntry> entries)
        {
            this.saleService = saleService;
            this.offerService = offerService;
            this.owner = owner;
            this.entries = entries;
            // Profiles starts empty; Initialize fills it, and later changes to it are made on the
            // main thread.
            Profiles = new ObservableCollection<CartEntryProfileViewModel>();
        }

        public IMvxAsyncCommand Delete
        {
            get
            {
                return delete ?? (delete = new MvxAsyncCommand(DeleteImpl));
            }
        }

        public IMvxCommand OtherFare
        {
            get
            {
                return otherFare ?? (otherFare = new MvxCommand(OtherFareImpl));
            }
        }

        public ObservableCollection<CartEntryProfileViewModel> Profiles { get; private set; }

        public Product Product
        {
            get { return product; }
            private set { SetProperty(ref product, value); }
        }

        public async Task Remove(CartEntryProfileViewModel item)
        {
            // Rows not in the collection are ignored, so a second Remove for the same row does
            // nothing.
            if (!Profiles.Contains(item))
                return;

            await InvokeOnMainThreadAsync(() =>
            {
                Profiles.Remove(item);
                // Emptying the list removes this whole product group from the owner.
                if (Profiles.Count == 0)
                {
                    owner.Remove(this);
                }
            }).ConfigureAwait(false);
        }

        public async Task Initialize()
        {
            // The product comes from the first entry only and is reused for the product info of
            // every entry; with no entries nothing is loaded and Product stays null.
            var cartEntry = entries.FirstOrDefault();
            if (cartEntry == null)
            {
                return;
            }


            var product = await offerService.GetProduct(cartEntry.ProductId).ConfigureAwait(false);
            await InvokeOnMainThreadAsync(() =>
            {
                Product = product;
            }).ConfigureAwait(false);

            var profiles = new List<CartEntryProfileViewModel>();
            foreach (var entry in entries)
            {
                var prof = await offerService.GetProfile(entry.ProfileId).ConfigureAwait(false);
                // Entries whose profile cannot be found get no row.
                if (prof != null)
                {
                    var productInfo = await offerService.GetProductInfo(Product, prof).ConfigureAwait(false);
                    profiles.Add(new CartEntryProfileViewModel(saleService, this, productInfo, entry));
                }
            }

            // The whole row list is swapped in one main-thread action, replacing rows from any
            // earlier call; this action is queued, not awaited, so Initialize can return before
            // Profiles is filled.
            Dispatcher.RequestMainThreadAction(() =>
            {
                Profiles.Clear();
                Profiles.AddRange(profiles);
            });
        }


        private async Task DeleteImpl()
        {
            // The deletion is keyed on the product, so all of its entries go at once before the
            // owner drops this group.
            await saleService.DeleteFromCart(Product, this).ConfigureAwait(false);
            await owner.Remove(this).ConfigureAwait(false);
        }

        private async void OnProfilesResult(Profile profile)
        {
            // A null result means the picker closed without a choice.
            if (profile == null) return;

            // Each pick adds one unit to the cart for this product and profile.
            var cartEntry = new CartEntry(Product.Id, profile.Id, 1);
            await saleService.AddToCart(cartEntry, this).ConfigureAwait(false);
            CartEntryProfileViewModel vm = Profiles.FirstOrDefault(x => x.ProductInfo.Profile.Id == profile.Id);
            if (vm != null)
            {
                // If a row for the profile already exists, only its displayed quantity goes up by
                // one; otherwise a new row is built around the new entry.
                vm.Quantity++;
            }
            else
            {
                var productInfo = await offerService.GetProductInfo(Product, profile).ConfigureAwait(false);
                vm = new CartEntryProfileViewModel(saleService, this, productInfo, cartEntry);
                await InvokeOnMainThreadAsync(() =>
                {
                    Profiles.Add(vm);
                }).ConfigureAwait(false);
            }

            SendUpdatedPriceMessage();
        }
        private void OtherFareImpl()
        {
            // The product id is passed as a string parameter to the picker, and its result comes
            // back in OnProfilesResult.
            ShowSubViewModel<ProfilesViewModel, Profile>(OnProfilesResult, new Dictionary<string, string> { { "productId", Product.Id.ToString() } });
        }


        /// <summary>
        /// refresh is always true here, since a row may have been added.
        /// </summary>
        private void SendUpdatedPriceMessage() => MessengerHub.Publish(new Client.Core.Models.Messages.UpdatedPriceMessage(this, true));
    }
}
