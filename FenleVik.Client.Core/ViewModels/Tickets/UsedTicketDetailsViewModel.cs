/*
 * Item for a ticket in use. Its token count and multiple flag are fixed when it is built.
 * ShowDetails opens the details page with the ticket id. TicketsViewModel sets the out-of-date
 * flag on each tick once the status is exhausted or expired.
 */
using FenleVik.Core.Helpers;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Tickets
{    
    public class UsedTicketDetailsViewModel : TicketDetailsViewModelBase
    {
        private MvxCommand showDetails;
        private bool isMultipleTicket;
        private bool isTicketOutOfDate;
        private int tokenCount;

        public UsedTicketDetailsViewModel(Ticket ticket, ProductInfo productInfo)
        {
            Ticket = ticket;
            ProductInfo = productInfo;

            // Read once here. Later ticket refreshes do not change it.
            TokenCount = TicketLifeManager.GetLastValidationTokenNumber(ticket);

            if (ticket.Type == Ticket.TicketType.Multiple)
            {
                IsMultipleTicket = true;
            }
        }

        public bool IsMultipleTicket
        {
            get => isMultipleTicket;
            private set => SetProperty(ref isMultipleTicket, value);
        }

        public bool IsTicketOutOfDate
        {
            get => isTicketOutOfDate;
            private set => SetProperty(ref isTicketOutOfDate, value);
        }

        public int TokenCount
        {
            get => tokenCount;
            private set => SetProperty(ref tokenCount, value);
        }

        public MvxCommand ShowDetails => showDetails ?? (showDetails = new MvxCommand(ShowDetailsImpl));

        private void ShowDetailsImpl()
        {
            ShowViewModelParam<TicketDetailsViewModel, int>(Ticket.Id);
        }

        /// <summary>
        /// Only ever sets the flag to true. Nothing here clears it.
        /// </summary>
        public void setTicketOutOfDate()
        {
            IsTicketOutOfDate = true;
        }
    }
}
