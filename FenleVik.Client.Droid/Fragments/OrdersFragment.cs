/*
 * Shows the order list, reloads it each time the fragment resumes, and downloads invoices when the
 * view model raises DownloadInvoiceRequest. The handler is attached in OnCreateView and detached
 * in OnDestroyView, so recreated views do not stack handlers. On Android 6.0 (API 23) and later,
 * storage permission is requested before the invoice URL is handed to Download.Invoice together
 * with the system DownloadManager.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Shared.Attributes;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace FenleVik.Client.Droid.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, true)]
    [Register("fenlevik.client.droid.fragments.OrdersFragment")]

    public class OrdersFragment : FragmentBase<OrdersViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_orders;

        protected override int MenuPosition => 5;
        protected override int TitleId => Resource.String.menu_orders;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Subscribed before the view is built; OnDestroyView removes the handler again.
            ViewModel.DownloadInvoiceRequest += OnDownloadInvoiceRequest;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            ViewModel.DownloadInvoiceRequest -= OnDownloadInvoiceRequest;
            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so returning to this screen from another one refreshes the
            // list.
            ViewModel.LoadOrders();
        }

        /// <summary>
        /// async void because it is an event handler; the download starts only after the permission
        /// request has completed.
        /// </summary>
        private async void OnDownloadInvoiceRequest(object sender, Core.Models.InvoiceInfo invoiceInfo)
        {
            // Runtime permission prompts exist only from API 23; older versions grant permissions
            // at install time.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            }

            var dm = (DownloadManager) Activity.GetSystemService(Android.Content.Context.DownloadService);
            var appName = GetString(Resource.String.nss1_archive);
            var description = GetString(Resource.String.nss1_order_description);
            Download.Invoice(dm, invoiceInfo.Url, invoiceInfo.InvoiceNumber, appName, description);
        }
    }
}
