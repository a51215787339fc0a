/*
 * Base for ticket view models. It holds the ticket, its product info and the display state derived
 * from them: status, remaining time and progress. Subclasses assign Ticket and ProductInfo. Update
 * recomputes all derived values through TicketLifeManager, and UpdateTime refreshes only the
 * remaining time. Update(other) copies state from another instance.
 */
using System;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Helpers;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public abstract class TicketDetailsViewModelBase : ViewModelBase
    {
        private Ticket ticket;
        private ProductInfo productInfo;
        private TicketStatus status;
        private TimeSpan remainingTime;
        private double progress;

        public Ticket Ticket
        {
            get => ticket;
            protected set => SetProperty(ref ticket, value);
        }

        public ProductInfo ProductInfo
        {
            get => productInfo;
            protected set => SetProperty(ref productInfo, value);
        }

        public TicketStatus Status
        {
            get => status;
            private set => SetProperty(ref status, value);
        }

        public TimeSpan RemainingTime
        {
            get => remainingTime;
            private set => SetProperty(ref remainingTime, value);
        }

        public double Progress
        {
            get => progress;
            private set => SetProperty(ref progress, value);
        }

        /// <summary>
        /// With no ticket, nothing changes. TicketLifeManager.Update runs first so that the use
        /// check and the values read below reflect the current state. Remaining time and progress
        /// change only while the ticket is in use, but Status is always copied.
        /// </summary>
        public void Update()
        {
            if (Ticket == null)
            {
                return;
            }

            TicketLifeManager.Update(Ticket);
            if (TicketLifeManager.IsUsed(Ticket, false))
            {
                RemainingTime = TicketLifeManager.GetRemainingTime(Ticket);
                // The fraction is scaled by 1000, so 0.25 becomes 250.
                Progress = TicketLifeManager.GetProgress(Ticket) * 1000d;
            }

            Status = Ticket.Status;
        }

        public void UpdateTime()
        {
            // This uses IsUsed with true, unlike Update's false, and does not call
            // TicketLifeManager.Update first.
            if (Ticket != null && TicketLifeManager.IsUsed(Ticket, true))
            {
                RemainingTime = TicketLifeManager.GetRemainingTime(Ticket);
            }
        }

        /// <summary>
        /// Copies the ticket reference and the three derived values. ProductInfo is not copied.
        /// </summary>
        public void Update(TicketDetailsViewModelBase other)
        {
            Ticket = other.Ticket;
            RemainingTime = other.RemainingTime;
            Progress = other.Progress;
            Status = other.Status;
        }
    }
}
