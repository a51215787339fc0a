/*
 * Holds the user's tickets as three observable lists of detail view models (used, activated and
 * idle) so that views can bind to each group. A single ticket enters through Add(Ticket,
 * ProductInfo), which picks a list from the ticket's status. A bulk add appends another wallet's
 * lists, each sorted first by a date. Sort later moves entries whose status has changed into the
 * list that now fits them, or drops removed ones. Replace clears all three lists before doing a
 * bulk add.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Core.Extensions;
using FenleVik.Core.Helpers;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;

namespace FenleVik.Client.Core.Models
{
    public class TicketsWallet
    {
        public TicketsWallet()
        {
            UsedTickets = new ObservableCollection<UsedTicketDetailsViewModel>();
            ActivatedTickets = new ObservableCollection<UnusedTicketDetailsViewModel>();
            IdleTickets = new ObservableCollection<UnusedTicketDetailsViewModel>();
        }

        public ObservableCollection<UsedTicketDetailsViewModel> UsedTickets { get; }
        public ObservableCollection<UnusedTicketDetailsViewModel> ActivatedTickets { get; }
        public ObservableCollection<UnusedTicketDetailsViewModel> IdleTickets { get; }

        public void Add(TicketsWallet wallet)
        {
            // Used tickets are ordered newest first by when their last validation ends, which is
            // the last validation date plus the duration. Example: a validation at 08:00 with a
            // 1-hour duration gives 09:00, which sorts ahead of one ending at 07:30. The ordering
            // applies to the incoming items.
            UsedTickets.AddRange(wallet.UsedTickets.OrderByDescending(x => TicketLifeManager.GetLastValidationDate(x.Ticket) + x.Ticket.Duration));
            // Activated tickets are ordered soonest first by the earlier of the expiration date
            // and the ending date, where a default DateTime counts as unset.
            ActivatedTickets.AddRange(wallet.ActivatedTickets.OrderBy(x => MinNotNull(x.Ticket.ExpirationDate, x.Ticket.EndingDate)));
            // Idle tickets are ordered by expiration date alone, earliest first.
            IdleTickets.AddRange(wallet.IdleTickets.OrderBy(x => x.Ticket.ExpirationDate));
        }

        public void Add(Ticket ticket, ProductInfo productInfo)
        {
            // Blocked and Activable go to the activated list, Unavailable and Used go to the used
            // list, and Idle goes to the idle list; any other status, such as Removed or
            // ValidationInProgress, adds nothing.
            switch (ticket.Status)
            {
                case TicketStatus.Blocked:
                    ActivatedTickets.Add(new UnusedTicketDetailsViewModel(ticket, productInfo));
                    break;
                case TicketStatus.Unavailable:
                    UsedTickets.Add(new UsedTicketDetailsViewModel(ticket, productInfo));
                    break;
                case TicketStatus.Used:
                    UsedTickets.Add(new UsedTicketDetailsViewModel(ticket, productInfo));
                    break;
                case TicketStatus.ValidationInProgressUnusedTicket:
                    var usedTicketDetailsViewModel = new UsedTicketDetailsViewModel(ticket, productInfo);
                    // This is the only case that calls Update on the new view model before adding
                    // it.
                    usedTicketDetailsViewModel.Update();
                    UsedTickets.Add(usedTicketDetailsViewModel);
                    break;
                case TicketStatus.Activable:
                    ActivatedTickets.Add(new UnusedTicketDetailsViewModel(ticket, productInfo));
                    break;
                case TicketStatus.Idle:
                    IdleTickets.Add(new UnusedTicketDetailsViewModel(ticket, productInfo));
                    break;
            }
        }

        public void Replace(TicketsWallet wallet)
        {
            // Clearing first means the wallet ends up holding exactly the incoming tickets, in the
            // bulk-add order.
            Clear();
            Add(wallet);
        }

        public void Clear()
        {
            UsedTickets.Clear();
            ActivatedTickets.Clear();
            IdleTickets.Clear();
        }

        public void Sort()
        {
            // Order matters here. SortUsed runs first, so items that SortActivated or SortIdle
            // later move into the used list are not re-examined in this call. Items that SortUsed
            // moves back into the activated list are then checked by SortActivated.
            SortUsed();
            SortActivated();
            SortIdle();
        }

        public int Count()
        {
            return ActivatedTickets.Count + UsedTickets.Count + IdleTickets.Count;
        }

        private void SortIdle()
        {
            // ToList takes a snapshot, so items can be removed from the observable collection
            // while the loop runs.
            foreach (var item in IdleTickets.ToList())
            {
                switch (item.Status)
                {
                    // An activable idle ticket moves as the same view model instance; every move
                    // into the used list builds a new UsedTicketDetailsViewModel from the ticket
                    // and its product info.
                    case TicketStatus.Activable:
                        IdleTickets.Remove(item);
                        ActivatedTickets.Add(item);
                        break;
                    case TicketStatus.Used:
                        IdleTickets.Remove(item);
                        UsedTickets.Add(new UsedTicketDetailsViewModel(item.Ticket, item.ProductInfo));
                        break;
                    case TicketStatus.ValidationInProgress:
                        IdleTickets.Remove(item);
                        UsedTickets.Add(new UsedTicketDetailsViewModel(item.Ticket, item.ProductInfo));
                        break;
                    // Removed tickets are dropped without being placed in another list.
                    case TicketStatus.Removed:
                        IdleTickets.Remove(item);
                        break;
                }
            }
        }

        private void SortActivated()
        {
            foreach (var item in ActivatedTickets.ToList())
            {
                switch (item.Status)
                {
                    // Both Used and ValidationInProgress send an activated entry to the used list.
                    case TicketStatus.Used:
                        ActivatedTickets.Remove(item);
                        UsedTickets.Add(new UsedTicketDetailsViewModel(item.Ticket, item.ProductInfo));
                        break;
                    case TicketStatus.ValidationInProgress:
                        ActivatedTickets.Remove(item);
                        UsedTickets.Add(new UsedTicketDetailsViewModel(item.Ticket, item.ProductInfo));
                        break;
                    case TicketStatus.Removed:
                        ActivatedTickets.Remove(item);
                        break;
                }
            }
        }

        private void SortUsed()
        {
            foreach (var item in UsedTickets.ToList())
            {
                switch (item.Status)
                {
                    // A used entry whose status is Activable again goes back to the activated list
                    // as a fresh unused view model.
                    case TicketStatus.Activable:
                        UsedTickets.Remove(item);
                        ActivatedTickets.Add(new UnusedTicketDetailsViewModel(item.Ticket, item.ProductInfo));
                        break;
                    case TicketStatus.Removed:
                        UsedTickets.Remove(item);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the earlier date while treating default(DateTime) as missing. Example: (default,
        /// t) gives t, (t1, t2) with t2 earlier gives t2, and two defaults give default.
        /// </summary>
        private static DateTime MinNotNull(DateTime t1, DateTime t2)
        {
            if (t1 == new DateTime()) return t2;
            if (t2 == new DateTime()) return t1;
            return t1 <= t2 ? t1 : t2;
        }
    }
}
