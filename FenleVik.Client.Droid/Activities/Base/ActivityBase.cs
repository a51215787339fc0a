using System;
using System.ComponentModel;
using FenleVik.Client.Core.Models.Messages;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Android.Widget;
using FenleVik.Client.Core;
using FenleVik.Core.Loggers;
using Android.Support.V7.Widget;
using Android.Content.PM;
using Plugin.Permissions;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace FenleVik.Client.Droid.Activities.Base
{
    /// <summary>
    /// Base class for all activities. Type of expected viewmodel is determined via by TViewModel.
    /// </summary>
    public abstract class ActivityBase<TViewModel> : MvxCachingFragmentCompatActivity<TViewModel> where TViewModel : ViewModelBase
    {
        private IMvxMessenger messengerHub;
        private MvxSubscriptionToken closeToken;
        private BindableProgress accessDeniedProgress;
        private BindableProgress busyProgress;
        private Android.App.AlertDialog connectionDialog;

        /// <summary>
        /// Activity constructor.
        /// </summary>
        protected ActivityBase()
        {
            // GetType returns the concrete subclass, so each activity logs under its own type.
            Log = LogManager.DefaultConfiguration.GetFor(this.GetType());
        }

        /// <summary>
        /// Layout resource id of this activity.
        /// </summary>
        protected abstract int LayoutResource { get; }

        public Toolbar Toolbar { get; set; }

        /// <summary>
        /// Logger for this activity.
        /// </summary>
        protected Logger Log { get; }

        /// <summary>
        /// Wenn diese Property auf true gesetzt wird gibt es einen UP Button im Kopf der Seite mit
        /// diesem läßt sich ein Event auslösen welches den nächsten Page in der Seitenhierarchie aufruft
        /// </summary>
        protected virtual bool IsActionBarButtonEnable => false;

        /// <summary>
        /// When true, OnCreate subscribes to CloseMessage, so another screen can finish this
        /// activity.
        /// </summary>
        protected virtual bool CanBeClearedFromHistory => false;

        /// <summary>
        /// Subclasses override this to change the text of the busy indicator.
        /// </summary>
        protected virtual int LoadingMessageId => Resource.String.Common_Title_Loading;

        /// <summary>
        /// Write-only. It needs Toolbar, which is set only when the layout has a toolBar view, so
        /// use it after OnCreate.
        /// </summary>
        protected int ActionBarIcon
        {
            set => Toolbar.SetNavigationIcon(value);
        }

        /// <summary>
        /// Get the default messenger hub. Used for activities messaging other activities.
        /// </summary>
        protected IMvxMessenger MessengerHub => messengerHub ?? (messengerHub = Mvx.Resolve<IMvxMessenger>());

        /// <summary>
        /// Forwards permission results to Plugin.Permissions so its pending permission requests
        /// complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Called when activity is created by the system.
        /// </summary>
        /// <param name="bundle">Saved state bundle or <c>null</c></param>
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            // Base setup runs first because ViewModel is used below.
            base.OnCreate(bundle);

            // The layout must be inflated before any FindViewById call, here and in subclasses.
            SetContentView(LayoutResource);

            // Toolbar will now take on default actionbar characteristics
            Toolbar = FindViewById<Toolbar>(Resource.Id.toolBar);
            // Layouts without a toolBar view get no support action bar from here.
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SetActionBarButton(IsActionBarButtonEnable);
            }

            if (CanBeClearedFromHistory)
            {
                // The token is kept in a field because MvvmCross messenger subscriptions are weak
                // by default and could otherwise end.
                closeToken = MessengerHub.SubscribeOnMainThread<CloseMessage>(OnCloseMessage);
            }

            // Watch for access denied errors from server
            ViewModel.AccessDenied += OnViewModelAccessDenied;
            // OnDestroy removes both handlers, because the view model may outlive this activity.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Create progress indicator for unauthorized handling
            accessDeniedProgress = new BindableProgress(this, true);
            accessDeniedProgress.SetMessage(Resource.String.Error_LoggingOut);

            // Create progress indicator for busy flag
            busyProgress = BindableProgress.CreateAutoCancelable(this, ViewModel, x => x.IsBusy);
            busyProgress.SetMessage(LoadingMessageId);

            //check if an network connection is required for this view
            //and show the settings when it is missing
            this.ConnectionRequired();
        }

        /// <summary>
        /// Needs SupportActionBar, which OnCreate sets from the toolbar.
        /// </summary>
        protected void SetActionBarButton(bool isEnable)
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(isEnable);
            SupportActionBar.SetHomeButtonEnabled(isEnable);
        }

        /// <summary>
        /// Called when view becomes visible.
        /// </summary>
        protected override void OnResume()
        {
            // The check repeats on every resume because connectivity can change while the screen
            // is hidden.
            base.OnResume();

            // check if an network connection is required for this view
            //and show the settings when it is missing
            this.ConnectionRequired();

            ViewModel.OnVisible();
        }

        /// <summary>
        /// Called when view becomes hidden.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            // Pairs with OnVisible in OnResume.
            ViewModel.OnHidden();
        }

        /// <summary>
        /// Called when activity is destroyed: its view model, which may outlive it, lets go of its handlers.
        /// </summary>
        protected override void OnDestroy()
        {
            ViewModel.AccessDenied -= OnViewModelAccessDenied;
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Called when one of the viewmodel properties changes.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the access-denied flag is handled here. The change may be raised off the UI
            // thread, so the view update is marshalled.
            if (args.PropertyName == nameof(ViewModel.IsHandlingAccessDenied))
            {
                RunOnUiThread(() =>
                {
                    accessDeniedProgress.Visible = ViewModel.IsHandlingAccessDenied;
                });
            }
        }

        /// <summary>
        /// On OK, the unauthorized handling runs on the thread pool, so the dialog's click callback
        /// does not wait for it.
        /// </summary>
        private void OnViewModelAccessDenied(object sender, EventArgs args)
        {
            // Build Alert Dialog box
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetTitle(Resource.String.Error_AccessDenied_Title);
            builder.SetMessage(Resource.String.Error_AccessDenied_Message);
            builder.SetPositiveButton(Resource.String.Common_OK, (s, e) =>
            {
            	System.Threading.Tasks.Task.Run(async () =>
            	{
                	await ViewModel.HandleUnauthorizedException().ConfigureAwait(false);
            	});
            });

            // Perform on UI thread otherwise it will crash
            RunOnUiThread(() => 
            {
                builder.Show();
            });
        }

        private void OnCloseMessage(CloseMessage msg)
        {
            // Ignores a close broadcast by this activity or its own view model, so a screen does
            // not close itself.
            if (msg.Sender == this || msg.Sender == ViewModel)
            {
                // Ignore this
                return;
            }

            // A null recipient closes every subscribed activity. Otherwise the activity or view
            // model type must match exactly; derived types do not match.
            if (msg.Recipient == null || msg.Recipient == this.GetType() || msg.Recipient == ViewModel.GetType())
            {
                Finish();
            }
        }

        /// <summary>
        /// Runs from both OnCreate and OnResume. The IsShowing guard is true when there is no
        /// dialog or it was dismissed, so at most one dialog shows at a time.
        /// </summary>
        private void ConnectionRequired()
        {
            //check if an network connection is required for this view
            //and show the settings when it is missing
            if (ViewModel.IsConnectionRequired().Result && connectionDialog?.IsShowing != true)
            {
                string title = this.Resources.GetString(Resource.String.Error_NetworkConnectionMissing_Title);
                string message = this.Resources.GetString(Resource.String.Error_NetworkConnectionMissing);

                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
                builder.SetTitle(title);
                builder.SetMessage(message);
                builder.SetPositiveButton("OK", (s, args) =>
                {
                    // Confirming the dialog leaves for the home screen instead of staying offline
                    // here.
                    ViewModel.ShowHome.Execute();
                });

                // Kept so the guard above can tell whether the dialog is still showing.
                connectionDialog = builder.Show();
            }
        }
    }
}
