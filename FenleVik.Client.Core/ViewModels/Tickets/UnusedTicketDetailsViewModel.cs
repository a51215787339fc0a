/*
 * Item for a ticket not yet in use. It picks one date to show, and its Validate command opens the
 * token count screen with the ticket.
 */
using System;
using System.Windows.Input;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public class UnusedTicketDetailsViewModel : TicketDetailsViewModelBase
    {
        private ICommand validate;

        public UnusedTicketDetailsViewModel(Ticket ticket, ProductInfo productInfo)
        {
            Ticket = ticket;
            ProductInfo = productInfo;
            // default(DateTime) counts as unset. A season ticket with an ending date shows that
            // date. Otherwise a set cancellation date wins, and otherwise the expiration date is
            // shown. For example, a multiple ticket with both ending and cancellation dates shows
            // the cancellation date, in local time.
            if (Ticket.EndingDate != default(DateTime) && Ticket.Type == Ticket.TicketType.Season)
            {
                DateToShow = Ticket.EndingDate.ToLocalTime();
            }
            else if (Ticket.CancellationDate != default(DateTime))
            {
                DateToShow = Ticket.CancellationDate.ToLocalTime();
            }
            else
            {
                DateToShow = Ticket.ExpirationDate.ToLocalTime();
            }
        }

        public DateTime DateToShow { get; set; }

        public ICommand Validate => validate ?? (validate = new MvxCommand(ValidateImpl));

        private void ValidateImpl()
        {
            ShowViewModelParam<ValidateTicketCountViewModel, Ticket>(Ticket);
        }
    }
}
