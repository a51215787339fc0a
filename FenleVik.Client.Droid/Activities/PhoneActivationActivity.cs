/*
 * Reports phone activation errors raised by the view model. After the base OnCreate, the activity
 * subscribes to the view model's Error event and maps each error kind to a message. Network and
 * unknown failures show a long toast, which fades on its own, while a wrong number, an SMS not
 * sent and a blacklisting each show a dialog with an OK button. AdjustResize shrinks the layout
 * when the soft keyboard opens.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        Label = "@string/PhoneActivation_Title",
        LaunchMode = LaunchMode.SingleTop,
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class PhoneActivationActivity : ActivityBase<PhoneActivationViewModel>
    {
        protected override int LayoutResource => Resource.Layout.PhoneActivation;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // The handler is added once per OnCreate and never removed here.
            ViewModel.Error += OnViewModelError;
        }

        private void OnViewModelError(object sender, PhoneActivationViewModel.PhoneActivationError error)
        {
            // Any error value not listed below shows nothing.
            switch (error)
            {
                case PhoneActivationViewModel.PhoneActivationError.Network:
                    // Network and unknown failures use a toast, which needs no user action.
                    ErrorNotifier.ShowToast(this, Resource.String.NetworkError, ToastLength.Long);
                    break;

                case PhoneActivationViewModel.PhoneActivationError.Unknown:
                    ErrorNotifier.ShowToast(this, Resource.String.UnknownError, ToastLength.Long);
                    break;

                case PhoneActivationViewModel.PhoneActivationError.WrongNumber:
                    // The three user-facing cases use a dialog that stays until the user taps OK,
                    // each with its own message resource.
                    ErrorNotifier.ShowErrorDialog(this, Resource.String.PhoneActivation_WrongNumber, Resource.String.OK);
                    break;

                case PhoneActivationViewModel.PhoneActivationError.SmsNotSent:
                    ErrorNotifier.ShowErrorDialog(this, Resource.String.PhoneActivation_SmsNotSend, Resource.String.OK);
                    break;

                case PhoneActivationViewModel.PhoneActivationError.Blacklisted:
                    ErrorNotifier.ShowErrorDialog(this, Resource.String.PhoneActivation_Blacklisted, Resource.String.OK);
                    break;
            }
        }
    }
}
