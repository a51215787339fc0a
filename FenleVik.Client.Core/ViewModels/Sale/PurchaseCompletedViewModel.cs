/*
 * Shows the outcome of a payment, which arrives as the serialized navigation parameter and is
 * stored in Status. It exposes flags telling the view whether the payment was Done, Refused or
 * Canceled. Its commands navigate to the tickets, cart or orders screens, and StayOnPage reopens
 * this screen with the current status.
 */
using System.Threading.Tasks;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Tickets;
using MvvmCross.Core.ViewModels;
using FenleVik.Client.Core.Models.Messages;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class PurchaseCompletedViewModel : InitViewModel<PaymentStatus>
    {
        private IMvxCommand showTickets;

        public IMvxCommand ShowTickets => showTickets ?? (showTickets =
            new MvxCommand(() => ShowViewModel<TicketsViewModel>()));

        private IMvxCommand showCart;

        public IMvxCommand ShowCart => showCart ?? (showCart =
            new MvxCommand(() => ShowViewModel<CartViewModel>()));

        private IMvxCommand showInvoices;

        public IMvxCommand ShowInvoices => showInvoices ?? (showInvoices =
            new MvxCommand(() => ShowViewModel<OrdersViewModel>()));

        private IMvxCommand backToCart;

        /// <summary>
        /// Opens the same cart screen as ShowCart.
        /// </summary>
        public IMvxCommand BackToCart => backToCart ?? (backToCart =
            new MvxCommand(() => ShowViewModel<CartViewModel>()));



        private MvvmCross.Core.ViewModels.MvxAsyncCommand stayOnPage;
        public MvvmCross.Core.ViewModels.MvxAsyncCommand StayOnPage => stayOnPage ?? (stayOnPage =
            new MvxAsyncCommand(StayOnPageImpl));

        private PaymentStatus status;
        public PaymentStatus Status
        {
            get => status;
            // IsValid, IsError and IsCanceled are all derived from Status, so each is re-raised on
            // every assignment.
            private set
            {
                SetProperty(ref status, value);
                RaisePropertyChanged(() => IsError);
                RaisePropertyChanged(() => IsCanceled);
                RaisePropertyChanged(() => IsValid);
            }
        }

        public bool IsValid => Status == PaymentStatus.Done;
        
        public bool IsError => Status == PaymentStatus.Refused;
        
        public bool IsCanceled => Status == PaymentStatus.Canceled;
        
        protected override bool IsTimedUpdateEnable => true;

        protected override void Initialize(PaymentStatus param)
        {
            Status = param;
        }

        private async Task StayOnPageImpl()
        {
            // Opens a new instance with the same status, which reaches it serialized through
            // InitViewModel.Init.
            ShowViewModelParam<PurchaseCompletedViewModel, PaymentStatus>(Status);
        }

        private async Task ForceUpdateCatalog()
        {
            ShowViewModel<PurchaseCompletedViewModel>();
        }
    }
}
