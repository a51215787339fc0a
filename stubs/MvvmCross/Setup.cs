// Stand-in for MvvmCross 4's portable setup, plugin framework and value converter bases (written for FenleVik; only the members the app calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Core.Platform
{
    /// <summary>Platform-neutral start-up; a platform setup derives from it and registers its dispatcher and presenter in InitializePlatformServices.</summary>
    public abstract class MvxSetup
    {
        public virtual void Initialize()
        {
            // Every start-up step runs in this one call, in the order below; MvvmCross's own setup
            // splits start-up into InitializePrimary and InitializeSecondary, which this stub does
            // not have.
            MvxSimpleIoCContainer.Initialize();
            InitializePlatformServices();
            var loaders = new MvxLoaderPluginRegistry();
            AddPluginsLoaders(loaders);
            var pluginManager = new MvxPluginManager(loaders);
            Mvx.RegisterSingleton<IMvxPluginManager>(pluginManager);
            LoadPlugins(pluginManager);
            PerformBootstrapActions();
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.Initialize();
            var converters = new MvxValueConverterRegistry();
            Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            FillValueConverters(converters);
            InitializeLastChance();
        }

        protected virtual void InitializePlatformServices()
        {
        }

        protected virtual void AddPluginsLoaders(MvxLoaderPluginRegistry registry)
        {
        }

        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
        }

        /// <summary>Runs every IMvxBootstrapAction class of the setup's assembly (the *PluginBootstrap classes).</summary>
        protected virtual void PerformBootstrapActions()
        {
            foreach (var type in GetType().Assembly.GetTypes().Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
        }

        protected virtual void InitializeLastChance()
        {
        }
    }
}

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    /// <summary>A platform's part of a plugin (e.g. MvvmCross.Plugins.File.Droid.Plugin).</summary>
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public class MvxPluginBootstrapAction<TLoader> : IMvxBootstrapAction where TLoader : IMvxPluginLoader, new()
    {
        public virtual void Run() => Mvx.Resolve<IMvxPluginManager>().EnsurePluginLoaded<TLoader>();
    }

    /// <summary>Which platform plugin goes with which plugin loader.</summary>
    public class MvxLoaderPluginRegistry
    {
        private readonly Dictionary<Type, Func<IMvxPlugin>> plugins = new Dictionary<Type, Func<IMvxPlugin>>();

        public void Register<TLoader, TPlugin>() where TLoader : IMvxPluginLoader where TPlugin : IMvxPlugin, new()
            => plugins[typeof(TLoader)] = () => new TPlugin();

        public IMvxPlugin Create(Type loaderType)
        {
            Func<IMvxPlugin> factory;
            return plugins.TryGetValue(loaderType, out factory) ? factory() : null;
        }
    }

    public interface IMvxPluginManager
    {
        void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader, new();
        void EnsurePlatformAdaptionLoaded<TLoader>() where TLoader : IMvxPluginLoader;
    }

    /// <summary>Loads each plugin once; a loader pulls in its platform plugin through EnsurePlatformAdaptionLoaded.</summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly MvxLoaderPluginRegistry registry;
        private readonly HashSet<(Type, bool)> loaded = new HashSet<(Type, bool)>();

        public MvxPluginManager(MvxLoaderPluginRegistry registry)
        {
            this.registry = registry;
        }

        public void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader, new()
        {
            if (FirstTime((typeof(TLoader), false))) new TLoader().EnsureLoaded();
        }

        public void EnsurePlatformAdaptionLoaded<TLoader>() where TLoader : IMvxPluginLoader
        {
            if (FirstTime((typeof(TLoader), true))) registry.Create(typeof(TLoader))?.Load();
        }

        private bool FirstTime((Type, bool) key)
        {
            lock (loaded) return loaded.Add(key);
        }
    }
}

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException(GetType().Name + ".Convert");

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException(GetType().Name + ".ConvertBack");
    }

    public abstract class MvxValueConverter<TFrom, TTo> : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value == null ? default(TFrom) : (TFrom)value, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException(GetType().Name + ".Convert");
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
        IMvxValueConverter Find(string name);
    }

    /// <summary>Converters by the name a binding uses.</summary>
    public class MvxValueConverterRegistry : IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (converters) converters[name] = converter;
        }

        public IMvxValueConverter Find(string name)
        {
            IMvxValueConverter converter;
            lock (converters) return converters.TryGetValue(name, out converter) ? converter : null;
        }
    }
}
