/*
 * Wraps one Order for display and turns the DownloadInvoice command into an event: the command
 * asks ISaleService for the invoice URL of the order's Id and raises DownloadInvoiceRequest with
 * that URL and Id, leaving the download itself to whichever view subscribes.
 */
using System;

using FenleVik.Business.Services;
using FenleVik.Data.Cart;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.Models;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class OrderViewModel
    {
        private readonly ISaleService saleService;
        private IMvxCommand downloadInvoice;

        public OrderViewModel(ISaleService saleService, Order order)
        {
            this.saleService = saleService;
            Order = order;
        }
        public event EventHandler<InvoiceInfo> DownloadInvoiceRequest;

        public Order Order { get; }

        public IMvxCommand DownloadInvoice
        {
            get
            {
                // Created on first access and cached, so every later read returns the same command
                // instance.
                return downloadInvoice ?? (downloadInvoice = new MvxCommand(DownloadInvoiceImpl));
            }
        }

        private void DownloadInvoiceImpl()
        {
            var invoiceUrl = saleService.GetInvoiceUrl(Order.Id);
            OnDownloadInvoiceRequest(new InvoiceInfo(invoiceUrl, Order.Id));
        }

        private void OnDownloadInvoiceRequest(InvoiceInfo invoiceInfo)
        {
            DownloadInvoiceRequest?.Invoke(this, invoiceInfo);
        }
    }
}
