/*
 * Binds the navigation drawer to MainViewModel. OnCreate inflates the menu and header, keeps the
 * header's text views, and subscribes to item selection and to view-model property changes. Any
 * property change redraws the whole header on the UI thread, and each menu item maps to one
 * view-model call or command. MenuPosition starts at -1, meaning no item; UpdateMenuPosition sets
 * it and checks the matching drawer item, so it needs OnCreate to have found the navigation view
 * first.
 */
using System.ComponentModel;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Widget;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities
{
    /// <summary>
    /// Host of the main pages (home, catalog, cart in <c>pages</c>; tickets, orders, profile in <c>content_frame</c>), with the main menu in its navigation drawer.
    /// </summary>
    [Activity(Label = "@string/app_name", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : ActivityBase<MainViewModel>
    {
        private NavigationView navigation;
        /// <summary>
        /// Header text views, found once in OnCreate and rewritten by UpdateHeader.
        /// </summary>
        private TextView name, profile, tickets, cart;

        protected override int LayoutResource => Resource.Layout.Main;

        /// <summary>
        /// Position in the main menu of the page shown.
        /// </summary>
        public int MenuPosition { get; private set; } = -1;

        /// <summary>
        /// The position is an index into the menu, not an item id: position 0 checks the first menu
        /// item.
        /// </summary>
        public void UpdateMenuPosition(int position)
        {
            MenuPosition = position;
            navigation.SetCheckedItem(navigation.Menu.GetItem(position).ItemId);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            navigation = FindViewById<NavigationView>(Resource.Id.nav_view);
            // The menu and header are inflated in code, so the header views exist only after
            // InflateHeaderView and must be looked up on the header view, not on the activity.
            navigation.InflateMenu(Resource.Menu.nav_menu);
            var header = navigation.InflateHeaderView(Resource.Layout.nav_header);
            name = header.FindViewById<TextView>(Resource.Id.nav_header_name);
            profile = header.FindViewById<TextView>(Resource.Id.nav_header_profile);
            tickets = header.FindViewById<TextView>(Resource.Id.nav_header_tickets);
            cart = header.FindViewById<TextView>(Resource.Id.nav_header_cart);
            navigation.NavigationItemSelected += OnNavigationItemSelected;

            // The subscription comes after the header views are found, because a change event
            // calls UpdateHeader, which writes to them.
            ViewModel.PropertyChanged += OnPropertyChanged;
            // Draws the header once now, since no change event has fired yet.
            UpdateHeader();
        }

        /// <summary>
        /// The update is posted to the UI thread, so events raised off that thread are handled too;
        /// the property name is ignored and the whole header is redrawn.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => RunOnUiThread(UpdateHeader);

        private void UpdateHeader()
        {
            // A null Name shows the anonymous label, and a null Profile shows the default-profile
            // label.
            name.Text = ViewModel.Name ?? GetString(Resource.String.NavHeader_Anonymous);
            profile.Text = ViewModel.Profile ?? GetString(Resource.String.NavHeader_DefaultProfile);
            // The count is passed twice, once to pick the plural form and once as the format
            // argument: 1 gives the singular text and 3 the plural text containing 3.
            tickets.Text = Resources.GetQuantityString(Resource.Plurals.NavHeader_Tickets, ViewModel.TicketsItemCount, ViewModel.TicketsItemCount);
            cart.Text = Resources.GetQuantityString(Resource.Plurals.NavHeader_Cart, ViewModel.CartItemCount, ViewModel.CartItemCount);
        }

        private void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            // Resource ids are constants, so they can serve as case labels; an item with any other
            // id does nothing.
            switch (e.MenuItem.ItemId)
            {
                case Resource.Id.nav_home: ViewModel.ShowHome(); break;
                case Resource.Id.nav_tickets: ViewModel.ShowMyTickets(); break;
                case Resource.Id.nav_catalog: ViewModel.ShowCatalog(); break;
                case Resource.Id.nav_cart: ViewModel.ShowCart(); break;
                // Profile and the immediate log-out run through commands and the other items
                // through plain methods; nav_logout calls ShowLogout, while nav_logout_now
                // executes LogOut directly.
                case Resource.Id.nav_profile: ViewModel.ShowProfile.Execute(null); break;
                case Resource.Id.nav_orders: ViewModel.ShowMyOrders(); break;
                case Resource.Id.nav_disclaimer: ViewModel.ShowDisclaimer(); break;
                case Resource.Id.nav_logout: ViewModel.ShowLogout(); break;
                case Resource.Id.nav_login: ViewModel.ShowLogin(); break;
                case Resource.Id.nav_logout_now: ViewModel.LogOut.Execute(null); break;
            }
        }
    }
}
