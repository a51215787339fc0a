/*
 * Follows the hosted payment page opened from PaymentMeanViewModel: Initialize stores its Uri, and
 * the view reports each finished navigation through NavigationCompleted. The reported URL loses
 * its scheme and is compared with four host markers; a match moves to PurchaseCompletedViewModel
 * with the matching status, and any other URL is ignored so the page can keep navigating.
 */
using System;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class PaymentViewModel : InitViewModel<Uri>
    {
        /// <summary>
        /// Host prefixes that mark the payment outcome, compared case-insensitively against the
        /// start of the URL after its scheme.
        /// </summary>
        private const string SUCCESS = "success.checkout.example";
        private const string REFUSED = "refused.checkout.example";
        private const string CANCELED = "canceled.checkout.example";
        private const string WAIT = "wait.checkout.example";

        private readonly ISaleService saleService;
        private readonly IOfferService offerService;
        private readonly ICustomerService customerService;
        private MvxAsyncCommand<string> navigationCompleted;

        public PaymentViewModel(ISaleService saleService, IOfferService offerService, ICustomerService customerService)
        {
            this.saleService = saleService;
            this.offerService = offerService;
            this.customerService = customerService;
        }

        public Uri Uri { get; private set; }

        public MvxAsyncCommand<string> NavigationCompleted
        {
            get { return navigationCompleted ?? (navigationCompleted = new MvxAsyncCommand<string>(NavigationCompletedImpl)); }
        }


        protected override void Initialize(Uri param) => Uri = param;

        private async Task NavigationCompletedImpl(string url)
        {
            if(string.IsNullOrEmpty(url))
                return;

            var urlToParse = url;
            var lookUpStr = new[] { "http://", "http:/", "https://", "https:/" };
            foreach (var str in lookUpStr)
            {
                if (url.StartsWith(str, StringComparison.OrdinalIgnoreCase))
                {
                    urlToParse = url.Substring(str.Length);
                    break;
                }
            }

            // The markers are tested in this order and the first match wins.
            if (urlToParse.StartsWith(SUCCESS, StringComparison.OrdinalIgnoreCase))
            {
                IsBusy = true;
                try
                {
                    // After a successful payment the catalog check, cart save and clear, customer
                    // reload and timed update run in sequence, each awaited before the next.
                    await offerService.CheckCatalogUpdateNeeded().ConfigureAwait(false);
                    await saleService.SaveAndClearCart(this).ConfigureAwait(false);
                    await customerService.GetCustomer().ConfigureAwait(false);
                    await TimedUpdateService.ForceAsync().ConfigureAwait(false);
                }
                catch (FenleVikApiException)
                {
                    // The payment is done: what could not be refreshed now is on the next update
                }
                // The Done screen is shown even when one of the refresh steps failed with an API
                // error.
                ShowViewModelParam<PurchaseCompletedViewModel, Models.PaymentStatus>(Models.PaymentStatus.Done);
                IsBusy = false;
            }
            else if (urlToParse.StartsWith(REFUSED, StringComparison.OrdinalIgnoreCase))
            {
                ShowViewModelParam<PurchaseCompletedViewModel, Models.PaymentStatus>(Models.PaymentStatus.Refused);
            }
            else if (urlToParse.StartsWith(CANCELED, StringComparison.OrdinalIgnoreCase))
            {
                ShowViewModelParam<PurchaseCompletedViewModel, Models.PaymentStatus>(Models.PaymentStatus.Canceled);
            }
            else if (urlToParse.StartsWith(WAIT, StringComparison.OrdinalIgnoreCase))
            {
                ShowViewModelParam<PurchaseCompletedViewModel, Models.PaymentStatus>(Models.PaymentStatus.Wait);
            }
        }
    }
}
