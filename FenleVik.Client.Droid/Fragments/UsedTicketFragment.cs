/*
 * Shows the details of one used ticket as a carousel page. The downloaded label is hidden once, at
 * view creation, for tickets that are not multiple, and the out-of-date label is revealed when
 * IsTicketOutOfDate reports a change and is true. The weak subscription is disposed in
 * OnDestroyView.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.Tickets;
using MvvmCross.Platform.WeakSubscription;

namespace FenleVik.Client.Droid.Fragments
{
    [Register("fenlevik.client.droid.fragments.UsedTicketFragment")]
    public class UsedTicketFragment : FragmentBase<UsedTicketDetailsViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_ticket_details;

        private IDisposable outOfDateToken;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Descarga
            TextView descarga = view.FindViewById<TextView>(Resource.Id.tv_ticket_detail_downloaded);

            if (!ViewModel.IsMultipleTicket)
            {
                descarga.Visibility = ViewStates.Gone;
            }

            // The handler runs when the view model reports a change to IsTicketOutOfDate.
            outOfDateToken = ViewModel.WeakSubscribe(() => ViewModel.IsTicketOutOfDate, (s, e) => OnTicketOutOfDate());

            return view;
        }

        public override void OnDestroyView()
        {
            outOfDateToken.Dispose();
            base.OnDestroyView();
        }

        public void OnTicketOutOfDate()
        {
            TextView fueraDeFecha = View.FindViewById<TextView>(Resource.Id.tv_ticket_detail_outofdate);
            // The label is only ever made visible here; a later false value does not hide it
            // again.
            if (ViewModel.IsTicketOutOfDate)
            {
                fueraDeFecha.Visibility = ViewStates.Visible;
            }
        }
    }
}
