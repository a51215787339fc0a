/*
 * Validates a ticket for a given count and reports the outcome: success opens TicketsViewModel,
 * and a known failure raises Error with an ErrorType on the main thread. Initialize must run
 * first, since it stores the ticket and count that Validate uses and loads the Product and Profile
 * for display. IsBusy is set for the duration of the service call and reset in finally.
 * CancelCommands can stop a running validation, which then ends silently.
 */
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models.Navigation;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;
using System;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public class ValidationViewModel : InitAsyncViewModel<TicketValidationInfo>, ICancelable
    {
        /// <summary>
        /// The last four members are aliases sharing the values of earlier ones, e.g. ExpiredTicket
        /// equals BadStatus. Error handlers therefore cannot tell an alias from its original, and a
        /// switch may not use both as case labels.
        /// </summary>
        public enum ErrorType
        {
            Unknown,
            StartingDate,
            BadStatus,
            NoToken,
            NotEnoughTokens,
            MaxConnectionsAllowed,
            /// <summary>
            /// PreviousDayTicket and WrongDevice are not raised by ValidateImpl.
            /// </summary>
            PreviousDayTicket,
            WrongDevice,

            UnknownError = Unknown,
            ExpiredTicket = BadStatus,
            WrongTicketType = NoToken,
            TicketValidatedPreviously = NotEnoughTokens
        }

        private readonly IOfferService offerService;
        private readonly ITicketService ticketService;

        private Ticket ticket;

        private MvxAsyncCommand validate;
        private MvxAsyncCommand showWallet;

        public ValidationViewModel(IOfferService offerService, ITicketService ticketService)
        {
            this.offerService = offerService;
            this.ticketService = ticketService;
        }

        public int Count { get; private set; }

        public Product Product { get; private set; }

        public Profile Profile { get; private set; }

        public MvxAsyncCommand Validate
        {
            get { return validate ?? (validate = new MvxAsyncCommand(ValidateImpl)); }
        }

        public MvxAsyncCommand ShowWallet
        {
            get { return showWallet ?? (showWallet = new MvxAsyncCommand(ShowWalletImpl)); }
        }

        protected override bool IsTimedUpdateEnable
        {
            get { return true; }
        }

        /// <summary>
        /// IsBusy is cleared even when no validation was running.
        /// </summary>
        public void CancelCommands()
        {
            if (Validate.IsRunning)
            {
                Validate.Cancel();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Occured when an error occured during the validation of a ticket.
        /// </summary>
        public event EventHandler<ErrorType> Error;

        protected override async Task Initialize(TicketValidationInfo validationInfo)
        {
            ticket = validationInfo.Ticket;
            Count = validationInfo.Count;
            Product = await offerService.GetProduct(validationInfo.Ticket.ProductId).ConfigureAwait(false);
            Profile = await offerService.GetProfile(validationInfo.Ticket.ProfileId).ConfigureAwait(false);
        }

        /// <summary>
        /// Each handled exception maps to one ErrorType and returns before the navigation;
        /// exceptions not caught here propagate after finally resets IsBusy. Cancellation through
        /// CancelCommands surfaces as TaskCanceledException and ends with neither an error nor
        /// navigation.
        /// </summary>
        private async Task ValidateImpl(System.Threading.CancellationToken cancellationToken)
        {
            IsBusy = true;
            try
            {
                await ticketService.Validate(ticket.Id, Count, cancellationToken).ConfigureAwait(false);
            }
            catch (ValidationBeforeStartingDateException)
            {
                OnError(ErrorType.StartingDate);
                return;
            }
            catch (TicketNotFoundException)
            {
                // A missing ticket is reported as Unknown rather than with a value of its own.
                OnError(ErrorType.Unknown);
                return;
            }
            catch (InvalidParameterException)
            {
                OnError(ErrorType.NoToken);
                return;
            }
            catch (MaximumConnectionsAllowedException)
            {
                OnError(ErrorType.MaxConnectionsAllowed);
                return;
            }
            catch (TicketValidationException)
            {
                OnError(ErrorType.BadStatus);
                return;
            }
            catch (Api.Exceptions.Ticket.NotEnoughTokenException)
            {
                OnError(ErrorType.NotEnoughTokens);
                return;
            }
            catch (TaskCanceledException)
            {
                // Do nothing, the task has been canceled
                return;
            }
            finally
            {
                IsBusy = false;
            }

            // Succeeded
            ShowViewModel<TicketsViewModel>();
        }

        private async Task ShowWalletImpl(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                ShowViewModel<TicketsViewModel>();
            }
            catch (TaskCanceledException)
            {
                // Do nothing, the task has been canceled
            }
        }

        /// <summary>
        /// Error is raised through InvokeOnMainThread so subscribers can update the UI; with no
        /// subscribers nothing happens.
        /// </summary>
        private void OnError(ErrorType error)
        {
            InvokeOnMainThread(() => Error?.Invoke(this, error));
        }
    }
}
