/*
 * Shows the payment page in the web view from WebViewActivityBase, loading the view model's Uri
 * and passing each URL change on to the view model.
 */
using Android.App;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Droid.Activities.Base;

namespace FenleVik.Client.Droid.Activities.Sale
{
    [Activity(Label = "@string/Payment_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, NoHistory = false)]
    public class PaymentActivity : WebViewActivityBase<PaymentViewModel>
    {
        protected override string Url => ViewModel.Uri.AbsoluteUri;
        protected override string ErrorMessage => GetString(Resource.String.Error_PaymentPageLoading);
        protected override string LoadingMessage => GetString(Resource.String.Payment_LoadingMessage1);

        /// <summary>
        /// Forwards each reported URL to NavigationCompleted only when CanExecute accepts it.
        /// Because this method is async void, the base class cannot await it.
        /// </summary>
        protected override async void OnUriChanged(string url)
        {
            if (ViewModel.NavigationCompleted.CanExecute(url))
                await ViewModel.NavigationCompleted.ExecuteAsync(url);
        }
    }
}
