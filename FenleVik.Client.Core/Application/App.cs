/*
 * Sets up the client at launch. Initialize registers the messenger and the business services as
 * lazy singletons, then registers AppStart to pick the first screen. InitializeDatabase creates
 * the local SQLite tables when AppInitializationViewModel.Init calls it.
 */
using System;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Sale;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Loggers;
using FenleVik.Data;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace FenleVik.Client.Core
{
    public class App : MvxApplication
    {
        private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<App>();

        /// <summary>
        /// Resolves the platform ISqlite, wraps its connection in a SqliteClient and creates the
        /// tables. AppInitializationViewModel.Init awaits this before the login refresh and the
        /// catalog sync.
        /// </summary>
        public static async Task InitializeDatabase()
        {
            var db = Mvx.Resolve<ISqlite>();
            var sqliteClient = new SqliteClient(db.GetConnection());
            await sqliteClient.CreateTables().ConfigureAwait(false);
        }

        public override void Initialize()
        {
            // Each registration builds its object on the first resolve and then returns that one
            // instance, so the view models share the same services.
            Mvx.LazyConstructAndRegisterSingleton<IMvxMessenger,MvxMessengerHub>();
            Mvx.LazyConstructAndRegisterSingleton<ISaleService, SaleService>();
            Mvx.LazyConstructAndRegisterSingleton<ICustomerService, CustomerService>();
            Mvx.LazyConstructAndRegisterSingleton<IOfferService, OfferService>();
            Mvx.LazyConstructAndRegisterSingleton<ITicketService, TicketService>();
            Mvx.LazyConstructAndRegisterSingleton<IParameterService, ParameterService>();
            Mvx.LazyConstructAndRegisterSingleton<ITimedUpdateService, TimedUpdateService>();
            Mvx.LazyConstructAndRegisterSingleton<IMiscService, MiscService>();

            RegisterAppStart(new AppStart());
        }
    }
}
