/*
 * Lets the user pay a given amount, either with a new card through a hosted payment page or with
 * the card saved on the customer account, and manages that saved card. Initialize stores the
 * amount and loads the saved card, filling SavedCardType, SavedCardInfos and DoesSavedCardExist.
 * Next gets a payment page Uri from the sale service and navigates to PaymentViewModel.
 * UseSavedCardForPurchase pays directly, then refreshes catalog, cart and timed data before
 * showing the result. Failures become ErrorType values raised through the Error event on the main
 * thread, while access denials go to the base class handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Sale;
using FenleVik.Api.Models;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using FenleVik.Data.User;
using Customer = FenleVik.Data.User.Customer;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class PaymentMeanViewModel : InitViewModel<int>
    {
        public enum ErrorType
        {
            ProductNotYetOnSale,
            ProductOutOfSale,
            Unknown,
            Network,
            Payment,

            /// <summary>
            /// Each alias shares the value of the member it names, so a handler receives
            /// DeleteError as Unknown, NoInternet as Network and PaymentIncomplete as Payment and
            /// cannot tell them apart.
            /// </summary>
            DeleteError = Unknown,
            NoInternet = Network,
            PaymentIncomplete = Payment,
        }

        private readonly ISaleService saleService;
        private readonly ICustomerService customerService;
        private readonly IOfferService offerService;
        private MvxAsyncCommand<PaymentTypeViewModel> next;
        private MvxAsyncCommand useSavedCardForPurchase;
        private MvxAsyncCommand deleteCard;

        private MvxCommand showWarningDeleteCard;
        public MvxCommand ShowWarningDeleteCard
        {
            get { return showWarningDeleteCard ?? (showWarningDeleteCard = new MvxCommand(ShowWarningDeleteCardImpl)); }
        }
        private void ShowWarningDeleteCardImpl()
        {
            // The command only raises the flag; nothing in this class sets it back to false.
            this.ShowWarning = true;
        }

        private bool showWarning;
        public bool ShowWarning
        {
            get { return showWarning; }
            set { SetProperty(ref showWarning, value); }
        }

        private string savedCardInfos;
        public string SavedCardInfos
        {
            get { return savedCardInfos; }
            set { SetProperty(ref savedCardInfos, value); }
        }

        /// <summary>
        /// Set in Initialize and passed unchanged to both purchase paths.
        /// </summary>
        private int amount;

        private bool doesSavedCardExist;
        public bool DoesSavedCardExist
        {
            get { return doesSavedCardExist; }
            set
            {
                SetProperty(ref doesSavedCardExist, value);
                RaisePropertyChanged(() => DoesSavedCardExist);
            }
        }

        private bool saveCard;
        public bool SaveCard
        {
            get { return saveCard; }
            set { SetProperty(ref saveCard, value); }
        }

        private CardType savedCardType;
        public CardType SavedCardType
        {
            get { return savedCardType; }
            set { SetProperty(ref savedCardType, value); }
        }

        private string productOnError;
        public string ProductOnError
        {
            get { return productOnError; }
            set { SetProperty(ref productOnError, value); }
        }
        public PaymentMeanViewModel(ISaleService saleService, ICustomerService customerService, IOfferService offerService)
        {
            this.offerService = offerService;
            this.saleService = saleService;
            this.customerService = customerService;

            // Starts true and stays true until GetCustomerCard or a failed load clears it.
            this.DoesSavedCardExist = true;

            // Types and Types_CardSaved are separate collections holding the same three card types
            // in the same order.
            var types = new ObservableCollection<PaymentTypeViewModel>();
            types.Add(new PaymentTypeViewModel("Carte Bleue", CardType.CB));
            types.Add(new PaymentTypeViewModel("Visa", CardType.Visa));
            types.Add(new PaymentTypeViewModel("Mastercard", CardType.MasterCard));
            Types = types;

            var typesCard = new ObservableCollection<PaymentTypeViewModel>();
            typesCard.Add(new PaymentTypeViewModel("Carte Bleue", CardType.CB));
            typesCard.Add(new PaymentTypeViewModel("Visa", CardType.Visa));
            typesCard.Add(new PaymentTypeViewModel("Mastercard", CardType.MasterCard));
            Types_CardSaved = typesCard;
        }

        public event EventHandler<ErrorType> Error;

        public MvxAsyncCommand<PaymentTypeViewModel> Next
        {
            get
            {
                return next ?? (next = new MvxAsyncCommand<PaymentTypeViewModel>(NextImpl));
            }
        }

        public MvxAsyncCommand UseSavedCardForPurchase
        {
            get
            {
                return useSavedCardForPurchase ?? (useSavedCardForPurchase = new MvxAsyncCommand(UseSavedCardForPurchaseImpl));
            }
        }

        public ObservableCollection<PaymentTypeViewModel> Types { get; }

        public ObservableCollection<PaymentTypeViewModel> Types_CardSaved { get; }

        /// <summary>
        /// Turns on the base class timed updates, which UseSavedCardForPurchaseImpl forces after a
        /// purchase.
        /// </summary>
        protected override bool IsTimedUpdateEnable => true;

        /// <summary>
        /// As async void, the card load keeps running after Initialize returns; only the two caught
        /// exception types are turned into no saved card, and others escape the method.
        /// </summary>
        protected override async void Initialize(int param)
        {
            this.amount = param;
            try
            {
                await GetCustomerCard().ConfigureAwait(true);
            }
            catch (FenleVikApiException)
            {
                DoesSavedCardExist = false;
            }
            catch (FormatException)
            {
                // FormatException comes from DateTime.ParseExact in GetCustomerCard when the
                // stored card date does not match "MMyy".
                DoesSavedCardExist = false;
            }
        }

        private async Task NextImpl(PaymentTypeViewModel item, CancellationToken cancellationToken)
        {
            IsBusy = true;
            try
            {
                // The purchase Uri is fetched on the thread pool with the chosen card type, the
                // amount and the SaveCard flag; the token is passed both to Task.Run and to the
                // service call.
                var uri = await Task.Run(async () =>
                {
                    return await saleService.GetPurchaseUri(item.Type, this.amount, this.SaveCard, cancellationToken).ConfigureAwait(false);
                }, cancellationToken).ConfigureAwait(false);
                ShowViewModelParam<PaymentViewModel, Uri>(uri);
            }
            catch (ProductNotYetOnSaleException e)
            {
                // The product is taken as the second word of the message split on single spaces: a
                // message "A B C" gives "B".
                var parts = e.Message.Split(' ');
                ProductOnError = parts[1];
                OnError(ErrorType.ProductNotYetOnSale);
            }
            catch (ProductNotOnSaleAnyMoreException e)
            {
                var parts = e.Message.Split(' ');
                ProductOnError = parts[1];
                OnError(ErrorType.ProductOutOfSale);
            }
            catch (FenleVikNetworkException)
            {
                OnError(ErrorType.Network);
            }
            catch (AccessDeniedException e)
            {
                // Access denials raise no Error event and go to the base handler instead.
                await this.HandleUnauthorizedException().ConfigureAwait(false);
            }
            catch (PaymentException)
            {
                OnError(ErrorType.Payment);
            }
            catch (FenleVikApiException)
            {
                // Catch clauses are tried in order, so this general handler only gets API
                // exceptions the clauses above did not match; other exception types propagate, and
                // finally still resets IsBusy.
                OnError(ErrorType.Unknown);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task UseSavedCardForPurchaseImpl(CancellationToken cancellationToken)
        {
            IsBusy = true;
            try
            {
                // The saved-card purchase runs on the thread pool, and the steps after it run only
                // if it returns without throwing.
                await Task.Run(async () =>
                {
                    await saleService.PurchaseWithSavedCard(SavedCardType, this.amount, this.SaveCard, cancellationToken).ConfigureAwait(false);
                }, cancellationToken).ConfigureAwait(false);
                // These follow-up steps sit in the same try, so an API error from them goes
                // through the same handlers as a failure of the payment call itself.
                await offerService.CheckCatalogUpdateNeeded().ConfigureAwait(false);
                await saleService.SaveAndClearCart(this).ConfigureAwait(false);
                await TimedUpdateService.ForceAsync().ConfigureAwait(false);
                ShowViewModelParam<PurchaseCompletedViewModel, Models.PaymentStatus>(Models.PaymentStatus.Done);
            }
            catch (ProductNotYetOnSaleException e)
            {
                var parts = e.Message.Split(' ');
                ProductOnError = parts[1];
                OnError(ErrorType.ProductNotYetOnSale);
            }
            catch (ProductNotOnSaleAnyMoreException e)
            {
                var parts = e.Message.Split(' ');
                ProductOnError = parts[1];

                OnError(ErrorType.ProductOutOfSale);
            }
            catch (FenleVikNetworkException)
            {
                OnError(ErrorType.Network);
            }
            catch (AccessDeniedException e)
            {
                await this.HandleUnauthorizedException().ConfigureAwait(false);
            }
            catch (PaymentException)
            {
                // Unlike NextImpl, a payment failure here also navigates to the completed screen
                // with Refused status.
                OnError(ErrorType.Payment);
                ShowViewModelParam<PurchaseCompletedViewModel, Models.PaymentStatus>(Models.PaymentStatus.Refused);
            }
            catch (FenleVikApiException)
            {
                OnError(ErrorType.Unknown);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnError(ErrorType error)
        {
            // The event is raised on the main thread because callers may resume on a pool thread
            // after ConfigureAwait(false).
            InvokeOnMainThread(() => Error?.Invoke(this, error));
        }

        private async Task GetCustomerCard()
        {
            Customer customer = await customerService.GetCustomer().ConfigureAwait(true);
            // With no customer the method returns without changing DoesSavedCardExist.
            if (customer == null)
                return;

            // A card counts as saved only when last digits, date and type are all present;
            // otherwise DoesSavedCardExist is set to false.
            if (customer.CardLastTwoDigits != null &&
                customer.CardDate != null &&
                customer.CardType != null)
            {
                var expirationDate = DateTime.ParseExact(customer.CardDate, "MMyy", null);
                // Upper-casing makes the match case-insensitive; the upper-cased text is written
                // back onto the customer object and reused in SavedCardInfos, and unknown type
                // names fall back to CB.
                customer.CardType = customer.CardType.ToUpper();
                switch (customer.CardType)
                {
                    case "CB": SavedCardType = CardType.CB;
                        break;
                    case "VISA":
                        SavedCardType = CardType.Visa;
                        break;
                    case "MASTERCARD":
                        SavedCardType = CardType.MasterCard;
                        break;
                    default:
                        SavedCardType = CardType.CB;
                        break;
                }
                // Example: type "visa", digits "42" and date "0327" give "VISA     *****42
                // 3/2027", with no leading zero on the month and a four-digit year.
                SavedCardInfos = customer.CardType + "     *****" + customer.CardLastTwoDigits + "      " + expirationDate.Month.ToString() + "/" + expirationDate.Year.ToString();
                DoesSavedCardExist = true;
            }
            else
            {
                DoesSavedCardExist = false;
            }
        }

        public MvxAsyncCommand DeleteCard
        {
            get { return deleteCard ?? (deleteCard = new MvxAsyncCommand(DeleteCardImpl)); }
        }

        /// <summary>
        /// No IsBusy here, and a card already missing on the server counts as deleted, so the flag
        /// is cleared in both cases.
        /// </summary>
        private async Task DeleteCardImpl(CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(async () =>
                {
                    // The token goes to the service call only, not to Task.Run.
                    await customerService.DeleteCard(cancellationToken);
                }).ConfigureAwait(false);
                DoesSavedCardExist = false;
            }
            catch (Api.Exceptions.Customer.CardNotFoundException)
            {
                DoesSavedCardExist = false;
                return;
            }
            catch (FenleVikNetworkException)
            {
                OnError(ErrorType.Network);
            }
            catch (AccessDeniedException e)
            {
                await this.HandleUnauthorizedException().ConfigureAwait(false);
            }
            catch (FenleVikApiException)
            {
                OnError(ErrorType.Unknown);
            }
        }
    }
}
