/*
 * Shows one ticket's details and keeps them current while the page is visible. Init reads the
 * ticket id from a JSON parameter. Initialize loads the ticket and its product info, builds the
 * info and QR code child view models, then sets Ticket and ProductInfo on the main thread and runs
 * one tick at once. While the page is visible, a one-second timer reloads the ticket, refreshes
 * status and remaining time, vibrates on a status change and closes the page when
 * TicketLifeManager.IsUsed(Ticket, true) is false. A 100 ms timer recomputes the last validation
 * time. OnHidden stops both timers and OnVisible creates new ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Helpers;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using Newtonsoft.Json;
using Plugin.Vibrate;
using Timer = FenleVik.Core.Helpers.Timer;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public class TicketDetailsViewModel : TicketDetailsViewModelBase, IInitViewModel<int>, IDisposable, ICancelable
    {
        private readonly IOfferService offerService;
        private readonly ITicketService ticketService;

        /// <summary>
        /// Both timers are null while the page is hidden. StartTimer creates them, and StopTimer or
        /// Dispose releases them.
        /// </summary>
        private Timer timer;
        private Timer lastValidationTimer;
        private DateTime time;
        private int tokenCount;
        private bool isMultipleTicket;
        private bool isOutOfDate;
        /// <summary>
        /// Holds the status seen at the last tick. SetPreviousState compares against it to decide
        /// whether to vibrate.
        /// </summary>
        private TicketStatus previousStatus;
        public TicketDetailsViewModel(IOfferService offerService, ITicketService ticketService)
        {
            this.offerService = offerService;
            this.ticketService = ticketService;
        }

        public event EventHandler Initialized;
        public event EventHandler GenerateQRCode;


        public DateTime Time
        {
            get => time;
            private set => SetProperty(ref time, value);
        }

        public int TokenCount
        {
            get => tokenCount;
            private set => SetProperty(ref tokenCount, value);
        }

        public bool IsMultipleTicket
        {
            get => isMultipleTicket;
            private set => SetProperty(ref isMultipleTicket, value);
        }

        public bool IsOutOfDate
        {
            get => isOutOfDate;
            private set => SetProperty(ref isOutOfDate, value);
        }

        public TicketDetailsInfoViewModel InfoViewModel { get; private set; }
        public TicketDetailsQrcodeViewModel QrcodeViewModel { get; private set; }
        protected override bool IsTimedUpdateEnable => true;

        public override void OnVisible()
        {
            base.OnVisible();
            // Each time the page becomes visible, new timers are created, so ticking resumes after
            // OnHidden.
            StartTimer();
        }

        public override void OnHidden()
        {
            base.OnHidden();
            StopTimer();
        }

        public void Dispose()
        {
            // The null checks are needed because OnHidden may already have released and cleared
            // both timers.
            timer?.Dispose();
            lastValidationTimer?.Dispose();
        }

        public async Task Init(string param)
        {
            // The parameter is a JSON number, for example "42" gives ticket id 42.
            var ticketId = JsonConvert.DeserializeObject<int>(param);
            await Initialize(ticketId).ConfigureAwait(false);
        }

        public void CancelCommands()
        {
            // Revalidate is cancelled only while it runs. IsBusy is cleared on the main thread in
            // every case.
            if (InfoViewModel != null && InfoViewModel.Revalidate.IsRunning)
            {
                InfoViewModel.Revalidate.Cancel();
            }
            InvokeOnMainThread(() => IsBusy = false);
        }

        private async Task Initialize(int ticketId)
        {
            // The continuations use ConfigureAwait(false) and may run off the main thread, so
            // IsBusy is set through the main thread.
            await InvokeOnMainThreadAsync(() => IsBusy = true).ConfigureAwait(false);
            var ticket = await ticketService.GetTicket(ticketId).ConfigureAwait(false);
            var productInfo = await offerService.GetProductInfo(ticket.ProductId, ticket.ProfileId).ConfigureAwait(false);
            // This is the status as loaded, taken before TicketLifeManager.Update. A status
            // changed by that update or by the first reload counts as a change on the first tick.
            previousStatus = ticket.Status;
            TicketLifeManager.Update(ticket);

            // Expired and Exhausted mark the ticket out of date. Every other status clears the
            // flag.
            if (ticket.Status == TicketStatus.Expired || ticket.Status == TicketStatus.Exhausted)
            {
                IsOutOfDate = true;
            }
            else
            {
                IsOutOfDate = false;
            }

            TokenCount = TicketLifeManager.GetLastValidationTokenNumber(ticket);

            // This flag is only ever set to true here and otherwise keeps its initial false.
            if (ticket.Type == Ticket.TicketType.Multiple)
            {
                IsMultipleTicket = true;
            }

            // The child view models are built before Ticket is assigned. createQRCode also raises
            // GenerateQRCode on the main thread.
            InfoViewModel = new TicketDetailsInfoViewModel(this, ticketService, ticket, productInfo);
            QrcodeViewModel = createQRCode(ticket, productInfo, TokenCount);

            // Ticket and ProductInfo are assigned on the main thread. OnTick runs right away so
            // the display does not wait for the first timer period, and Initialized is raised only
            // after these values are set.
            await InvokeOnMainThreadAsync(() =>
            {
                Ticket = ticket;
                ProductInfo = productInfo;
                OnTick();
                OnInitialized();
                IsBusy = false;
            }).ConfigureAwait(false);
        }

        private void OnInitialized() => Initialized?.Invoke(this, EventArgs.Empty);

        private void StartTimer()
        {
            // The first callback runs after 1000 ms and then every 1000 ms. Each one queues OnTick
            // on the main thread.
            timer = new Timer(_ =>
            {
                InvokeOnMainThread(OnTick);
            }, 
            null, 
            1000,
            1000);

            // Fires every 100 ms so the last validation time and remaining time update more
            // smoothly than the one-second tick.
            lastValidationTimer = new Timer(_ =>
            {
                InvokeOnMainThread(OnTickLastValidation);
            },
           null,
           100,
           100);
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            if (lastValidationTimer != null)
            {
                lastValidationTimer.Dispose();
                lastValidationTimer = null;
            }
        }

        private async Task RefreshTicket(int ticketId)
        {
            // ConfigureAwait(true) resumes on the calling context. Because OnTick runs on the main
            // thread, the properties below are set there.
            Ticket ticket = await ticketService.GetTicket(ticketId, CancellationToken.None).ConfigureAwait(true);
            // A null result leaves the current Ticket and IsOutOfDate unchanged.
            if (ticket != null)
            {
                TicketLifeManager.Update(ticket);
                if (ticket.Status == TicketStatus.Expired || ticket.Status == TicketStatus.Exhausted)
                {
                    IsOutOfDate = true;
                }
                else
                {
                    IsOutOfDate = false;
                }
                Ticket = ticket;
            }
        }

        private void OnTickLastValidation()
        {
            if (Ticket != null)
            {
                // Time comes from the last validation with its token and is converted to local
                // time.
                Time = TicketLifeManager.GetLastValidationDateWithToken(Ticket).ToLocalTime();
                UpdateTime();
            }
        }

        /// <summary>
        /// The order matters. The reload comes first, then Update recomputes status, remaining time
        /// and progress, then SetPreviousState compares the new status. If the ticket is no longer
        /// in use, the page closes and InfoViewModel is not updated.
        /// </summary>
        private async void OnTick()
        {
            if (Ticket != null)
            {
                try
                {
                    await RefreshTicket(Ticket.Id).ConfigureAwait(true);
                }
                catch (Exception)
                {
                    // Not read this time: the ticket shown stays until the next tick
                }
                Update();
                SetPreviousState();
                if (!TicketLifeManager.IsUsed(Ticket, true))
                {
                    Close();
                    return;
                }
                InfoViewModel.Update();           
            }
        }

        private void SetPreviousState()
        {
            // Vibrates for 500 ms when the status changed since the last tick, unless the new
            // status is Purchased.
            if (previousStatus != Ticket.Status &&  Ticket.Status != TicketStatus.Purchased) CrossVibrate.Current.Vibration(500);
            previousStatus = Ticket.Status;
        }

        public TicketDetailsQrcodeViewModel createQRCode(Ticket ticket, ProductInfo productInfo, int count)
        {
            InvokeOnMainThread(() => OnGenerate());
            return new TicketDetailsQrcodeViewModel(this, ticket, productInfo, count);
        }

        /// <summary>
        /// Updates the existing QrcodeViewModel in place with the ticket and returns that same
        /// instance.
        /// </summary>
        public TicketDetailsQrcodeViewModel updateQRCode(Ticket ticket, ProductInfo productInfo, int count)
        {
            QrcodeViewModel.UpdateQrCode(ticket);
            return QrcodeViewModel;
        }

        public void OnGenerate() => GenerateQRCode?.Invoke(this, EventArgs.Empty);
    }
}
