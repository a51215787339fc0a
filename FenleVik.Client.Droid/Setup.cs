/*
 * Bootstraps the MvvmCross Android app during startup. It maps the File and DownloadCache plugin
 * loaders to their Android implementations and ensures both are loaded. It registers named value
 * converters for bindings, creates the core App and builds a fragments-aware presenter. It also
 * registers the platform SQLite and API services as lazy singletons.
 */
using System.IO;
using Android.Content;
using FenleVik.Business.Services;
using FenleVik.Client.Core;
using FenleVik.Client.Droid.Converters;
using FenleVik.Client.Droid.Data;
using FenleVik.Client.Droid.Services;
using FenleVik.Core.Converters;
using FenleVik.Data;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;

namespace FenleVik.Client.Droid
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        /// <summary>
        /// Each EnsurePluginLoaded here depends on the matching loader mapping added in
        /// AddPluginsLoaders.
        /// </summary>
        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugins.File.PluginLoader>();
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugins.DownloadCache.PluginLoader>();
            base.LoadPlugins(pluginManager);
        }

        /// <summary>
        /// AddOrOverwrite replaces any converter already registered under the same name.
        /// </summary>
        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            registry.AddOrOverwrite("StatusColor", new StatusColorValueConverter());
            registry.AddOrOverwrite("StringFormat", new StringFormatValueConverter());
            registry.AddOrOverwrite("TimeFormat", new TimeFormatValueConverter());
            registry.AddOrOverwrite("TimeFormatMs", new TimeFormatMillisecondValueConverter());
            registry.AddOrOverwrite("RemainingText", new RemainingTextValueConverter());
            registry.AddOrOverwrite("ValidityText", new ValidityTextValueConverter());
            // Bindings refer to converters by these string keys, so renaming a key breaks every
            // binding that uses it.
            registry.AddOrOverwrite("StringResource", new StringResourceValueConverter());
            registry.AddOrOverwrite("StringToFont", new StringToFontValueConverter());
            registry.AddOrOverwrite("TicketStatus", new TicketStatusValueConverter());
            registry.AddOrOverwrite("PriceValue", new PriceValueConverter());
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxFragmentsPresenter(AndroidViewAssemblies);
            // Registering the instance means anything that resolves IMvxAndroidViewPresenter gets
            // this same presenter.
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            return presenter;
        }

        protected override void InitializeLastChance()
        {
            // Construction is deferred until the first resolve; both are registered before
            // base.InitializeLastChance runs.
            Mvx.LazyConstructAndRegisterSingleton<ISqlite, SqliteDroid>();
            Mvx.LazyConstructAndRegisterSingleton<IApiService, DroidApiService>();
            base.InitializeLastChance();
        }

        protected override void AddPluginsLoaders(MvxLoaderPluginRegistry registry)
        {
            // Maps each portable plugin loader type to its Android plugin.
            registry.Register<MvvmCross.Plugins.File.PluginLoader, MvvmCross.Plugins.File.Droid.Plugin>();
            registry.Register<MvvmCross.Plugins.DownloadCache.PluginLoader, MvvmCross.Plugins.DownloadCache.Droid.Plugin>();
            base.AddPluginsLoaders(registry);
        }
    }
}
