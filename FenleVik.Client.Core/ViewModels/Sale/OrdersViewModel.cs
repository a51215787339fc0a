/*
 * Loads the user's orders through the sale service, wraps each in an OrderViewModel and shows them
 * newest first. Along the way it switches the inherited ViewState between Loading, Empty and
 * Visible. Retrying after an error, by command or on reconnection, reruns LoadOrders. Invoice
 * download requests from each order are forwarded through this view model's own event, which is
 * raised on the main thread.
 */
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Extensions;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class OrdersViewModel : StateViewModel
    {
        private readonly ISaleService saleService;

        public event EventHandler<InvoiceInfo> DownloadInvoiceRequest;

        public ObservableCollection<OrderViewModel> Orders { get; }

        public OrdersViewModel(ISaleService saleService)
        {
            this.saleService = saleService;

            Orders = new ObservableCollection<OrderViewModel>();
        }

        protected override async Task RetryLoadingImpl(CancellationToken cancellationToken)
        {
            await LoadOrders(cancellationToken).ConfigureAwait(false);
        }

        private void OnOrdersUpdated(object sender, IEnumerable<Order> orders)
        {
            InvokeOnMainThread(() => { Orders.Clear(); });

            SetOrders(orders);
        }

        /// <summary>
        /// A null result marks the view Empty. A non-null result goes to SetOrders, which chooses
        /// between Empty and Visible.
        /// </summary>
        public async Task LoadOrders(CancellationToken cancellationToken = default)
        {
            State = ViewState.Loading;

            var orders = await Task.Run(async () =>
                await saleService.GetOrders(cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false);

            if (orders != null)
            {
                InvokeOnMainThread(() => { Orders.Clear(); });

                SetOrders(orders);
            }
            else
            {
                State = ViewState.Empty;
                return;
            }
        }

        private void SetOrders(IEnumerable<Order> orders)
        {
            if (Orders.Count() > 0)
            {
                InvokeOnMainThread(() =>
                {
                    CleanOrders();
                });
            }

            var vms = new List<OrderViewModel>();
            foreach (var order in orders)
            {
                // Each Order's date is converted to local time in place, before sorting, so both
                // the sort and the displayed dates use local time.
                order.Date = order.Date.ToLocalTime();
                var vm = new OrderViewModel(saleService, order);
                // Each order's invoice request is relayed, so the view only needs to subscribe to
                // this view model.
                vm.DownloadInvoiceRequest += (s, e) => { OnDownloadInvoiceRequest(e); };
                vms.Add(vm);
            }
            // Newest first: orders at 08:00, 10:00 and 09:00 appear as 10:00, 09:00, 08:00.
            vms = vms.OrderByDescending(x => x.Order.Date).ToList();

            // An empty non-null list reaches this point and is shown as Empty, just like a null
            // result.
            if (!vms.Any())
            {
                State = ViewState.Empty;
                return;
            }

            InvokeOnMainThread(() =>
            {
                Orders.AddRange(vms);
            });

            State = ViewState.Visible;
        }

        private void OnDownloadInvoiceRequest(InvoiceInfo info)
        {
            InvokeOnMainThread(() =>
            {
                DownloadInvoiceRequest?.Invoke(this, info);
            });
        }

        private void CleanOrders()
        {
            Orders.Clear();
        }
    }
}
