/*
 * Runs the screen that asks whether to sign up, and offers a skip action in the options menu only
 * when implicit accounts are enabled in AppSettings. Skipping runs the view model's Skip command
 * off the UI thread. Failures reported through SkipError become either an error dialog whose
 * button runs Reset or a long toast.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities.Base;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Core.ViewModels;
using FenleVik.Core.Helpers;
using Object = Java.Lang.Object;

namespace FenleVik.Client.Droid.Activities
{
    [Activity(
        Label = "@string/SignUpAsk_Title",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SignUpAskActivity : ActivityBase<SignUpAskViewModel>
    {
        protected override int LayoutResource => Resource.Layout.SignUpAsk;

        protected override bool CanBeClearedFromHistory => true;

        protected override int LoadingMessageId => Resource.String.CheckOldUser_AttemptingLoginMessage;

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (AppSettings.IsImplicitAccountEnable)
            {
                // Hiding action bar button if the only authentication method is by "CustomerCode/SecretCode".
                MenuInflater.Inflate(Resource.Menu.SignUpAsk, menu);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the skip item is handled here. The check comes before CanExecute, so a pressed
            // skip item is reported as handled even when the command cannot run.
            if (item.ItemId == Resource.Id.sign_up_ask_menu_item_skip)
            {
                if (ViewModel.Skip.CanExecute())
                {
                    // Task.Run moves the asynchronous Skip command to the thread pool, so the menu
                    // callback returns right away without awaiting it.
                    System.Threading.Tasks.Task.Run(async () => { await ViewModel.Skip.ExecuteAsync().ConfigureAwait(false); });
                }

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ViewModel.SkipError += (s, error) => ShowSkipError(error);
        }

        /// <summary>
        /// Maps a skip failure to feedback. A store configuration error opens a dialog whose button
        /// runs Reset when allowed, implicit access not enabled shows a long toast, and any other
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        private void ShowSkipError(SignUpAskViewModel.ErrorType error)
        {
            switch (error)
            {
                case SignUpAskViewModel.ErrorType.WrongStoreConfiguration:
                    ErrorNotifier.ShowErrorDialog(
                        this,
                        Resource.String.CheckOldUser_InitStoreConfigurationErrorMessage,
                        Resource.String.EnterDni_ErrorDialogTitle,
                        (s, args) =>
                        {
                            if (ViewModel.Reset.CanExecute())
                            {
                                ViewModel.Reset.Execute();
                            }
                        });
                    break;

                case SignUpAskViewModel.ErrorType.ImplicitAccessNotEnabled:
                    ErrorNotifier.ShowToast(this, Resource.String.AccessEnter_ImplicitAccessNotEnabled, ToastLength.Long);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }
        }
    }
}
