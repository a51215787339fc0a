/*
 * Drives the shopping cart screen. It loads cart rows from the sale service, groups them by
 * product into entry view models, and keeps Total and the empty flag in step with them. Reloads
 * happen when the view becomes visible and when the service reports cart changes from senders
 * outside the cart view models; price messages only recompute the total. Buying first synchronizes
 * the cart, then either opens the payment-mean screen with the amount in hundredths or, for a zero
 * total, completes the order directly. Failures surface through the Error event as an ErrorType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models.Messages;
using FenleVik.Client.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using FenleVik.Client.Core.Helpers;
using FenleVik.Core.Extensions;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using FenleVik.Api.Models;
using FenleVik.Client.Core.Models;
using MvvmCross.Plugins.Messenger;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Data.Offer;
using Category = FenleVik.Data.Offer.Category;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class CartViewModel
        : ViewModelBase, ICartEntryOwner, IEnumerableOwner<CartEntryViewModel>, ICancelable
    {
        /// <summary>
        /// The alias members reuse the values of earlier members, so NotEnoughQty equals
        /// ProductNotFound and CrashRetrieveCatalog equals Unknown; a handler of Error cannot tell
        /// such pairs apart.
        /// </summary>
        public enum ErrorType
        {
            ProductNotYetOnSale,
            ProductOutOfSale,
            ProductNotFound,
            ProfileNotFound,
            MaximumSaleNumberReached,
            MaximumSaleNumberPerCustomer,
            Network,
            Payment,
            Unknown,
            NotEnoughQtyByZone,

            NotEnoughQty = ProductNotFound,
            ValidityEnded = ProductOutOfSale,
            CrashVerifyAffectations = ProfileNotFound,
            AbsoluteQuantityLimitExceeded = MaximumSaleNumberReached,
            TotalQuantityLimitExceeded = MaximumSaleNumberPerCustomer,
            NetworkError = Network,
            CrashRetrieveCatalog = Unknown
        }

        private readonly ISaleService saleService;

        private readonly IOfferService offerService;

        private MvxAsyncCommand addNew;
        private MvxAsyncCommand buy;
        private MvxAsyncCommand skipPaymentStepForFreeProduct;
        private MvxAsyncCommand refreshCatalog;
        private MvxAsyncCommand forceRefreshCatalog;

        private string productOnError;
        public string ProductOnError
        {
            get => productOnError;
            set => SetProperty(ref productOnError, value);
        }

        /// <summary>
        /// MvvmCross messenger subscriptions are held weakly by default, so keeping this token
        /// keeps the price subscription alive for as long as the view model lives.
        /// </summary>
        private readonly MvxSubscriptionToken updatedPriceToken;

        public CartViewModel(ISaleService saleService, IOfferService offerService)
        {
            this.saleService = saleService;
            this.offerService = offerService;
            Entries = new ObservableCollection<CartEntryViewModel>();

            // The message arrives on a thread-pool thread, but UpdateTotal marshals its own work
            // to the main thread. msg.Refresh decides whether Initialized fires afterwards.
            updatedPriceToken = MessengerHub.SubscribeOnThreadPoolThread<UpdatedPriceMessage>(msg =>
            {
                UpdateTotal(msg.Refresh);
            });
        }

        public MvxAsyncCommand AddNew => addNew ?? (addNew =
            new MvxAsyncCommand(ShowCatalogImpl));

        /// <summary>
        /// Enabled only while CanBuy holds; the IsCartEmpty setter makes the command re-evaluate
        /// this.
        /// </summary>
        public MvxAsyncCommand Buy => buy ?? (buy =
            new MvxAsyncCommand(BuyImpl, () => CanBuy));

        public MvxAsyncCommand SkipPaymentStepForFreeProduct => skipPaymentStepForFreeProduct ?? (skipPaymentStepForFreeProduct =
            new MvxAsyncCommand(SkipPaymentStepForFreeProductImpl));

        public MvxAsyncCommand RefreshCatalog => refreshCatalog ?? (refreshCatalog =
            new MvxAsyncCommand(RefreshCatalogImpl));

        public MvxAsyncCommand ForceRefreshCatalog => forceRefreshCatalog ?? (forceRefreshCatalog =
            new MvxAsyncCommand(ForceRefreshCatalogImpl));

        public event EventHandler Initialized;
        public event EventHandler<ErrorType> Error;

        /// <summary>
        /// Set only from a MaximumSaleNumberException in BuyImpl and reset to null at the start of
        /// each purchase attempt, so it describes the latest attempt only.
        /// </summary>
        public Dictionary<string, object> ErrorParameters { get; set; }

        public ObservableCollection<CartEntryViewModel> Entries { get; private set; }

        private bool isCartEmpty;
        public bool IsCartEmpty
        {
            get => isCartEmpty;
            // CanBuy is derived from this flag, so every assignment also refreshes the Buy
            // command's enabled state and the CanBuy binding.
            private set
            {
                SetProperty(ref isCartEmpty, value);
                Buy.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanBuy);
            }
        }

        private double total;
        public double Total
        {
            get => total;
            private set => SetProperty(ref total, value);
        }

        public bool CanBuy => !IsCartEmpty;

        /// <summary>
        /// Items not in the cart are ignored. Removal and the empty-flag update run on the main
        /// thread, and the total is then recomputed without raising Initialized.
        /// </summary>
        public async Task Remove(CartEntryViewModel item)
        {
            if (!Entries.Contains(item))
            {
                return;
            }

            await InvokeOnMainThreadAsync(() =>
            {
                Entries.Remove(item);
                IsCartEmpty = Entries.Count == 0;
            }).ConfigureAwait(false);

            UpdateTotal(false);
        }

        /// <summary>
        /// Only the Buy command is cancelled, and only if it is running; the busy flag is cleared
        /// in either case.
        /// </summary>
        public void CancelCommands()
        {
            if (Buy.IsRunning)
            {
                Buy.Cancel();
            }

            IsBusy = false;
        }

        /// <summary>
        /// Subscribes before the first reload so that cart changes reported while loading also
        /// trigger a reload.
        /// </summary>
        public override async void OnVisible()
        {
            base.OnVisible();

            saleService.CartUpdated += OnCartUpdated;

            await UpdateCart().ConfigureAwait(false);
        }

        public override void OnHidden()
        {
            base.OnHidden();

            saleService.CartUpdated -= OnCartUpdated;
        }

        /// <summary>
        /// Each known failure from the cart synchronization is mapped to an ErrorType, raised
        /// through Error, and the purchase stops there. The FenleVikApiException clause comes last
        /// and catches API failures not matched above. Only a successful synchronization reaches
        /// the price check and navigation.
        /// </summary>
        private async Task BuyImpl(CancellationToken cancellationToken)
        {
            ErrorParameters = null;

            IsBusy = true;

            try
            {
                await Task.Run(async () => await saleService.SynchronizeCart(cancellationToken).ConfigureAwait(true)
                    , cancellationToken).ConfigureAwait(false);
            }
            catch (ProductNotFoundException )
            {
                OnError(ErrorType.ProductNotFound);
                return;
            }
            catch (ProductProfileNotFoundException)
            {
                OnError(ErrorType.ProfileNotFound);
                return;
            }
            catch (ProductNotYetOnSaleException )
            {
                OnError(ErrorType.ProductNotYetOnSale);
                return;
            }
            catch (ProductNotOnSaleAnyMoreException)
            {
                OnError(ErrorType.ProductOutOfSale);
                return;
            }
            catch (MaximumSaleNumberException e)
            {
                ErrorParameters = e.Parameters;
                OnError(ErrorType.MaximumSaleNumberReached);
                return;
            }
            catch (MaximumSaleNumberPerCustomerException)
            {
                OnError(ErrorType.MaximumSaleNumberPerCustomer);
                return;
            }
            catch (FenleVikNetworkException )
            {
                OnError(ErrorType.Network);
                return;
            }
            catch (AccessDeniedException)
            {
                // An access-denied failure goes to the inherited unauthorized handling instead of
                // raising Error.
                await HandleUnauthorizedException().ConfigureAwait(false);
                return;
            }
            catch (FenleVikApiException )
            {
                OnError(ErrorType.Unknown);
                return;
            }
            finally
            {
                // Runs on every exit, including the returns inside the catch blocks, so the busy
                // flag is cleared before any navigation.
                IsBusy = false;
            }

            // Total becomes whole hundredths for the payment screen, so 12.5 gives 1250.
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so a total of 0.004
            // gives 0 and is treated as free.
            int finalPrice = Convert.ToInt32(Total * 100);
            if (finalPrice == 0)
            {
                await SkipPaymentStepForFreeProductImpl(default);
                return;
            }

            this.ShowViewModelParam<PaymentMeanViewModel, int>(finalPrice);
        }
        /// <summary>
        /// Changes whose sender is a cart, cart-entry or entry-profile view model are ignored; any
        /// other sender causes a full reload.
        /// </summary>
        private async void OnCartUpdated(object sender, EventArgs args)
        {
            if (sender is CartViewModel || sender is CartEntryViewModel || sender is CartEntryProfileViewModel)
            {
                return;
            }

            await UpdateCart().ConfigureAwait(false);
        }

        /// <summary>
        /// The total is recomputed with refresh set, so Initialized fires after every reload,
        /// including one where LoadCart returned early on a network error.
        /// </summary>
        private async Task UpdateCart()
        {
            IsBusy = true;

            await LoadCart().ConfigureAwait(false);
            UpdateTotal(true);

            IsBusy = false;
        }

        private async Task LoadCart()
        {
            // Cleared before fetching, so a failed fetch leaves the list empty rather than stale.
            await InvokeOnMainThreadAsync(() =>
            {
                Entries.Clear();
            }).ConfigureAwait(false);

            IEnumerable<Data.Cart.CartEntry> dbEntries;
            try
            {
                dbEntries = await Task.Run(async () =>
                    await saleService.GetCart().ConfigureAwait(false)).ConfigureAwait(false);
            }
            catch (FenleVikNetworkException )
            {
                await InvokeOnMainThreadAsync(() => IsCartEmpty = true).ConfigureAwait(false);
                OnError(ErrorType.Network);
                return;
            }

            var vms = new List<CartEntryViewModel>();
            // Rows sharing a ProductId become one entry view model: three rows for product 5 give
            // a single entry holding all three. Each entry is initialized before the batch is
            // added to Entries in one main-thread step.
            foreach (var group in dbEntries.GroupBy(x => x.ProductId))
            {
                var vm = new CartEntryViewModel(saleService, offerService, this, group);
                await vm.Initialize().ConfigureAwait(false);
                vms.Add(vm);
            }

            await InvokeOnMainThreadAsync(() =>
            {
                Entries.AddRange(vms);
                IsCartEmpty = Entries.Count == 0;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Total is the sum, over every entry and each of its profiles, of price times quantity;
        /// profiles at 4.5 × 2 and 10 × 1 give 19. The work runs on the main thread, where this
        /// class mutates Entries.
        /// </summary>
        private void UpdateTotal(bool refresh = true)
        {
            InvokeOnMainThread(() =>
            {
                double total = 0;

                if (Entries != null && Entries.Any())
                {
                    total = Entries.Sum(entryVm =>
                        entryVm.Profiles.Sum(profileVm => profileVm.ProductInfo.Price * profileVm.Quantity));
                }

                Total = total;

                if (refresh)
                {
                    Initialized?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// The cart is deleted and the empty view reloaded before the catalog sync. A cancellation
        /// is swallowed, but by then the cart is already gone.
        /// </summary>
        private async Task RefreshCatalogImpl(CancellationToken cancellationToken)
        {
            try
            {
                await saleService.DeleteCart();
                await UpdateCart();
                await offerService.SynchronizeCatalog(cancellationToken);
            }
            catch (TaskCanceledException) { }
        }

        /// <summary>
        /// Same sequence as RefreshCatalogImpl, but forces a full catalog update instead of a
        /// normal synchronization.
        /// </summary>
        private async Task ForceRefreshCatalogImpl(CancellationToken cancellationToken)
        {
            try
            {
                await saleService.DeleteCart();
                await UpdateCart();
                await offerService.ForceCatalogUpdate(cancellationToken);
            }
            catch (TaskCanceledException) { }
        }

        /// <summary>
        /// Completes a zero-cost order: requests the purchase with no card and amount 0, checks
        /// whether the catalog needs updating, saves and clears the cart, forces the timed update,
        /// then opens the completion screen with Done. Any caught failure raises the matching
        /// ErrorType instead, and no navigation happens.
        /// </summary>
        private async Task SkipPaymentStepForFreeProductImpl(CancellationToken cancellationToken)
        {
            IsBusy = true;

            try
            {
                await Task.Run(async () =>
                    await saleService.GetPurchaseUri(CardType.None, 0, false, cancellationToken).ConfigureAwait(false),
                    cancellationToken).ConfigureAwait(false);

                IsBusy = true;
                await offerService.CheckCatalogUpdateNeeded().ConfigureAwait(false);
                await saleService.SaveAndClearCart(this).ConfigureAwait(false);
                await TimedUpdateService.ForceAsync().ConfigureAwait(false);

                this.ShowViewModelParam<PurchaseCompletedViewModel, PaymentStatus>(PaymentStatus.Done);

                IsBusy = false;
            }
            catch (ProductNotYetOnSaleException e)
            {
                // The offending product is taken as the second space-separated word of the
                // exception message; for example, "Product ABC unavailable" gives "ABC".
                var words = e.Message.Split(' ');
                ProductOnError = words[1];
                OnError(ErrorType.ProductNotYetOnSale);
                return;
            }
            catch (ProductNotOnSaleAnyMoreException e)
            {
                var words = e.Message.Split(' ');
                ProductOnError = words[1];
                OnError(ErrorType.ProductOutOfSale);
                return;
            }
            catch (FenleVikNetworkException )
            {
                OnError(ErrorType.Network);
            }
            catch (AccessDeniedException)
            {
                await HandleUnauthorizedException().ConfigureAwait(false);
            }
            catch (PaymentException )
            {
                OnError(ErrorType.Payment);
            }
            catch (FenleVikApiException )
            {
                OnError(ErrorType.Unknown);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ShowCatalogImpl()
        {
            var categories = await offerService.GetCategories().ConfigureAwait(false);
            // Reuses the sequence when it is already a list, so the categories are enumerated only
            // once.
            IList<Category> finalList = categories as IList<Category> ?? categories.ToList();

            // With exactly one category, its product list opens directly; with several, the
            // category list opens; with none, nothing happens.
            if (finalList.Count == 1)
            {
                this.ShowViewModelParam<ProductsViewModel, int>(finalList.ElementAt(0).Id);
            }
            else if (finalList.Count > 1)
            {
                this.ShowViewModel<CatalogViewModel>();
            }
        }

        /// <summary>
        /// Error is raised on the main thread, whichever thread detected the failure.
        /// </summary>
        private void OnError(ErrorType type)
        {
            InvokeOnMainThread(() =>
            {
                Error?.Invoke(this, type);
            });
        }
    }
}
