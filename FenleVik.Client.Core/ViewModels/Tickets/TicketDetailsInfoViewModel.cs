/*
 * Drives the ticket detail tab that revalidates a ticket. Revalidate is enabled only when the
 * ticket's status allows it. Running it marks the parent busy and calls the ticket service on a
 * worker thread. Each known failure maps to an ErrorType raised through Error on the main thread.
 * On success it stores the new validation and asks the parent to redraw the QR code. Update
 * refreshes the shared fields from the parent and re-evaluates the command.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Exceptions.Customer;
using FenleVik.Api.Exceptions.Ticket;
using FenleVik.Business.Services;
using FenleVik.Core.Helpers;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public class TicketDetailsInfoViewModel : TicketDetailsViewModelBase
    {
        private readonly ITicketService ticketService;
        private readonly TicketDetailsViewModel parent;
        private MvxAsyncCommand revalidate;
        private bool allowValidationInConnection;
        public bool AllowValidationInConnection
        {
            get { return allowValidationInConnection; }
            set { SetProperty(ref allowValidationInConnection, value); }
        }

        public TicketDetailsInfoViewModel(TicketDetailsViewModel parent, ITicketService ticketService, Ticket ticket, ProductInfo productInfo)
        {
            this.parent = parent;
            this.ticketService = ticketService;
            // Writes the field directly, so no change notification is raised during construction.
            this.allowValidationInConnection = AppSettings.IsValidationConnectionEnable;
            Ticket = ticket;
            ProductInfo = productInfo;
            Update();
        }

        public MvxAsyncCommand Revalidate => revalidate ?? (revalidate = new MvxAsyncCommand(RevalidateImpl, CanRevalidateImpl));
        public bool CanRevalidate => CanRevalidateImpl();

        public bool CanRevalidateImpl()
        {
            // True only for ValidationInClientConnNeeded and ValidationOk; any other status
            // disables Revalidate.
            return Ticket.Status == TicketStatus.ValidationInClientConnNeeded  || Ticket.Status == TicketStatus.ValidationOk ;
        }

        public void Update()
        {
            Update(parent);
            // Raised after Update(parent), so the command reads the refreshed Ticket.Status.
            Revalidate.RaiseCanExecuteChanged();
        }

        private async Task RevalidateImpl(CancellationToken cancellationToken)
        {
            InvokeOnMainThread(() => parent.IsBusy = true);

            Validation validation = null;

            int tokenCount = 0;
            try
            {
                // Task.Run moves the call off the caller's thread, and the same token cancels both
                // the scheduling and the validation.
                validation = await Task.Run(async () =>
                {
                    return await ticketService.Validate(Ticket.Id, tokenCount, cancellationToken).ConfigureAwait(false);
                }, cancellationToken).ConfigureAwait(false);
            }
            catch (ValidationBeforeStartingDateException)
            {
               OnViewModelError(ErrorType.StartingDate);
            }
            catch (TicketNotFoundException)
            {
                OnViewModelError(ErrorType.Unknown);
            }
            catch (InvalidParameterException)
            {
                OnViewModelError(ErrorType.NoToken);
            }
            catch (MaximumConnectionsAllowedException)
            {
                OnViewModelError(ErrorType.MaxConnectionsAllowed);
            }
            catch (TicketValidationException)
            {
                OnViewModelError(ErrorType.BadStatus);
            }
            catch (NotEnoughTokenException)
            {
                OnViewModelError(ErrorType.NotEnoughTokens);
            }
            catch (FenleVikApiException) { OnViewModelError(ErrorType.Unknown); }
            catch (TaskCanceledException) { }
            finally
            {
                // Runs on success and on failure alike. validation is non-null only when Validate
                // returned, and the busy flag is cleared in every case.
                if (validation != null)
                {
                    Ticket.Validations.Add(validation);
                    parent.updateQRCode(Ticket, ProductInfo, TicketLifeManager.GetLastValidationTokenNumber(Ticket));
                }
                InvokeOnMainThread(() => parent.IsBusy = false);

            }
        }

        public event EventHandler<ErrorType> Error;

        private void OnViewModelError(ErrorType error)
        {
            InvokeOnMainThread(() => Error?.Invoke(this, error));
        }

        /// <summary>
        /// The last five names reuse the first values: InvalidBarcode equals StartingDate (1) and
        /// TicketValidationDenied equals MaxConnectionsAllowed (5). A handler therefore cannot tell
        /// the paired names apart.
        /// </summary>
        public enum ErrorType
        {
            Unknown,
            StartingDate,
            BadStatus,
            NoToken,
            NotEnoughTokens,
            MaxConnectionsAllowed,

            InvalidBarcode = StartingDate,
            TicketValidationEnded = BadStatus,
            RFIDValidationFailed = NoToken,
            ProductValidationEnded = NotEnoughTokens,
            TicketValidationDenied = MaxConnectionsAllowed
        }
    }
}
