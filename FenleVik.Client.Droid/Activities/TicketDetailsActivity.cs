/*
 * Shows a ticket's details in a ViewPager whose pages depend on the ticket state: an out-of-date
 * ticket gets only the info page, and any other ticket gets info and QR code pages. The pager is
 * built in OnCreate and rebuilt whenever the view model raises Initialized. Building is skipped
 * until the ticket and its product info are loaded. A text view about single or multiple card
 * validation is hidden for single tickets.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Fragments;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        Label = "@string/TicketDetails_Title",
        LaunchMode = LaunchMode.SingleTop,
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class TicketDetailsActivity : ActivityBase<TicketDetailsViewModel>
    {
        // Views
        private ViewPager viewPager;

        // Controlers
        private BindableProgress progress;

        #region Properties

        protected override int LayoutResource => Resource.Layout.TicketDetails;

        protected override bool IsActionBarButtonEnable => true;

        protected override int LoadingMessageId => Resource.String.TicketDetails_LoadingMessage;

        private ViewPager ViewPager => viewPager ?? (viewPager = FindViewById<ViewPager>(Resource.Id.viewpager));
        
        #endregion

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Subscribing before the direct call covers both orders: data already loaded when the
            // activity is created, and data that arrives later through Initialized.
            ViewModel.Initialized += (s, e) => { UpdatePageViewer(); };
            UpdatePageViewer();

            // Single/Multiple Card Validation View
            var singleView = FindViewById<TextView>(Resource.Id.ticketdetailsactivity_singlemulticard);
            // Visibility is set only here, from IsMultipleTicket as it stands at creation.
            if (!ViewModel.IsMultipleTicket)
            {
                singleView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Each call replaces the pager adapter with a new MvxCachingFragmentStatePagerAdapter, so
        /// the page set matches the latest IsOutOfDate value.
        /// </summary>
        private void UpdatePageViewer()
        {
            // Returns without touching the pager until both Ticket and ProductInfo exist, so calls
            // made before loading finishes do nothing.
            if (ViewPager == null || ViewModel.Ticket == null || ViewModel.ProductInfo == null)
            {
                return;
            }


            if (ViewModel.IsOutOfDate)
            {
                // Show just the info fragment.
                var fragmentInfoList = new[]
                {
                    new MvxCachingFragmentStatePagerAdapter.FragmentInfo(
                        string.Empty,
                        typeof(TicketDetailsInfoFragment),
                        ViewModel.InfoViewModel)
                };


                ViewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(this, SupportFragmentManager, fragmentInfoList);
            }
            else
            {
                // Show fragments
                var fragmentInfoList = new[]
                {
                    new MvxCachingFragmentStatePagerAdapter.FragmentInfo(
                        string.Empty,
                        typeof(TicketDetailsInfoFragment),
                        ViewModel.InfoViewModel),

                    new MvxCachingFragmentStatePagerAdapter.FragmentInfo(
                        string.Empty,
                        typeof(TicketDetailsQrcodeFragment),
                        ViewModel.QrcodeViewModel)
                };


                // Page 0 is the info fragment and page 1 the QR code fragment, each bound to its
                // own child view model.
                ViewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(this, SupportFragmentManager, fragmentInfoList);
            }

        }
    }
}
