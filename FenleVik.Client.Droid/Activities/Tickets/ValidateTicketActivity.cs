/*
 * Runs the ticket validation screen. The heading states, in the right plural form, how many
 * tickets are planned for validation. Each validation error from the view model is mapped to a
 * string and shown in a dialog whose OK button runs ShowWallet.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Droid.Activities.Base;
using MvvmCross.Droid.Support.V7.AppCompat;


namespace FenleVik.Client.Droid.Activities
{
    [Activity(Label = "@string/ValidateTicket_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize,
        NoHistory = true)]
    public class ValidateTicketActivity : ActivityBase<ValidationViewModel>
    {
        protected override int LayoutResource => Resource.Layout.ValidateTicketView;
        protected override bool IsActionBarButtonEnable => true;
        protected override bool CanBeClearedFromHistory => true;
        protected override int LoadingMessageId => Resource.String.PleaseWaitView_Text;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var title = FindViewById<TextView>(Resource.Id.ValidateTicket_Title_Label);
            int format = Resource.Plurals.PlannedTicketsForValidation_Message;
            // GetQuantityString picks the plural form from ViewModel.Count and also formats Count
            // into the text, which is why Count is passed twice. In English, a count of 1 selects
            // the "one" form and a count of 3 the "other" form.
            string translation = Resources.GetQuantityString(format, ViewModel.Count, new Java.Lang.Object[] {ViewModel.Count});

            title.Text = translation;

            ViewModel.Error += OnViewModelError;
        }

        /// <summary>
        /// Maps each error type to one string id, then sends every case through the same ShowError
        /// dialog.
        /// </summary>
        private void OnViewModelError(object sender, ValidationViewModel.ErrorType error)
        {
            int message = 0;

            switch (error)
            {
                case ValidationViewModel.ErrorType.TicketValidatedPreviously:
                    message = Resource.String.Error_TicketAlreadyValidated;
                    break;
                case ValidationViewModel.ErrorType.ExpiredTicket:
                    message = Resource.String.Error_TicketExpired;
                    break;
                case ValidationViewModel.ErrorType.PreviousDayTicket:
                    message = Resource.String.Error_PreviousDayTicket;
                    break;
                case ValidationViewModel.ErrorType.WrongTicketType:
                    message = Resource.String.Error_WrongTicketType;
                    break;
                case ValidationViewModel.ErrorType.WrongDevice:
                    message = Resource.String.Error_WrongDevice;
                    break;
                case ValidationViewModel.ErrorType.StartingDate:
                    message = Resource.String.Error_ValidationBeforeStartingDate;
                    break;
                case ValidationViewModel.ErrorType.MaxConnectionsAllowed:
                    message = Resource.String.Error_MaxConnectionsAllowed;
                    break;
                case ValidationViewModel.ErrorType.UnknownError:
                    message = Resource.String.Error_Default;
                    break;
            }
            ShowError(message);

        }

        /// <summary>
        /// The dialog always uses the Error_Title heading. OK runs ShowWallet only when its
        /// CanExecute allows it, and there is no other button.
        /// </summary>
        private void ShowError(int stringid)
        {
            var dialog = new AlertDialog.Builder(this);

            string title = Resources.GetString(Resource.String.Error_Title);
            dialog.SetTitle(title);
            dialog.SetMessage(stringid);

            dialog.SetPositiveButton("OK", async (s,args)=>
            {
                if (ViewModel.ShowWallet.CanExecute())
                    await ViewModel.ShowWallet.ExecuteAsync();
            });

            dialog.Show();
        }
    }
}
