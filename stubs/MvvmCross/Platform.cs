// Stand-in for MvvmCross 4's IoC (Mvx, MvxSimpleIoCContainer), main-thread dispatcher and WeakSubscribe (written for FenleVik; only the members the app calls).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => MvxSimpleIoCContainer.Instance.RegisterSingleton(typeof(TInterface), instance);

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => MvxSimpleIoCContainer.Instance.LazyConstructAndRegisterSingleton(typeof(TInterface), typeof(TType));

        public static T Resolve<T>() where T : class => (T)MvxSimpleIoCContainer.Instance.Resolve(typeof(T));

        public static bool CanResolve<T>() where T : class => MvxSimpleIoCContainer.Instance.CanResolve(typeof(T));
    }
}

namespace MvvmCross.Platform.IoC
{
    /// <summary>Singletons by interface, lazily constructed with constructor injection. Thread-safe.</summary>
    public class MvxSimpleIoCContainer
    {
        private readonly object gate = new object();
        private readonly Dictionary<Type, Func<object>> resolvers = new Dictionary<Type, Func<object>>();

        public static MvxSimpleIoCContainer Instance { get; private set; } = new MvxSimpleIoCContainer();

        /// <summary>Starts with an empty container (each app launch).</summary>
        public static MvxSimpleIoCContainer Initialize() => Instance = new MvxSimpleIoCContainer();

        public void RegisterSingleton(Type type, object instance)
        {
            lock (gate) resolvers[type] = () => instance;
        }

        public void LazyConstructAndRegisterSingleton(Type type, Type implementation)
        {
            object instance = null;
            var sync = new object();
            Func<object> resolver = () => { lock (sync) return instance ?? (instance = IoCConstruct(implementation)); };
            lock (gate) resolvers[type] = resolver;
        }

        public bool CanResolve(Type type)
        {
            lock (gate) return resolvers.ContainsKey(type);
        }

        public bool TryResolve(Type type, out object instance)
        {
            Func<object> resolver;
            lock (gate) resolvers.TryGetValue(type, out resolver);
            instance = resolver?.Invoke();
            return resolver != null;
        }

        public object Resolve(Type type)
        {
            object instance;
            if (!TryResolve(type, out instance))
                throw new InvalidOperationException("Mvx IoC: nothing registered for " + type.FullName);
            return instance;
        }

        /// <summary>Creates <paramref name="type"/> through the public constructor with the most parameters that can all be resolved.</summary>
        public object IoCConstruct(Type type)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (ctor == null)
                throw new InvalidOperationException("Mvx IoC: no constructor of " + type.FullName + " has only registered parameter types");
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}

namespace MvvmCross.Platform.Core
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action);
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        private static readonly IMvxMainThreadDispatcher Inline = new InlineDispatcher();

        /// <summary>The registered dispatcher (the platform's UI thread); runs inline when none is registered.</summary>
        protected IMvxMainThreadDispatcher Dispatcher
        {
            get
            {
                object dispatcher;
                return MvxSimpleIoCContainer.Instance.TryResolve(typeof(IMvxMainThreadDispatcher), out dispatcher)
                    ? (IMvxMainThreadDispatcher)dispatcher : Inline;
            }
        }

        protected void InvokeOnMainThread(Action action) => Dispatcher.RequestMainThreadAction(action);

        private class InlineDispatcher : IMvxMainThreadDispatcher
        {
            public bool RequestMainThreadAction(Action action)
            {
                action();
                return true;
            }
        }
    }
}

namespace MvvmCross.Platform.WeakSubscription
{
    public static class MvxWeakSubscriptionExtensionMethods
    {
        /// <summary>Calls <paramref name="eventHandler"/> when the named property changes, holding its target weakly.</summary>
        public static MvxNamedNotifyPropertyChangedEventSubscription WeakSubscribe<T>(this INotifyPropertyChanged source,
            Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return new MvxNamedNotifyPropertyChangedEventSubscription(source, ((MemberExpression)body).Member.Name, eventHandler);
        }
    }

    public class MvxNamedNotifyPropertyChangedEventSubscription : IDisposable
    {
        /// <summary>
        /// The source is held strongly here, so anything that keeps this subscription also keeps
        /// the source alive; MvvmCross's weak subscriptions keep the source only through a weak
        /// reference.
        /// </summary>
        private readonly INotifyPropertyChanged source;
        private readonly string propertyName;
        private readonly WeakReference target;
        private readonly MethodInfo method;

        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> handler)
        {
            this.source = source;
            this.propertyName = propertyName;
            method = handler.Method;
            if (handler.Target != null) target = new WeakReference(handler.Target);
            source.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != propertyName) return;
            var handlerTarget = target?.Target;
            if (target != null && handlerTarget == null)
            {
                Dispose();
                return;
            }
            method.Invoke(handlerTarget, BindingFlags.DoNotWrapExceptions, null, new[] { sender, e }, null);
        }

        public void Dispose() => source.PropertyChanged -= OnPropertyChanged;
    }
}
