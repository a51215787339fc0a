/*
 * Gives derived view models a single ViewState that drives four boolean flags for binding. Every
 * time the state is set, change notifications for all four flags are raised on the main thread.
 * While the view is visible, it listens for connectivity changes; when the network comes back and
 * the view is in the error state, it reruns the subclass's RetryLoadingImpl. The RetryLoading
 * command exposes the same routine to the UI, and the constructor starts in Visible.
 */
using FenleVik.Client.Core.Models;
using MvvmCross.Core.ViewModels;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.Base
{
    public abstract class StateViewModel : ViewModelBase
    {
        private MvxAsyncCommand retryLoading;
        private ViewState state;

        protected abstract Task RetryLoadingImpl(CancellationToken cancellationToken = default);

        protected StateViewModel()
        {
            State = ViewState.Visible;
        }

        public bool IsLoading => State == ViewState.Loading;

        public bool IsLoadingError => State == ViewState.Error;

        public bool IsVisible => State == ViewState.Visible;

        public bool IsEmpty => State == ViewState.Empty;

        public MvxAsyncCommand RetryLoading => retryLoading ?? (retryLoading =
            new MvxAsyncCommand(RetryLoadingImpl));

        protected ViewState State
        {
            private get => state;
            set
            {
                state = value;
                // All four flags read the same field, so all are re-raised on every assignment.
                // Setting the same value again still notifies, because no comparison is made.
                InvokeOnMainThread(() =>
                {
                    RaisePropertyChanged(() => IsVisible);
                    RaisePropertyChanged(() => IsLoadingError);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => IsEmpty);
                });
            }
        }

        public override void OnVisible()
        {
            base.OnVisible();
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        public override void OnHidden()
        {
            base.OnHidden();
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }

        protected virtual async void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // A retry happens only when the device is connected and the view currently shows a
            // loading error. Any other connectivity change is ignored.
            if (!e.IsConnected || !IsLoadingError)
            {
                return;
            }

            await RetryLoadingImpl().ConfigureAwait(false);
        }
    }
}
