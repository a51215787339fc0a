/*
 * Loads the country list from the customer service, sorts it by name and shows it in a bindable
 * collection that a search query then filters. Selecting a country hands it back as this
 * sub-view-model's result. A private State drives the three flags the view binds to: IsLoading,
 * IsLoadingError and IsVisible. While the view is visible, a return of connectivity after a failed
 * load reruns Init. The countries field keeps the full sorted list, and Countries holds only what
 * is currently shown.
 */
using FenleVik.Api.Exceptions;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Extensions;
using FenleVik.Data;
using MvvmCross.Core.ViewModels;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.User
{
    public class PhoneCodesViewModel : SubViewModelBase<Country>
    {
        private readonly ICustomerService customerService;
        /// <summary>
        /// Written only through State, so that each change also raises the three derived flags.
        /// </summary>
        private ViewState state;
        private string searchQuery;
        /// <summary>
        /// Full sorted list from the last successful load. SearchImpl always filters from here and
        /// not from Countries, so clearing the query brings back every country.
        /// </summary>
        private IEnumerable<Country> countries;

        private MvxAsyncCommand retryLoading;
        private MvxCommand<Country> selectCountry;
        private IMvxCommand search;

        public PhoneCodesViewModel(ICustomerService customerService)
        {
            this.customerService = customerService;

            Countries = new ObservableCollection<Country>();
        }

        public ObservableCollection<Country> Countries { get; private set; }

        public MvxCommand<Country> SelectCountry
        {
            // The tapped country goes to ReturnResult, which is inherited from
            // SubViewModelBase<Country>.
            get { return selectCountry ?? (selectCountry = new MvxCommand<Country>(ReturnResult)); }
        }

        public bool IsLoading
        {
            get { return State == ViewState.Loading; }
        }

        public bool IsLoadingError
        {
            get { return State == ViewState.Error; }
        }

        public bool IsVisible
        {
            get { return State == ViewState.Visible; }
        }

        public IMvxAsyncCommand RetryLoading
        {
            get
            {
                return retryLoading ?? (retryLoading = new MvxAsyncCommand(RetryLoadingImpl));
            }
        }

        public IMvxCommand Search
        {
            get { return search ?? (search = new MvxCommand(SearchImpl)); }
        }

        public string SearchQuery
        {
            get { return searchQuery; }
            set
            {
                SetProperty(ref searchQuery, value);
                // Every change to the query reruns the search on a thread-pool thread. SearchImpl
                // then moves the collection update back to the main thread.
                Task.Run(() =>
                {
                    if (Search.CanExecute())
                    {
                        Search.Execute();
                    }
                });
            }
        }

        private ViewState State
        {
            get { return state; }
            set
            {
                // All three flags are raised on every assignment, because one state change can
                // flip two of them at once.
                state = value;
                RaisePropertyChanged(() => IsVisible);
                RaisePropertyChanged(() => IsLoadingError);
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public async Task Init()
        {
            // Loading is set on the main thread before the fetch starts, so the view shows
            // progress while the service call runs.
            await InvokeOnMainThreadAsync(() =>
            {
                State = ViewState.Loading;
            }).ConfigureAwait(false);

            // The fetch runs through Task.Run, and a null result from the service leaves countries
            // null. Only a FenleVikApiException is caught here: it sets Error and returns, leaving
            // Countries as it was.
            try
            {
                //Get collection of countries in seperate thread
                countries = await Task.Run(async () => (await customerService.GetCountries().ConfigureAwait(false))?
                        .OrderBy(x => x.Name)).ConfigureAwait(true);
            }
            catch (FenleVikApiException e)
            {
                await InvokeOnMainThreadAsync(() =>
                {
                    State = ViewState.Error;
                }).ConfigureAwait(false);
                return;
            }

            //Update bindings on main thread
            await InvokeOnMainThreadAsync(() =>
            {
                // Clear then AddRange replaces the shown items with the full list, even if a
                // search query is still set.
                Countries.Clear();
                Countries.AddRange(countries);
                State = ViewState.Visible;
            }).ConfigureAwait(false);
        }

        public override void OnVisible()
        {
            base.OnVisible();
            // This is paired with the unsubscribe in OnHidden, so connectivity changes are handled
            // only while the view is shown.
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        public override void OnHidden()
        {
            base.OnHidden();
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // A retry happens only from Error. A reconnect during Loading or Visible does nothing.
            if (State == ViewState.Error && e.IsConnected)
            {
                if (RetryLoading.CanExecute())
                {
                    RetryLoading.Execute();
                }
            }
        }

        private async Task RetryLoadingImpl()
        {
            await Init().ConfigureAwait(false);
        }

        private void SearchImpl()
        {
            IEnumerable<Country> query;

            // A null or empty query shows the full list. Otherwise the match is a case-insensitive
            // substring test, so "land" keeps both Finland and Iceland.
            if (string.IsNullOrEmpty(SearchQuery))
            {
                query = countries;
            }
            else
            {
                //Case insenstive search
                query = countries?.Where(country => country.Name.IndexOf(SearchQuery,
                        StringComparison.OrdinalIgnoreCase) > -1);
            }

            // Marshalled to the main thread because SearchImpl runs from Task.Run.
            InvokeOnMainThread(() =>
            {
                Countries.Clear();
                Countries.AddRange(query);
            });
        }
    }
}
