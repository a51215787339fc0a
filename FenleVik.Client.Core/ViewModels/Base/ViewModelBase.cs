/*
 * Shared base for the app's MvvmCross view models, adding lazily resolved services, main-thread
 * helpers and navigation helpers. ShowSubViewModel pairs a navigation with a one-off messenger
 * subscription keyed by a fresh id, so a child view model can hand a typed result back through
 * SubNavigationResultMessage. OnVisible and OnHidden start and stop the timed update service and
 * forward its access-denied events to the AccessDenied event. HandleUnauthorizedException responds
 * to lost authorisation by logging in again with stored credentials, or by sending the user to the
 * login or phone activation screen. IsConnectionRequired decides, for a fixed set of screens,
 * whether the offline time allowance has run out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using FenleVik.Business.Services;
using FenleVik.Client.Core.Models.Messages;
using FenleVik.Client.Core.ViewModels.Catalog;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.Tickets;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;

namespace FenleVik.Client.Core.ViewModels.Base
{
    public interface IBackViewModel
    {
        IMvxCommand Back { get; }
    }

    public interface ICancelable
    {
        void CancelCommands();
    }

    /// <summary>
    /// ViewModelBase implements these to start and stop timed updates as its view appears and
    /// disappears.
    /// </summary>
    public interface IVisibleViewModel
    {
        void OnVisible();
        void OnHidden();
    }

    public abstract class ViewModelBase : MvxViewModel, IVisibleViewModel
    {
        /// <summary>
        /// Reserved parameter key that carries the sub-navigation correlation id; callers of
        /// ShowSubViewModel must not use it themselves.
        /// </summary>
        private const string MessageIdKey = "messageId";
        /// <summary>
        /// Key under which ShowViewModelParam stores the JSON-serialised parameter.
        /// </summary>
        private const string ParameterName = "param";

        private IMvxCommand showHome;
        /// <summary>
        /// Subscription tokens of pending sub-navigations, keyed by message id; an entry is removed
        /// when its result arrives.
        /// </summary>
        private readonly Dictionary<string, MvxSubscriptionToken> tokens;
        private IMvxMessenger messengerHub;
        private ITimedUpdateService timedUpdateService;
        private IMiscService miscService;
        private bool isHandlingAccessDenied;
        private bool isBusy;

        protected ViewModelBase()
        {
            tokens = new Dictionary<string, MvxSubscriptionToken>();
            // The logger is created for the concrete subclass type, not for ViewModelBase.
            Log = LogManager.DefaultConfiguration.GetFor(GetType());
        }

        public event EventHandler AccessDenied;

        public bool IsHandlingAccessDenied
        {
            get { return isHandlingAccessDenied; }
            private set { SetProperty(ref isHandlingAccessDenied, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            // The change and its notification are applied on the main thread, so the setter can be
            // called from background work; the field may not yet hold the new value when the
            // setter returns.
            set { InvokeOnMainThread(() => SetProperty(ref isBusy, value)); }
        }

        protected Logger Log { get; }

        public async Task<bool> IsConnectionRequired()
        {
            // Screens that enforce the offline limit; the match is on the exact runtime type, so
            // subclasses of these types are not included.
            var listCheckDate = new List<Type>
            {
                typeof(TicketDetailsViewModel),
                typeof(ProductViewModel),
                typeof(PaymentMeanViewModel),
                typeof(ValidateTicketCountViewModel),
                typeof(ValidationViewModel),
                typeof (CatalogViewModel)
            };
            if (listCheckDate.Contains(GetType()))
            {
                // A retry happens when the last sync plus the allowance in minutes is already
                // past, or when the setting demands a connection. Example: last sync at 10:00,
                // MaxOffLine 30, and now 10:45 gives 10:30 < 10:45, so a retry happens.
                if (AppSettings.LastDateTimeSync.AddMinutes(AppSettings.MaxOffLine) < Now.DateTime || AppSettings.IsConnectionRequired)
                {
                    // nouvelle tentative de recuperation de l'heure du serveur
                    await GetDateTimeSync().ConfigureAwait(false);
                    // After the retry both conditions must hold; the flag alone, with a sync still
                    // inside the allowance, returns false.
                    if (AppSettings.LastDateTimeSync.AddMinutes(AppSettings.MaxOffLine) < Now.DateTime && AppSettings.IsConnectionRequired)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Services are resolved from the MvvmCross container on first use and then cached per
        /// instance.
        /// </summary>
        protected IMvxMessenger MessengerHub => messengerHub ?? (messengerHub = Mvx.Resolve<IMvxMessenger>());
        protected ITimedUpdateService TimedUpdateService => timedUpdateService ?? (timedUpdateService = Mvx.Resolve<ITimedUpdateService>());
        protected IMiscService MiscService => miscService ?? (miscService = Mvx.Resolve<IMiscService>());

        public IMvxCommand ShowHome
        {
            // Created once and reused, so bindings always see the same command instance.
            get { return showHome ?? (showHome = new MvxCommand(() => ShowViewModel<HomeViewModel>())); }
        }

        /// <summary>
        /// Subclasses override this to return true to opt into timed updates while visible.
        /// </summary>
        protected virtual bool IsTimedUpdateEnable
        {
            get { return false; }
        }

        public async Task GetDateTimeSync()
        {
            await MiscService.GetDateTime().ConfigureAwait(false);
        }

        public virtual void OnVisible()
        {
            if (!IsTimedUpdateEnable) return;

            TimedUpdateService.Start();
            // This subscription must be balanced by OnHidden; otherwise the handler stays attached
            // and keeps forwarding access-denied events.
            TimedUpdateService.AccessDeniedException += OnAccessDeniedException;
        }

        public virtual void OnHidden()
        {
            if (!IsTimedUpdateEnable) return;

            TimedUpdateService.StopOnNext();
            TimedUpdateService.AccessDeniedException -= OnAccessDeniedException;
        }

        public async Task HandleUnauthorizedException()
        {
            // The flag is set and cleared on the main thread so that bound views observe the
            // change there.
            InvokeOnMainThread(() => { IsHandlingAccessDenied = true; });
            var customerService = Mvx.Resolve<ICustomerService>();
            // Without a stored password no re-login is possible, so the token is invalidated and
            // the login screen is shown.
            if (string.IsNullOrEmpty(AppSettings.Password))
            {
                await customerService.InvalidateAuthenticationToken().ConfigureAwait(false);
                ShowViewModel<LogInViewModel>();
                InvokeOnMainThread(() => { IsHandlingAccessDenied = false; });
                return;
            }
            try
            {
                // With stored credentials a fresh login is attempted, and on success the app goes
                // back through initialisation.
                await customerService.LogIn(AppSettings.Username, AppSettings.Password).ConfigureAwait(false);
                ShowViewModel<AppInitializationViewModel>();
                InvokeOnMainThread(() => { IsHandlingAccessDenied = false; });
            }
            catch (FenleVikJsonException)
            {
                await customerService.LogOut().ConfigureAwait(false);
                ShowViewModel<PhoneActivationViewModel>();
                InvokeOnMainThread(() => { IsHandlingAccessDenied = false; });
            }
            catch (AccessDeniedException)
            {
                await customerService.LogOut().ConfigureAwait(false);
                ShowViewModel<PhoneActivationViewModel>();
                InvokeOnMainThread(() => { IsHandlingAccessDenied = false; });
            }
            catch (FenleVikApiException)
            {
                await customerService.LogOut().ConfigureAwait(false);
                ShowViewModel<PhoneActivationViewModel>();
                InvokeOnMainThread(() => { IsHandlingAccessDenied = false; });
            }
        }

        protected void Close()
        {
            Close(this);
        }

        protected bool ShowSubViewModel<TViewModel, TResult>(Action<TResult> onResult, IDictionary<string, string> parameterValues = null)
            where TViewModel : SubViewModelBase<TResult>
        {
            // A null dictionary is replaced with an empty one so that the id can always be added;
            // a dictionary passed by the caller is modified in place.
            parameterValues = parameterValues ?? new Dictionary<string, string>();

            if (parameterValues.ContainsKey(MessageIdKey))
            {
                throw new ArgumentException("parameterValues cannot contain an item with the key 'messageId'");
            }

            // A new GUID per call keeps concurrent sub-navigations apart, because every subscriber
            // for the same TResult receives every SubNavigationResultMessage of that type.
            var messageId = Guid.NewGuid().ToString();
            parameterValues[MessageIdKey] = messageId;
            var token = MessengerHub.Subscribe<SubNavigationResultMessage<TResult>>(msg =>
            {
                if (msg.MessageId != messageId)
                    return;

                // The subscription is removed before the callback runs, so the callback fires
                // once; the ContainsKey check guards against the token having already been
                // removed.
                if (tokens.ContainsKey(messageId))
                {
                    MessengerHub.Unsubscribe<SubNavigationResultMessage<TResult>>(tokens[messageId]);
                    tokens.Remove(messageId);
                }

                onResult(msg.Result);
            });
            // Storing the token keeps the subscription referenced until the matching result
            // arrives.
            tokens.Add(messageId, token);
            return ShowViewModel<TViewModel>(parameterValues);
        }

        protected bool ShowViewModelParam<TViewModel, TParam>(TParam param) where TViewModel : IMvxViewModel, IInitViewModel<TParam>
        {
            // The parameter travels as a single JSON string under the "param" key; the target is
            // constrained to IInitViewModel<TParam>.
            var json = JsonConvert.SerializeObject(param);
            var parameter = new Dictionary<string, string> { { ParameterName, json } };
            return ShowViewModel<TViewModel>(parameter);
        }

        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            return base.ShowViewModel<TViewModel>(parameterBundle, presentationBundle, requestedBy);
        }

        protected Task InvokeOnMainThreadAsync(Action action)
        {
            // The returned task completes once the action has run on the main thread, faults with
            // the action's exception, or is cancelled at once when no dispatcher is set.
            var tcs = new TaskCompletionSource<bool>();

            if (Dispatcher != null)
            {
                Dispatcher.RequestMainThreadAction(() =>
                {
                    try
                    {
                        action();
                        tcs.TrySetResult(true);
                    }
                    catch (Exception e)
                    {
                        tcs.TrySetException(e);
                    }
                });
            }
            else
            {
                tcs.TrySetCanceled();
            }

            return tcs.Task;
        }

        protected Task InvokeOnMainThreadAsync(Func<Task> func)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (Dispatcher != null)
            {
                // The async lambda runs as an async void action, so the returned task, not the
                // dispatcher call, signals completion after func finishes. Exceptions are caught
                // into the task because an async void would not surface them to the caller.
                Dispatcher.RequestMainThreadAction(async () =>
                {
                    try
                    {
                        await func().ConfigureAwait(false);
                        tcs.TrySetResult(true);
                    }
                    catch (Exception e)
                    {
                        tcs.TrySetException(e);
                    }
                });
            }
            else
            {
                tcs.TrySetCanceled();
            }
            return tcs.Task;
        }

        protected void NotifyUnauthorizedException()
        {
            // Raised both for access-denied events from the timed update service and directly by
            // subclasses; nothing happens when no handler is attached.
            AccessDenied?.Invoke(this, EventArgs.Empty);
        }

        private void OnAccessDeniedException(object sender, EventArgs args)
        {
            NotifyUnauthorizedException();
        }
    }
}
