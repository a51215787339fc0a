/*
 * Runs the payment-method screen. The user picks a payment type from either list, confirms in a
 * dialog, and Next then runs with that type. Two pairs of radio buttons set ViewModel.SaveCard:
 * the first pair sets it directly, while the second asks before overwriting a saved card. Weak
 * subscriptions to DoesSavedCardExist and ShowWarning switch between the saved-card and no-card
 * layouts and open the delete-card dialog. Error events become toasts.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.WeakSubscription;
using MvvmCross.Binding.Droid.Views;


namespace FenleVik.Client.Droid.Activities.Sale
{
    [Activity(Label = "@string/PaymentMean_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, NoHistory = true)]
    public class PaymentMeanActivity : ActivityBase<PaymentMeanViewModel>
    {
        protected override int LayoutResource => Resource.Layout.PaymentMean;
        protected override bool IsActionBarButtonEnable => true;

        /// <summary>
        /// Kept in fields because a weak subscription lasts only as long as its token is
        /// referenced.
        /// </summary>
        private IDisposable savedCardExistToken;
        private IDisposable showWarningToken;

        private MvxCommand<PaymentTypeViewModel> selectType;
        /// <summary>
        /// Created once and shared by both list views, so a click in either list goes through the
        /// same confirmation dialog.
        /// </summary>
        private MvxCommand<PaymentTypeViewModel> SelectType => selectType ?? (selectType =
                                                                   new MvxCommand<PaymentTypeViewModel>(SelectTypeImpl));

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ViewModel.Error += OnViewModelError;

            // Later changes of DoesSavedCardExist re-run the layout switch, and changes of
            // ShowWarning may open the delete dialog. The starting state is applied just below, in
            // the same way OnSavedCardExist applies it.
            savedCardExistToken = ViewModel.WeakSubscribe(() => ViewModel.DoesSavedCardExist, (s, e) => OnSavedCardExist());
            showWarningToken = ViewModel.WeakSubscribe(() => ViewModel.ShowWarning, (s, e) => ShowWarningMessageDeleteCard());

            var doesSavedCardExistLayout = FindViewById<RelativeLayout>(Resource.Id.SavedCardExist_Layout);
            var doesSaveCardNotExistLayout = FindViewById<RelativeLayout>(Resource.Id.DoesNotSaveCardExist_Layout);
            var savedCardInfo = FindViewById<Button>(Resource.Id.SavedCard_Information);

            // Exactly one of the two layouts is visible. When a card is saved, its description
            // goes on the SavedCard_Information button.
            if (ViewModel.DoesSavedCardExist)
            {
                doesSaveCardNotExistLayout.Visibility = ViewStates.Gone;
                doesSavedCardExistLayout.Visibility = ViewStates.Visible;
                savedCardInfo.Text = ViewModel.SavedCardInfos;
            }
            else
            {
                doesSaveCardNotExistLayout.Visibility = ViewStates.Visible;
                doesSavedCardExistLayout.Visibility = ViewStates.Gone;
            }

            var legalTender = FindViewById<MvxListView>(Resource.Id.LegalTender_ListView);
            legalTender.ItemClick = SelectType;

            var allPaymentMeans = FindViewById<MvxListView>(Resource.Id.PaymentMeans_ListView);
            allPaymentMeans.ItemClick = SelectType;

            //RadioButtons partie 1
            var choose = FindViewById<RadioButton>(Resource.Id.DoesNotSaveResidualAmountTickets_RadioButton);
            var saveCard = FindViewById<RadioButton>(Resource.Id.SaveCard_RadioButton);
            // Each pair starts with its "do not save" button checked. Checking a button from code
            // does not raise Click, so the view model is not changed by this default.
            choose.Toggle();
            choose.Click += RadioButtonClick;
            saveCard.Click += RadioButtonClick;

            //RadioButtons partie 2
            var doNotSaveCard = FindViewById<RadioButton>(Resource.Id.DoesNotSaveCard_RadioButton);
            // This pair sits in the saved-card layout. Choosing SaveCard_RadioButton2 asks before
            // overwriting the card instead of setting SaveCard at once.
            var saveCard2 = FindViewById<RadioButton>(Resource.Id.SaveCard_RadioButton2);
            doNotSaveCard.Toggle();
            doNotSaveCard.Click += RadioButtonClick;
            saveCard2.Click += RadioButtonClick;
        }

        /// <summary>
        /// Product availability and delete failures all share the generic error toast. Any unlisted
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        private void OnViewModelError(object sender, PaymentMeanViewModel.ErrorType errorType)
        {
            switch (errorType)
            {
                case PaymentMeanViewModel.ErrorType.ProductNotYetOnSale:
                case PaymentMeanViewModel.ErrorType.ProductOutOfSale:
                case PaymentMeanViewModel.ErrorType.DeleteError:
                    ErrorNotifier.ShowToast(this, Resource.String.Error_Default, ToastLength.Long);
                    break;
                case PaymentMeanViewModel.ErrorType.NoInternet:
                    ErrorNotifier.ShowToast(this, Resource.String.Error_NoInternet, ToastLength.Long);
                    break;
                case PaymentMeanViewModel.ErrorType.PaymentIncomplete:
                    ErrorNotifier.ShowToast(this, Resource.String.PaiementIncomplete_text, ToastLength.Long);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(errorType), errorType, null);
            }
        }

        private void SelectTypeImpl(PaymentTypeViewModel item)
        {
            // Only Yes runs Next with the clicked payment type. No just closes the dialog.
            var dialog = new AlertDialog.Builder(this);

            dialog.SetTitle(Resource.String.PurchaseConfirmation_Title);
            dialog.SetMessage(Resource.String.PurchaseConfirmation_Message);
            dialog.SetPositiveButton(Resource.String.Yes, async (s, args) => { await ViewModel.Next.ExecuteAsync(item); });
            dialog.SetNegativeButton(Resource.String.No, (s, args) => { });

            dialog.Show();
        }

        /// <summary>
        ///     handle the radio buttons click event: the ViewModel is notified
        ///     of the selected option
        /// </summary>
        private void RadioButtonClick(object sender, EventArgs e)
        {
            // Each case returns early unless the clicked button is now checked. For example,
            // tapping SaveCard_RadioButton sets SaveCard to true, and tapping
            // DoesNotSaveCard_RadioButton sets it back to false.
            var rb = (RadioButton) sender;
            bool isChecked = rb.Checked;

            switch (rb.Id)
            {
                case Resource.Id.SaveCard_RadioButton2:
                    if (isChecked == false)
                        return;

                    // SaveCard is not set here. The dialog sets it on yes, or restores the other
                    // button on no.
                    ShowWarningMessageOverwriteCard();
                    break;

                case Resource.Id.DoesNotSaveResidualAmountTickets_RadioButton:
                    if (isChecked == false)
                        return;

                    ViewModel.SaveCard = false;
                    break;

                case Resource.Id.SaveCard_RadioButton:
                    if (isChecked == false)
                        return;
                    ViewModel.SaveCard = true;
                    break;

                case Resource.Id.DoesNotSaveCard_RadioButton:
                    if (isChecked == false)
                        return;
                    ViewModel.SaveCard = false;
                    break;
            }
        }

        /// <summary>
        /// Same visibility switch as in OnCreate, re-run on each change of DoesSavedCardExist. The
        /// views are looked up again each time.
        /// </summary>
        private void OnSavedCardExist()
        {
            var doesSavedCardExistLayout = FindViewById<RelativeLayout>(Resource.Id.SavedCardExist_Layout);
            var doesSaveCardNotExistLayout = FindViewById<RelativeLayout>(Resource.Id.DoesNotSaveCardExist_Layout);
            var savedCardInfo = FindViewById<Button>(Resource.Id.SavedCard_Information);

            if (ViewModel.DoesSavedCardExist)
            {
                doesSaveCardNotExistLayout.Visibility = ViewStates.Gone;
                doesSavedCardExistLayout.Visibility = ViewStates.Visible;
                savedCardInfo.Text = ViewModel.SavedCardInfos;
            }
            else
            {
                doesSaveCardNotExistLayout.Visibility = ViewStates.Visible;
                doesSavedCardExistLayout.Visibility = ViewStates.Gone;
            }
        }

        private void ShowWarningMessageDeleteCard()
        {
            string message = Resources.GetString(Resource.String.WarningCardDelete_Message);
            string title = Resources.GetString(Resource.String.WarningCard_Title);

            // The subscription fires on any change, including ShowWarning turning false, so the
            // dialog opens only when the new value is true. Choosing no resets ShowWarning to
            // false, which calls this method again without showing anything.
            if (ViewModel.ShowWarning)
            {
                var dialog = new AlertDialog.Builder(this);

                dialog.SetTitle(title);
                dialog.SetMessage(message);
                dialog.SetPositiveButton("oui",
                    (s, e) => { ViewModel.DeleteCard.ExecuteAsync(); });
                dialog.SetNegativeButton("non",
                    (s, e) =>
                    {
                        ViewModel.ShowWarning = false;
                    });

                dialog.Show();
            }
        }

        private void ShowWarningMessageOverwriteCard()
        {
            //gestion radioButtons
            var doNotSaveCard = FindViewById<RadioButton>(Resource.Id.DoesNotSaveCard_RadioButton);
            var saveCard2 = FindViewById<RadioButton>(Resource.Id.SaveCard_RadioButton2);

            //gestion message
            string message = Resources.GetString(Resource.String.WarningCardOverwrite_Message);
            string title = Resources.GetString(Resource.String.WarningCard_Title);

            var dialog = new AlertDialog.Builder(this);

            dialog.SetTitle(title);
            dialog.SetMessage(message);
            // Yes commits SaveCard = true. No puts the pair back to "do not save", so the checked
            // button matches SaveCard, which this flow left unchanged.
            dialog.SetPositiveButton("oui", (s, e) => { ViewModel.SaveCard = true; });

            dialog.SetNegativeButton("non",
                (s, e) =>
                {
                    saveCard2.Checked = false;
                    doNotSaveCard.Checked = true;
                });

            dialog.Show();
        }
    }
}
