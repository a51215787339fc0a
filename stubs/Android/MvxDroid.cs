// Stands in for MvvmCross 4's Android parts: MvxAndroidSetup, the splash screen, MvxAppCompatActivity/MvxFragment, the fragments presenter, fluent bindings, BindingInflate, IMvxAndroidGlobals and the File/DownloadCache Droid plugins.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Platform.Droid
{
    public interface IMvxAndroidGlobals
    {
        Context ApplicationContext { get; }
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    internal class MvxAndroidGlobals : IMvxAndroidGlobals
    {
        public MvxAndroidGlobals(Context applicationContext) => ApplicationContext = applicationContext;

        public Context ApplicationContext { get; }
    }

    /// <summary>The main thread is the device's UI thread.</summary>
    internal class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action)
        {
            Device.Run(action);
            return true;
        }
    }
}

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup : MvxSetup
    {
        protected MvxAndroidSetup(Context applicationContext) => ApplicationContext = applicationContext;

        protected Context ApplicationContext { get; }

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        protected override void InitializePlatformServices()
        {
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(new MvxAndroidGlobals(ApplicationContext));
            Mvx.RegisterSingleton<IMvxViewPresenter>(CreateViewPresenter());
        }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxFragmentsPresenter(AndroidViewAssemblies);
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>An activity or fragment showing a view model.</summary>
    public interface IMvxAndroidView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>Shows its layout, runs the app's Setup (class "Setup" of the app assembly) in the background, then starts the registered IMvxAppStart on the UI thread.</summary>
    public abstract class MvxSplashScreenActivity : Activity
    {
        private readonly int resourceId;

        protected MvxSplashScreenActivity(int resourceId) => this.resourceId = resourceId;

        protected internal override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(resourceId);
            var setupType = Device.SafeTypes(Device.AppAssembly).First(t => t.Name == "Setup" && typeof(Droid.Platform.MvxAndroidSetup).IsAssignableFrom(t));
            Device.Busy(1);
            Task.Run(() =>
            {
                try
                {
                    ((MvxSetup)Activator.CreateInstance(setupType, Android.App.Application.Context)).Initialize();
                    Device.Post(() => Mvx.Resolve<IMvxAppStart>().Start());
                }
                catch (Exception e)
                {
                    Console.WriteLine("[crash] setup: " + e);
                }
                finally
                {
                    Device.Busy(-1);
                }
            });
        }
    }
}

namespace MvvmCross.Droid.Shared.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxFragmentAttribute : Attribute
    {
        public MvxFragmentAttribute(Type parentActivityViewModelType, int fragmentContentId, bool addToBackStack = false)
        {
            ParentActivityViewModelType = parentActivityViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ParentActivityViewModelType { get; }

        public int FragmentContentId { get; }

        public bool AddToBackStack { get; }
    }
}

namespace MvvmCross.Droid.Shared.Presenter
{
    /// <summary>Shows each view model in the Activity, or [MvxFragment] Fragment hosted by its activity, whose ViewModel type is the view model's type.</summary>
    public class MvxFragmentsPresenter : IMvxAndroidViewPresenter
    {
        private readonly IEnumerable<Assembly> assemblies;
        private Dictionary<Type, Type> views;

        public MvxFragmentsPresenter(IEnumerable<Assembly> androidViewAssemblies) => assemblies = androidViewAssemblies;

        public void Show(MvxViewModelRequest request) => Device.Post(() =>
        {
            var viewType = ViewFor(request.ViewModelType);
            var viewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request);
            if (typeof(Activity).IsAssignableFrom(viewType))
            {
                Device.Start(viewType, a => ((IMvxAndroidView)a).ViewModel = viewModel);
                return;
            }
            var attribute = viewType.GetCustomAttribute<MvxFragmentAttribute>() ?? throw new InvalidOperationException(viewType.Name + " has no [MvxFragment]");
            if (!(Device.TopActivity is IMvxAndroidView host && host.ViewModel?.GetType() == attribute.ParentActivityViewModelType))
            {
                var hostRequest = new MvxViewModelRequest(attribute.ParentActivityViewModelType, null, null, request.RequestedBy);
                Device.Start(ViewFor(hostRequest.ViewModelType), a => ((IMvxAndroidView)a).ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(hostRequest));
            }
            var fragment = (Fragment)Activator.CreateInstance(viewType);
            ((IMvxAndroidView)fragment).ViewModel = viewModel;
            ((FragmentActivity)Device.TopActivity).SupportFragmentManager.Replace(attribute.FragmentContentId, fragment, attribute.AddToBackStack);
        });

        public void ChangePresentation(MvxPresentationHint hint)
        {
            if (!(hint is MvxClosePresentationHint close)) return;
            Device.Post(() =>
            {
                var activity = Device.Stack.ToList().FirstOrDefault(a => (a as IMvxAndroidView)?.ViewModel == close.ViewModelToClose);
                if (activity != null)
                {
                    activity.Finish();
                    return;
                }
                foreach (var manager in Device.Stack.ToList().OfType<FragmentActivity>().Select(a => a.SupportFragmentManager))
                foreach (var fragment in manager.Fragments.Where(f => (f as IMvxAndroidView)?.ViewModel == close.ViewModelToClose))
                    manager.Remove(fragment);
            });
        }

