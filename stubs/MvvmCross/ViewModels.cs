// Stand-in for MvvmCross 4's view model life cycle, navigation and app start (written for FenleVik; only the members the app calls).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public void RaiseAllPropertiesChanged() => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));

        /// <summary>Raises PropertyChanged on the main thread.</summary>
        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            // This stub always marshals PropertyChanged to the main thread; MvvmCross lets a view
            // model turn that off through ShouldAlwaysRaiseInpcOnUserInterfaceThread, which this
            // stub lacks.
            if (PropertyChanged == null) return;
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, args));
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public class MvxRequestedBy
    {
        public static readonly MvxRequestedBy UserAction = new MvxRequestedBy();
    }

    /// <summary>What a presenter is asked to show: the view model type and its Init parameters.</summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> parameterValues,
            IDictionary<string, string> presentationValues, MvxRequestedBy requestedBy)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues ?? new Dictionary<string, string>();
            PresentationValues = presentationValues;
            RequestedBy = requestedBy;
        }

        public Type ViewModelType { get; }
        public IDictionary<string, string> ParameterValues { get; }
        public IDictionary<string, string> PresentationValues { get; }
        public MvxRequestedBy RequestedBy { get; }
    }

    public abstract class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            var values = parameterValuesObject as IDictionary<string, string>
                ?? parameterValuesObject?.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .ToDictionary(p => p.Name, p => Convert.ToString(p.GetValue(parameterValuesObject), CultureInfo.InvariantCulture));
            return ShowViewModel(typeof(TViewModel), values, presentationBundle, requestedBy);
        }

        protected bool ShowViewModel<TViewModel>(IDictionary<string, string> parameterValues, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterValues, presentationBundle, requestedBy);

        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterBundle?.Data, presentationBundle, requestedBy);

        private bool ShowViewModel(Type viewModelType, IDictionary<string, string> parameterValues, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
        {
            var request = new MvxViewModelRequest(viewModelType, parameterValues, presentationBundle?.Data, requestedBy ?? MvxRequestedBy.UserAction);
            var presenter = Mvx.Resolve<IMvxViewPresenter>();
            return Dispatcher.RequestMainThreadAction(() => presenter.Show(request));
        }

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            var presenter = Mvx.Resolve<IMvxViewPresenter>();
            return Dispatcher.RequestMainThreadAction(() => presenter.ChangePresentation(hint));
        }
    }

    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        protected bool Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request);
    }

    /// <summary>Constructs the requested view model by IoC, calls each public Init whose parameters the request supplies (by name), then Start.
    /// As in MvvmCross, a Task returned by Init is not awaited.</summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModel = (IMvxViewModel)MvxSimpleIoCContainer.Instance.IoCConstruct(request.ViewModelType);
            // Only Init and Start run here; MvvmCross's loader also reloads saved state between
            // them (ReloadState), which this stub never does.
            foreach (var init in request.ViewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Init"))
            {
                var parameters = init.GetParameters();
                var args = new object[parameters.Length];
                var complete = true;
                for (var i = 0; i < parameters.Length && complete; i++)
                {
                    string text;
                    if (request.ParameterValues.TryGetValue(parameters[i].Name, out text))
                        args[i] = FromString(text, parameters[i].ParameterType);
                    else if (parameters[i].HasDefaultValue)
                        args[i] = parameters[i].DefaultValue;
                    else
                        complete = false;
                }
                if (complete)
                    init.Invoke(viewModel, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            viewModel.Start();
            return viewModel;
        }

        private static object FromString(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (text == null || target == typeof(string)) return text;
            if (target.IsEnum) return Enum.Parse(target, text, true);
            if (target == typeof(Guid)) return Guid.Parse(text);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>Registers the start object; the platform resolves IMvxAppStart and calls Start once setup is done.</summary>
        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.RegisterSingleton(appStart);
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    /// <summary>Shows view models and applies presentation hints (MvxClosePresentationHint for Close); called on the main thread.</summary>
    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void ChangePresentation(MvxPresentationHint hint);
    }
}
