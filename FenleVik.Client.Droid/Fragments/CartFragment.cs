/*
 * Cart page hosted inside MainViewModel's pager. On view creation it builds a progress helper tied
 * to the view model's IsBusy flag and subscribes to the view model's Error event. That
 * subscription is removed when the view is destroyed. Each ErrorType is turned into either an
 * alert dialog whose OK button refreshes the catalog, or a long toast. Errors about stock, sale
 * dates or limits call RefreshCatalog, while a network error calls ForceRefreshCatalog.
 */
using System;
using Android.Views;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Droid.Fragments;
using Android.App;
using MvvmCross.Droid.Shared.Attributes;
using FenleVik.Client.Core.ViewModels;
using Android.Widget;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Binding.BindingContext;
using FenleVik.Core;
using FenleVik.Client.Core.ViewModels.Base;
using System.Linq.Expressions;
using MvvmCross.Core.ViewModels;
using System.Text;

namespace FenleVik.Client.Droid.Fragments
{
    /// <summary>
    /// The fragment is shown in the pages container of the MainViewModel host, and the true flag
    /// asks for it to be added to the back stack.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.pages, true)]
    [global::Android.Runtime.Register("fenlevik.client.droid.fragments.CartFragment")]
    public class CartFragment : FragmentBase<CartViewModel>
    {
        /// <summary>
        /// Index of the cart entry in the main activity's menu, applied by FragmentBase when the
        /// page resumes.
        /// </summary>
        protected override int MenuPosition { get { return 3; } }

        protected override int TitleId { get { return Resource.String.lbl_cart_title; } }

        protected override int FragmentId { get { return Resource.Layout.CartFragment; } }
        
        /// <summary>
        /// Kept in a field so the progress helper bound to IsBusy stays referenced while the view
        /// exists.
        /// </summary>
        private BindableProgress progress;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // The helper is built against ViewModel.IsBusy, so loading feedback follows the view
            // model's busy state without extra calls.
            progress = BindableProgress.CreateAutoCancelableFromFragment(this, ViewModel, x => x.IsBusy);
            progress.SetMessage(Resource.String.lbl_loading_catalog);
            // This subscription is paired with the unsubscribe in OnDestroyView. Because the
            // instance is retained and its view can be rebuilt, that pairing keeps one handler per
            // view and avoids duplicate dialogs.
            ViewModel.Error += OnViewModelError;

            return view;
        }

        public override void OnDestroyView()
        {
            // The handler is detached before the base teardown, so no dialog is built against a
            // view that is going away.
            ViewModel.Error -= OnViewModelError;
            base.OnDestroyView();
        }
        
        /// <summary>
        /// Turns each cart error into user feedback. Dialogs always use the app name as title, and
        /// their OK button reloads the catalog so the cart reflects current stock and rules.
        /// </summary>
        private void OnViewModelError(object sender, CartViewModel.ErrorType error)
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this.Context);
            string title = this.Resources.GetString(Resource.String.app_name);

            switch (error)
            {
                case CartViewModel.ErrorType.NotEnoughQty:
                    string message = this.Resources.GetString(Resource.String.error_NotEnoughtTicket);
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("OK", async (s, args) => 
                    {
                        await ViewModel.RefreshCatalog.ExecuteAsync();
                    });
                    dialog.Show();
                    break;
                case CartViewModel.ErrorType.ProductNotYetOnSale:
                    message = this.Resources.GetString(Resource.String.error_ProductNotYetOnSale);
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("OK", async (s, args) =>
                    {
                        await ViewModel.RefreshCatalog.ExecuteAsync();
                    });
                    dialog.Show();
                    break;
                // A zone shortage shows the same message as a general shortage.
                case CartViewModel.ErrorType.NotEnoughQtyByZone:
                    message = this.Resources.GetString(Resource.String.error_NotEnoughtTicket);
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("OK", async (s, args) => 
                    {
                        await ViewModel.RefreshCatalog.ExecuteAsync();
                    });
                    dialog.Show();
                    break;
                case CartViewModel.ErrorType.ValidityEnded:
                    message = this.Resources.GetString(Resource.String.error_TicketDeadlinePassed);
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("OK", async (s, args) => 
                    {
                        await ViewModel.RefreshCatalog.ExecuteAsync();
                    });
                    dialog.Show();
                    break;
                case CartViewModel.ErrorType.TotalQuantityLimitExceeded:
                    message = this.Resources.GetString(Resource.String.error_ProductMaxSaleNumberReached);
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("OK", async (s, args) =>
                    {
                        await ViewModel.RefreshCatalog.ExecuteAsync();
                    });
                    dialog.Show();
                    break;
                case CartViewModel.ErrorType.AbsoluteQuantityLimitExceeded:
                    // Needs a Product stored under the PRODUCT key with a per-customer maximum;
                    // the cast and .Value throw if either is absent.
                    var formatId = Resource.Plurals.lbl_max_sales_reached;
                    var product = (FenleVik.Data.Offer.Product)this.ViewModel.ErrorParameters["PRODUCT"];
                    var max = product.MaxSaleNumberPerCustomer.Value;
                    // The first max selects the plural form and the second fills the number. For
                    // example, a max of 4 yields the plural sentence containing 4, followed by a
                    // space and the product name.
                    message = this.Resources.GetQuantityString(formatId, max, max);
                    message += " ";
                    message += product.Name;
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("OK", async (s, args) =>
                    {
                        await ViewModel.RefreshCatalog.ExecuteAsync();
                    });
                    dialog.Show();
                    break;
                case CartViewModel.ErrorType.NetworkError:
                    message = this.Resources.GetString(Resource.String.error_NetworkError);
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("OK", async (s, args) => 
                    {
                        // After a network error, the forced refresh is used instead of the plain
                        // RefreshCatalog used by the other dialogs.
                        await ViewModel.ForceRefreshCatalog.ExecuteAsync();
                    });
                    dialog.Show();
                    break;
                case CartViewModel.ErrorType.CrashVerifyAffectations:
                    // A failed profile check shows only a long toast and triggers no catalog
                    // refresh.
                    ErrorNotifier.ShowToast(this.Context, Resource.String.error_gettingProfil, ToastLength.Long);
                    break;
                // Payment and catalog-retrieval crashes share the generic unknown-error toast.
                case CartViewModel.ErrorType.Payment:
                case CartViewModel.ErrorType.CrashRetrieveCatalog:
                    ErrorNotifier.ShowToast(this.Context, Resource.String.error_unknown, ToastLength.Long);
                    break;
                default:
                    // Any ErrorType without a case here throws, so a new error kind must be given
                    // a branch.
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }
        }
    }
}
