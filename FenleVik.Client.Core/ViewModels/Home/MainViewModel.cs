/*
 * Backs the main shell: it shows the customer's name and profile, badge counts for the cart and
 * tickets, and navigation to the other screens. Init loads the ticket count, the cart count and
 * the customer details in that order. While visible, it listens to the timed update service and
 * the sale service and recounts on their events; OnHidden detaches the same handlers. After
 * ConfigureAwait(false) the code may run on any thread, so bound properties are written through
 * InvokeOnMainThread. A customer that cannot be loaded runs the LogOut command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private readonly ISaleService saleService;
        private readonly ITicketService ticketService;
        private readonly ICustomerService customerService;
        private readonly IOfferService offerService;
        private int cartItemCount;
        private int ticketsItemCount;
        private string name;
        private string profile;
        private IMvxCommand showProfile;
        private MvxAsyncCommand logOut;

        public MainViewModel(ISaleService saleService,ITicketService ticketService, ICustomerService customerService, IOfferService offerService)
        {
            this.saleService = saleService;
            this.ticketService = ticketService;
            this.customerService = customerService;
            this.offerService = offerService;
        }

        /// <summary>
        /// Badge count for the cart. It is set only from UpdateCartCount, inside a main-thread
        /// call, so bindings see the change.
        /// </summary>
        public int CartItemCount
        {
            get { return cartItemCount; }
            private set { SetProperty(ref cartItemCount, value); }
        }

        public int TicketsItemCount
        {
            get { return ticketsItemCount; }
            private set { SetProperty(ref ticketsItemCount, value); }
        }

        public string Name
        {
            get { return name; }
            private set { SetProperty(ref name, value); }
        }

        public string Profile
        {
            get { return profile; }
            private set { SetProperty(ref profile, value); }
        }

        public IMvxCommand ShowProfile => showProfile ?? (showProfile = new MvxCommand(ShowProfileImpl));

        public MvxAsyncCommand LogOut => logOut ?? (logOut = new MvxAsyncCommand(LogOutImpl));

        protected override bool IsTimedUpdateEnable => true;
        
        /// <summary>
        /// Awaits each step in turn, so both counts are set before the customer lookup, which may
        /// start a logout.
        /// </summary>
        public async Task Init()
        {
            await UpdateTicketsCount().ConfigureAwait(false);
            await UpdateCartCount().ConfigureAwait(false);
            await UpdateCustomerInformation().ConfigureAwait(false);
        }

        public void ShowCart()
        {
            ShowViewModel<CartViewModel>();
        }

        /// <summary>
        /// This async void wrapper lets the view call it without awaiting, but callers cannot
        /// observe its completion or its exceptions.
        /// </summary>
        public async void ShowCatalog()
        {
            await ShowCatalogImpl().ConfigureAwait(true);
        }

        public void ShowHome()
        {
            ShowViewModel<HomeViewModel>();
        }

        public void ShowMyTickets()
        {
            ShowViewModel<TicketsViewModel>();
        }

        public void ShowDisclaimer()
        {
            ShowViewModel<DisclaimerViewModel>();
        }

        public void ShowLogout()
        {
            ShowViewModel<LogoutViewModel>();
        }

        public void ShowLogin()
        {
            ShowViewModel<LogInViewModel>();
        }

        /// <summary>
        /// Subscribes only while visible, then refreshes the cart count at once so the badge is
        /// current even if no event arrives. OnHidden removes the same three handlers. Without that
        /// balance, a handler added twice would run twice per event.
        /// </summary>
        public override async void OnVisible()
        {
            base.OnVisible();
            TimedUpdateService.TicketsUpdated += OnTicketsUpdated;
            TimedUpdateService.CartUpdated += OnCartUpdated;
            saleService.CartUpdated += OnCartUpdated;
            await UpdateCartCount().ConfigureAwait(false);
        }

        public override void OnHidden()
        {
            base.OnHidden();
            TimedUpdateService.TicketsUpdated -= OnTicketsUpdated;
            TimedUpdateService.CartUpdated -= OnCartUpdated;
            saleService.CartUpdated -= OnCartUpdated;
        }

        public void ShowMyOrders()
        {
            ShowViewModel<OrdersViewModel>();
        }

        private void ShowProfileImpl()
        {
            ShowViewModel<MyProfileViewModel>();
        }

        private async void OnTicketsUpdated(object sender, IEnumerable<Ticket> tickets)
        {
            await UpdateTicketsCount(tickets).ConfigureAwait(false);
        }

        /// <summary>
        /// The two overloads share one name, and the compiler binds each CartUpdated event to the
        /// one matching its delegate signature. Both of them just recount the cart.
        /// </summary>
        private async void OnCartUpdated(object sender, EventArgs eventArgs)
        {
            await UpdateCartCount().ConfigureAwait(false);
        }

        private async void OnCartUpdated(object sender, IEnumerable<CartEntry> cartEntries)
        {
            await UpdateCartCount().ConfigureAwait(false);
        }

        /// <summary>
        /// The tickets argument, null by default, is handed to the ticket service unchanged. The
        /// resulting count is then written on the main thread.
        /// </summary>
        private async Task UpdateTicketsCount(IEnumerable<Ticket> tickets = null)
        {
            var count = await ticketService.GetTicketsCount(tickets).ConfigureAwait(false);
            InvokeOnMainThread(() => TicketsItemCount = count);
        }

        private async Task UpdateCartCount(IEnumerable<CartEntry> cartEntries = null)
        {
            var count = await saleService.GetCartItemCount(cartEntries).ConfigureAwait(false);
            InvokeOnMainThread(() => CartItemCount = count);
        }

        /// <summary>
        /// Errors for a missing customer or denied access are swallowed and leave customer null.
        /// Any other exception propagates to Init.
        /// </summary>
        private async Task UpdateCustomerInformation()
        {
            FenleVik.Data.User.Customer customer = null;
            try
            {
                 customer = await customerService.GetCustomer(false).ConfigureAwait(false);
            }
            catch (Api.Exceptions.Customer.CustomerNotFoundException) {}
            catch (Api.Exceptions.AccessDeniedException) {}

            // With no customer, the LogOut command runs if it can execute. The name, profile and
            // CustomerId keep their old values.
            if (customer == null)
            {
                if (LogOut.CanExecute())
                {
                    LogOut.Execute();
                }
                return;
            }

            AppSettings.CustomerId = customer.Id;

            // The name is shown only when both parts are non-empty: first "A" and last "B" give "A
            // B", while an empty last name gives null.
            var nameToDisplay = !string.IsNullOrEmpty(customer.FirstName) && !string.IsNullOrEmpty(customer.LastName) ? customer.FirstName + " " + customer.LastName : null;

            // Takes the first profile's name, or null when Profiles is null or empty.
            var profileToDisplay = customer.Profiles?.FirstOrDefault()?.Name;
            // Both properties are set in one main-thread call. Awaiting it keeps Init from
            // finishing before they are set.
            await InvokeOnMainThreadAsync(() =>
            {
                Name = nameToDisplay;
                Profile = profileToDisplay;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same routing as LogoutViewModel: true from the service leads to phone activation, and
        /// false leads to login.
        /// </summary>
        private async Task LogOutImpl()
        {
            if (await customerService.LogOut().ConfigureAwait(false))
            {
                ShowViewModel<PhoneActivationViewModel>();
            }
            else
            {
                ShowViewModel<LogInViewModel>();
            }
        }

        /// <summary>
        /// One category opens its products directly, several open the catalog, and zero does
        /// nothing.
        /// </summary>
        private async Task ShowCatalogImpl()
        {
            var categories = (await offerService.GetCategories().ConfigureAwait(false)).ToList();
            int count = categories.Count;
            if (count == 1)
            {
                ShowViewModelParam<ProductsViewModel,int>(categories.ElementAt(0).Id);
            }
            else if(count > 1)
            {
                ShowViewModel<CatalogViewModel>();
            }
        }

    }
}
