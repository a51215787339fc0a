/*
 * Shows the end-of-purchase screen. It hides the action-bar button, takes its title from the view
 * model's payment status, and sends back presses to StayOnPage instead of closing.
 */
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities.Sale
{
    [Activity(Label = "@string/PurchaseCompleted_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, NoHistory = false)]
    public class PurchaseCompletedActivity : ActivityBase<PurchaseCompletedViewModel>
    {
        protected override int LayoutResource => Resource.Layout.Sale_PurchaseCompletedView;
        protected override bool IsActionBarButtonEnable => true;
        protected override bool CanBeClearedFromHistory => true;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarButton(false);

            int title;

            // Canceled and Error share the residual-amount title, while Ok and any unlisted status
            // get the completed title. For example, Pending gives
            // PendingTransactionCompleted_Title.
            switch (ViewModel.Status)
            {
                case PaymentStatus.Ok:
                    title = Resource.String.TransactionCompleted_Title;
                    break;
                case PaymentStatus.Pending:
                    title = Resource.String.PendingTransactionCompleted_Title;
                    break;
                case PaymentStatus.Canceled:
                case PaymentStatus.Error:
                    title = Resource.String.ResidualAmountTransactionCompleted_Title;
                    break;
                default:
                    title = Resource.String.TransactionCompleted_Title;
                    break;
            }
            Title = Resources.GetString(title);
        }

        /// <summary>
        /// Back never finishes the activity here. StayOnPage runs on a thread-pool task that is not
        /// awaited.
        /// </summary>
        public override void OnBackPressed()
        {
            Task.Run(async
                () => { await ViewModel.StayOnPage.ExecuteAsync().ConfigureAwait(false); });
        }
    }
}
