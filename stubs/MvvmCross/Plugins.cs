// Stand-in for MvvmCross 4's Messenger and Color plugins and the portable plugin loaders (written for FenleVik; only the members the app calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    /// <summary>Keeps a subscription alive (the hub holds the delivery action weakly); Dispose unsubscribes.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action unsubscribe;
        private readonly object deliveryAction;

        public MvxSubscriptionToken(Guid id, Action unsubscribe, object deliveryAction)
        {
            Id = id;
            this.unsubscribe = unsubscribe;
            this.deliveryAction = deliveryAction;
        }

        public Guid Id { get; }

        public void Dispose() => unsubscribe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>Weak subscriptions keyed by message type; Subscribe delivers on the publisher's thread.</summary>
    public class MvxMessengerHub : MvxMainThreadDispatchingObject, IMvxMessenger
    {
        private readonly Dictionary<Type, Dictionary<Guid, Func<object, bool>>> subscriptions = new Dictionary<Type, Dictionary<Guid, Func<object, bool>>>();

        /// <summary>
        /// Subscriptions here are always weak and untagged. MvvmCross's Subscribe also takes a
        /// reference kind and a tag, with weak as the default.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, action => action());

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, action => InvokeOnMainThread(action));

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(deliveryAction, action => ThreadPool.QueueUserWorkItem(_ => action()));

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage => Remove(typeof(TMessage), token.Id);

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            List<KeyValuePair<Guid, Func<object, bool>>> targets;
            lock (subscriptions)
            {
                Dictionary<Guid, Func<object, bool>> forType;
                if (!subscriptions.TryGetValue(typeof(TMessage), out forType)) return;
                targets = forType.ToList();
            }
            foreach (var target in targets)
                if (!target.Value(message))
                    Remove(typeof(TMessage), target.Key);
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, Action<Action> deliver)
        {
            var id = Guid.NewGuid();
            var weak = new WeakReference<Action<TMessage>>(deliveryAction);
            Func<object, bool> subscription = message =>
            {
                Action<TMessage> action;
                if (!weak.TryGetTarget(out action)) return false;
                deliver(() => action((TMessage)message));
                return true;
            };
            lock (subscriptions)
            {
                Dictionary<Guid, Func<object, bool>> forType;
                if (!subscriptions.TryGetValue(typeof(TMessage), out forType))
                    subscriptions[typeof(TMessage)] = forType = new Dictionary<Guid, Func<object, bool>>();
                forType[id] = subscription;
            }
            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (subscriptions)
            {
                Dictionary<Guid, Func<object, bool>> forType;
                if (subscriptions.TryGetValue(messageType, out forType)) forType.Remove(id);
            }
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded() => Mvx.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
    }
}

namespace MvvmCross.Platform.UI
{
    public class MvxColor
    {
        public MvxColor(int red, int green, int blue, int alpha = 255)
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }
        public int A { get; }
    }
}

namespace MvvmCross.Platform.Plugins
{
    /// <summary>Loader of a plugin whose work is done by the platform plugin registered for it.</summary>
    public abstract class MvxPlatformPluginLoader<TSelf> : IMvxPluginLoader where TSelf : IMvxPluginLoader
    {
        public void EnsureLoaded() => Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<TSelf>();
    }
}

namespace MvvmCross.Plugins.Color
{
    /// <summary>Converts a value to the MvxColor the subclass picks.</summary>
    public abstract class MvxColorValueConverter<T> : MvxValueConverter
    {
        protected abstract MvxColor Convert(T value, object parameter, CultureInfo culture);

        /// <summary>
        /// The MvxColor itself is returned here. The plugin's converter gives the platform's native
        /// colour instead.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value == null ? default(T) : (T)value, parameter, culture);
    }

    public class PluginLoader : MvxPlatformPluginLoader<PluginLoader> { }
}

namespace MvvmCross.Plugins.File { public class PluginLoader : MvxPlatformPluginLoader<PluginLoader> { } }
namespace MvvmCross.Plugins.DownloadCache { public class PluginLoader : MvxPlatformPluginLoader<PluginLoader> { } }
namespace MvvmCross.Plugins.Json { public class PluginLoader : MvxPlatformPluginLoader<PluginLoader> { } }
namespace MvvmCross.Plugins.Visibility { public class PluginLoader : MvxPlatformPluginLoader<PluginLoader> { } }
