/*
 * Shows used tickets as a horizontal carousel in which each used-ticket view model becomes a
 * UsedTicketFragment page. Every change to Wallet.UsedTickets rebuilds the whole adapter from the
 * current collection. The pager is padded by 20% of the screen width on each side, with clipping
 * to padding turned off, so neighbouring pages show at the edges. The collection subscription is
 * paired with an unsubscribe in OnDestroyView.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Droid.Adapters;
using FenleVik.Client.Droid.Helpers;
using FenleVik.Client.Droid.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using System.Collections.Specialized;
using System.Linq;

namespace FenleVik.Client.Droid.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, true)]
    [Register("fenlevik.client.droid.fragments.TicketsFragment")]
    public class TicketsFragment : FragmentBase<TicketsViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_tickets;

        protected override int MenuPosition => 1;
        protected override int TitleId => Resource.String.nuts1_mytickets;

        /// <summary>
        /// Null when the layout has no pagerTickets view; UpdatePageViewer checks for that.
        /// </summary>
        private AutoHeightViewPager ViewPager { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            ViewPager = view.FindViewById<AutoHeightViewPager>(Resource.Id.pagerTickets);

            // Subscribed before the null check so that it always matches the unsubscribe in
            // OnDestroyView.
            ViewModel.Wallet.UsedTickets.CollectionChanged += OnUsedTicketsChanged;

            if (ViewPager == null)
            {
                return view;
            }

            var metrics = new Android.Util.DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            // A 1080 px wide screen gives 216 px on each side, leaving 648 px for the centre page.
            var padding = (int)(metrics.WidthPixels * 0.2);

            // With clipping off, pages draw into the padding, which makes the neighbouring pages
            // visible.
            ViewPager.SetClipToPadding(false);
            ViewPager.SetPadding(padding, 0, padding, 0);
            ViewPager.SetPageTransformer(false, new CarouselPageTransformer());
            // Keeps up to three pages on each side of the current one alive instead of recreating
            // them while swiping.
            ViewPager.OffscreenPageLimit = 3; // Asume First, Second and Third slots are always visible

            return view;
        }

        public override void OnDestroyView()
        {
            ViewModel.Wallet.UsedTickets.CollectionChanged -= OnUsedTicketsChanged;
            base.OnDestroyView();
        }

        /// <summary>
        /// Adds, removes and resets all rebuild the adapter in the same way.
        /// </summary>
        private void OnUsedTicketsChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdatePageViewer();

        private void UpdatePageViewer()
        {
            // Activity is null once the fragment is detached, and the adapter needs it.
            if (ViewPager == null || Activity == null) {
                return;
            }

            // Each page gets an empty title; the child fragment manager is used because the pages
            // are nested inside this fragment.
            var fragments = ViewModel.Wallet.UsedTickets.Select(
                vm => new MvxCachingFragmentStatePagerAdapter.FragmentInfo(string.Empty, typeof(UsedTicketFragment), vm));

            ViewPager.Adapter = new ViewPagerAdapter(Activity, ChildFragmentManager, fragments);
        }
    }
}
