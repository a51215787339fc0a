/*
 * Lets the user choose how many tokens of a ticket to validate. Initialize stores the ticket,
 * loads its product info and starts the ticketService.AskForLocalizationPermission request. Count
 * starts at 1 and changes only through Increase and Decrease, whose CanExecute keeps it between 1
 * and the ticket's TokenCount. Next passes the ticket and the count to ValidationViewModel.
 */
using System;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models.Navigation;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public class ValidateTicketCountViewModel : InitAsyncViewModel<Ticket>
    {
        private readonly IOfferService offerService;
        private readonly ITicketService ticketService;

        private int count;
        private MvxCommand next;
        private MvxCommand permissionAsk;
        private MvxCommand decrease;
        private MvxCommand increase;
        private Ticket ticket;
        private ProductInfo productInfo;

        public ValidateTicketCountViewModel(IOfferService offerService,
                                            ITicketService ticketService)
        {
            this.offerService = offerService;
            this.ticketService = ticketService;
            Count = 1;
        }

        public int Count
        {
            get => count;

            // CanAdd and CanSubtract derive from Count, so every change re-evaluates both commands
            // and raises both properties. For example, with TokenCount 3, going from 2 to 3 makes
            // CanAdd false and disables Increase.
            private set
            {
                SetProperty(ref count, value);
                Increase.RaiseCanExecuteChanged();
                Decrease.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(CanAdd));
                RaisePropertyChanged(nameof(CanSubtract));
            }
        }

        public ProductInfo ProductInfo
        {
            get => productInfo;
            private set => SetProperty(ref productInfo, value);
        }

        public MvxCommand Next => next ?? (next = new MvxCommand(NextImpl));
        public MvxCommand PermissionAsk => permissionAsk ?? (permissionAsk = new MvxCommand(PermissionAskImpl));
        public MvxCommand Decrease => decrease ?? (decrease = new MvxCommand(SubtractImpl, () => CanSubtract));
        public MvxCommand Increase => increase ?? (increase = new MvxCommand(AddImpl, () => CanAdd));

        public Boolean CanSubtract => Count > 1;
        /// <summary>
        /// Reads ticket, which is assigned only in Initialize.
        /// </summary>
        public Boolean CanAdd => Count < ticket.TokenCount;

        protected override Boolean IsTimedUpdateEnable => true;

        protected override async Task Initialize(Ticket ticketParam)
        {
            ticket = ticketParam;
            ProductInfo = await offerService.GetProductInfo(ticket.ProductId, ticket.ProfileId).ConfigureAwait(false);
            // The permission request is not awaited, and any failure in it is swallowed.
            PermissionAskImpl();
        }

        private async void NextImpl()
        {
            // The chosen count travels with the ticket to the validation screen.
            var parameters = new TicketValidationInfo(ticket, Count);
            ShowViewModelParam<ValidationViewModel, TicketValidationInfo>(parameters);
        }

        private async void PermissionAskImpl()
        {
            try
            {
                await ticketService.AskForLocalizationPermission();
            }
            catch (Exception)
            {
            }
        }

        private void SubtractImpl()
        {
            Count--;
        }

        private void AddImpl()
        {
            Count++;
        }
    }
}