        private Type ViewFor(Type viewModelType)
        {
            if (views == null)
            {
                views = new Dictionary<Type, Type>();
                foreach (var type in assemblies.SelectMany(Device.SafeTypes).Where(t => !t.IsAbstract && (typeof(Activity).IsAssignableFrom(t) || typeof(Fragment).IsAssignableFrom(t))))
                {
                    var property = ViewModelProperty(type);
                    if (property != null && property.PropertyType != typeof(IMvxViewModel)) views.TryAdd(property.PropertyType, type);
                }
            }
            return views.TryGetValue(viewModelType, out var view) ? view : throw new InvalidOperationException("No view for " + viewModelType.Name);
        }

        private static PropertyInfo ViewModelProperty(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }
            return null;
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxAppCompatActivity : Android.Support.V7.App.AppCompatActivity, IMvxAndroidView, IMvxBindingContextOwner
    {
        public IMvxViewModel ViewModel { get; set; }

        object IMvxBindingContextOwner.DataContext => ViewModel;
    }

    public class MvxCachingFragmentCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragment : Fragment, IMvxAndroidView, IMvxBindingContextOwner
    {
        public IMvxViewModel ViewModel { get; set; }

        object IMvxBindingContextOwner.DataContext => ViewModel;
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>One page per FragmentInfo: the fragment is made with the given view model and added to the pager through the fragment manager.</summary>
    public class MvxCachingFragmentStatePagerAdapter : PagerAdapter
    {
        private readonly FragmentManager fragmentManager;
        private readonly List<FragmentInfo> fragments;

        protected MvxCachingFragmentStatePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
        {
            this.fragmentManager = fragmentManager;
            this.fragments = fragments.ToList();
        }

        public override int Count => fragments?.Count ?? 0;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = (MvxFragment)Activator.CreateInstance(fragments[position].FragmentType);
            fragment.ViewModel = fragments[position].ViewModel;
            fragmentManager.Add(fragment, container);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue) => fragmentManager.Remove((Fragment)objectValue);

        public class FragmentInfo
        {
            /// <summary>
            /// The title is dropped in this stub, so the adapter has no page titles, while
            /// MvvmCross keeps it and the adapter shows it as the page title.
            /// </summary>
            public FragmentInfo(string title, Type fragmentType, IMvxViewModel viewModel)
            {
                FragmentType = fragmentType;
                ViewModel = viewModel;
            }

            public Type FragmentType { get; }

            public IMvxViewModel ViewModel { get; }
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>A view whose bindings read from its view model.</summary>
    public interface IMvxBindingContextOwner
    {
        object DataContext { get; }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner)
            where TOwner : class, IMvxBindingContextOwner where TSource : class => new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);
    }

    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner where TSource : class
    {
        private readonly TOwner owner;
        private readonly List<Action<object>> bindings = new List<Action<object>>();

        public MvxFluentBindingDescriptionSet(TOwner owner) => this.owner = owner;

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(target);
            bindings.Add(description.Apply);
            return description;
        }

        /// <summary>Sets each target from the view model now and whenever the source property changes.</summary>
        public void Apply()
        {
            // Every binding in this stub is one-way, from view model to view, while in MvvmCross
            // the mode follows the target, so an EditText's Text, for one, is two-way and writes
            // edits back.
            foreach (var binding in bindings) binding(owner.DataContext);
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        private readonly TTarget target;
        private string targetProperty, sourceProperty;

        internal MvxFluentBindingDescription(TTarget target) => this.target = target;

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            targetProperty = MvxTargetBinding.Name(targetPropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            sourceProperty = MvxTargetBinding.Name(sourcePropertyPath);
            return this;
        }

        internal void Apply(object source) => MvxTargetBinding.Bind(source, sourceProperty, target, targetProperty);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>One-way binding of a target property to a view model property, updated on the UI thread.</summary>
    internal static class MvxTargetBinding
    {
        /// <summary>
        /// Only the last member is read, so x =&gt; x.A.B binds property B of the object itself,
        /// while MvvmCross follows the whole path A.B.
        /// </summary>
        internal static string Name(LambdaExpression expression) =>
            ((MemberExpression)(expression.Body is UnaryExpression unary ? unary.Operand : expression.Body)).Member.Name;

        internal static void Bind(object source, string sourceProperty, object target, string targetProperty)
        {
            var get = source.GetType().GetProperty(sourceProperty);
            // Without a For() call, targetProperty is null and GetProperty throws here, while
            // MvvmCross instead binds the target's default property, such as the Text of a
            // TextView.
            var set = target.GetType().GetProperty(targetProperty);
            Action update = () =>
            {
                var value = get.GetValue(source);
                set.SetValue(target, value == null || set.PropertyType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, set.PropertyType));
            };
            Device.Run(update);
            if (source is INotifyPropertyChanged notifying)
                notifying.PropertyChanged += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == sourceProperty) Device.Run(update);
                };
        }
    }
}

namespace MvvmCross.Binding.Droid.BindingContext
{
    public static class MvxAndroidBindingContextHelpers
    {
        /// <summary>Makes the views of the layout file (bindings written in the layout are not read).</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup) =>
            LayoutInflation.Inflate(owner as Context ?? (owner as Fragment)?.Activity, resourceId, viewGroup);
    }
}

namespace MvvmCross.Plugins.File.Droid
{
    /// <summary>The app resolves nothing from the File plugin; loading it has nothing to register.</summary>
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
        }
    }
}

namespace MvvmCross.Plugins.DownloadCache.Droid
{
    /// <summary>The app resolves nothing from the DownloadCache plugin; loading it has nothing to register.</summary>
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
