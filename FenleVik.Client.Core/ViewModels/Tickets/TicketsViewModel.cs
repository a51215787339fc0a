/*
 * Lists the user's tickets in a wallet split into used, activated and idle groups. When the page
 * is shown, it subscribes to pushed ticket updates, starts a one-second timer and loads the
 * tickets. Loading synchronizes with the service, falls back to local tickets on API errors,
 * builds a new wallet with product info for each ticket, and copies it into the displayed Wallet
 * on the main thread. State moves from Loading to Visible, Empty or Error. Each tick refreshes the
 * used tickets, marks exhausted or expired ones, and re-sorts the wallet. OnHidden unsubscribes
 * and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Core;
using FenleVik.Core.Helpers;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;
using Timer = FenleVik.Core.Helpers.Timer;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public class TicketsViewModel : StateViewModel, IDisposable
    {
        /// <summary>
        /// Timer due time and period, in milliseconds.
        /// </summary>
        private const int UpdateInterval = 1000;
        private readonly ITicketService ticketService;
        private readonly IOfferService offerService;

        private Timer timer;
        private TicketsWallet wallet;

        private MvxAsyncCommand showCatalog;

        public TicketsViewModel(
            ITicketService ticketService,
            IOfferService offerService)
        {
            this.ticketService = ticketService;
            this.offerService = offerService;
            Wallet = new TicketsWallet();
        }

        public TicketsWallet Wallet
        {
            get => wallet;
            private set => SetProperty(ref wallet, value);
        }

        public MvxAsyncCommand ShowCatalog => showCatalog ?? (showCatalog = new MvxAsyncCommand(ShowCatalogImpl));

        /// <summary>
        /// True only when there is at least one used ticket and at least one activated or idle
        /// ticket. It is computed on each read, so callers raise its change by name after the
        /// wallet changes.
        /// </summary>
        public Boolean AreUsedAndUnusedTickets
        {
            get
            {
                return Wallet.UsedTickets.Count > 0 &&
                    (Wallet.ActivatedTickets.Count > 0 || Wallet.IdleTickets.Count > 0);
            }
        }

        public async override void OnVisible()
        {
            base.OnVisible();
            // The subscription starts before the load, so an update pushed during loading also
            // goes through SetTickets.
            TimedUpdateService.TicketsUpdated += OnTicketsUpdated;
            StartTimer();
            // OnVisible is async void. Initialize catches its own exceptions and sets State to
            // Error.
            await Initialize().ConfigureAwait(false);
        }

        public override void OnHidden()
        {
            base.OnHidden();
            TimedUpdateService.TicketsUpdated -= OnTicketsUpdated;
            StopTimer();
        }

        public void Dispose()
        {
            timer?.Dispose();
        }

        /// <summary>
        /// A retry reloads the list the same way the page does when it is shown.
        /// </summary>
        protected override async Task RetryLoadingImpl(CancellationToken cancellationToken = default(CancellationToken))
        {
            await Initialize().ConfigureAwait(false);
        }

        private async Task ShowCatalogImpl()
        {
            IEnumerable<Category> categories = await offerService.GetCategories().ConfigureAwait(false);
            IList<Category> cats;

            // A list is used as is. Any other sequence is copied once so that Count and ElementAt
            // do not enumerate it again.
            if (categories as IList<Category> != null)
            {
                cats = categories as IList<Category>;
            }
            else
            {
                cats = categories.ToList();
            }

            // With exactly one category, its products open directly. With several, the catalog
            // opens. With none, nothing happens.
            if (cats.Count == 1)
            {
                ShowViewModelParam<ProductsViewModel, int>(cats.ElementAt(0).Id);
            }
            else if (cats.Count > 1)
            {
                ShowViewModel<CatalogViewModel>();
            }
        }


        private async void OnTicketsUpdated(object sender, IEnumerable<Ticket> tickets)
        {
            try
            {
                await SetTickets(tickets).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The handler is async void, so any failure is turned into the Error state here
                // rather than thrown.
                State = ViewState.Error;
            }
        }

        private async Task SetTickets(IEnumerable<Ticket> data)
        {
            // A null list is ignored and State stays as it was.
            if (data == null)
            {
                return;
            }

            IList<Ticket> tickets;
            if (data as IList<Ticket> != null)
            {
                tickets = data as IList<Ticket>;
            }
            else {
                tickets = data.ToList();
            }
            TicketsWallet wallet = await GetWallet(tickets).ConfigureAwait(false);

            // An empty result sets Empty and leaves the displayed wallet untouched.
            if (wallet.Count() == 0)
            {
                State = ViewState.Empty;
                return;
            }

            // The existing Wallet object is kept and its contents replaced on the main thread.
            InvokeOnMainThread(() =>
            {
                Wallet.Replace(wallet);
                RaisePropertyChanged("AreUsedAndUnusedTickets");
            });

            // State is set right after queuing the replacement, so it may change before the
            // replacement runs.
            State = ViewState.Visible;
        }

        private async Task Initialize()
        {
            State = ViewState.Loading;
            // The wallet is cleared before fetching, so a failed or empty load shows no old
            // tickets.
            InvokeOnMainThread(() => Wallet.Clear());

            try
            {
                var tickets = await GetTickets().ConfigureAwait(false);
                await SetTickets(tickets).ConfigureAwait(false);
            }
            catch (Exception)
            {
                State = ViewState.Error;
            }
        }

        private async Task<IEnumerable<Ticket>> GetTickets()
        {
            IEnumerable<Ticket> tickets;
            try
            {
                // Synchronize runs on a pool thread. TicketNotFoundException sets Empty, and
                // AccessDeniedException sets Error. Other FenleVikApiException errors change no
                // state. All three fall back to the local GetTickets. SetTickets later sets State
                // again, so a non-empty fallback list ends as Visible. Other exceptions reach
                // Initialize and set Error.
                tickets = await Task.Run(async () => await ticketService.Synchronize()
                                                                        .ConfigureAwait(false))
                                    .ConfigureAwait(false);
            }
            catch (TicketNotFoundException)
            {
                State = ViewState.Empty;
                tickets = await Task.Run(async () => await ticketService.GetTickets()
                                                                        .ConfigureAwait(false))
                                    .ConfigureAwait(false);
            }
            catch (AccessDeniedException)
            {
                State = ViewState.Error;
                tickets = await Task.Run(async () => await ticketService.GetTickets()
                                                                        .ConfigureAwait(false))
                                    .ConfigureAwait(false);
            }
            catch (FenleVikApiException)
            {
                tickets = await Task.Run(async () => await ticketService.GetTickets()
                                                                        .ConfigureAwait(false))
                                    .ConfigureAwait(false);
            }

            return tickets;
        }

        private async Task<TicketsWallet> GetWallet(IEnumerable<Ticket> tickets)
        {
            var wallet = new TicketsWallet();
            // Tickets are processed one at a time, with one product info request each.
            // TicketLifeManager.Update runs before adding, so the wallet groups each ticket by its
            // current state.
            foreach (var ticket in tickets)
            {
                TicketLifeManager.Update(ticket);
                ProductInfo productInfo = await offerService.GetProductInfo(ticket.ProductId,
                                                                            ticket.ProfileId)
                                                            .ConfigureAwait(false);

                wallet.Add(ticket, productInfo);
            }

            return wallet;
        }

        private void StartTimer()
        {
            // The callback runs on a timer thread. OnTick moves the work to the main thread.
            timer = new Timer(_ => OnTick(),
                              null,
                              UpdateInterval,
                              UpdateInterval);
        }

        private void StopTimer()
        {
            if (timer == null)
            {
                return;
            }

            timer.Dispose();
            timer = null;
        }

        private void OnTick()
        {
            InvokeOnMainThread(UpdateUsedTickets);
        }

        private void UpdateUsedTickets()
        {
            // Every entry in UsedTickets is cast to UsedTicketDetailsViewModel.
            foreach (UsedTicketDetailsViewModel usedTicket in Wallet.UsedTickets)
            {
                usedTicket.Update();
                if (usedTicket.Ticket.Status == TicketStatus.Exhausted || usedTicket.Ticket.Status == TicketStatus.Expired)
                {
                    // The out-of-date flag is only set here and is never cleared.
                    usedTicket.setTicketOutOfDate();
                }
            }
            // Statuses may have changed this tick, so the wallet is re-sorted and the computed
            // flag raised.
            Wallet.Sort();
            RaisePropertyChanged("AreUsedAndUnusedTickets");
        }
    }
}
