/*
 * Starts the app from a fresh install and checks the first screen. It also checks the texts that
 * the registered value converters return. Each test creates an AppHost with `await using`, so the
 * host is disposed when the test ends. The class joins the "HOME" collection, so it never runs
 * alongside other tests that change shared settings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Client.Droid.Activities;
using FenleVik.Data.Tickets;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using Xunit;

namespace FenleVik.Tests.App
{
    [Collection("HOME")]
    public class StartTests
    {
        [Fact]
        public async Task FreshInstall_OpensPhoneActivation()
        {
            // With a fresh host and nothing activated yet, both the top Android view and the
            // current view model are expected to be the phone activation screen.
            await using var app = new AppHost();
            Assert.IsType<PhoneActivationActivity>(AppHost.TopView);
            Assert.IsType<PhoneActivationViewModel>(AppHost.ViewModel);
        }

        [Fact]
        public async Task Converters_GiveTheTextsOfStringsXml()
        {
            await using var app = new AppHost();
            var registry = Mvx.Resolve<IMvxValueConverterRegistry>();
            // Local helper that finds a converter by its registered name. It converts to string
            // with the invariant culture, so the expected texts do not depend on the machine's
            // culture.
            string Convert(string name, object value, object parameter = null) =>
                (string)registry.Find(name).Convert(value, typeof(string), parameter, CultureInfo.InvariantCulture);

            Assert.Equal(new[] { "Not activated", "Ready to use", "In use", "In use", "Use period over", "Expired" },
                new[] { TicketStatus.Idle, TicketStatus.Activated, TicketStatus.RecentlyUsed, TicketStatus.Used, TicketStatus.OutOfDate, TicketStatus.Expired }.Select(s => Convert("TicketStatus", s)));
            Assert.Equal(new[] { "Not yet validated", "Valid until", "Validity period over", "Product validity has ended" },
                new[] { TicketStatus.Idle, TicketStatus.Used, TicketStatus.OutOfDate, TicketStatus.Expired }.Select(s => Convert("ValidityText", s)));
            // Idle is expected to give an empty remaining-time text, while RecentlyUsed and Used
            // share the same label.
            Assert.Equal(new[] { "", "Time remaining", "Time remaining", "Validated on", "Expired on" },
                new[] { TicketStatus.Idle, TicketStatus.RecentlyUsed, TicketStatus.Used, TicketStatus.OutOfDate, TicketStatus.Expired }.Select(s => Convert("RemainingText", s)));
            // Only the "Currency" parameter yields a formatted price; without a parameter,
            // PriceValue is expected to give an empty string.
            Assert.Equal(("2.50 €", ""), (Convert("PriceValue", 2.5, "Currency"), Convert("PriceValue", 2.5)));
            var afternoon = new DateTime(2026, 12, 11, 15, 30, 0, DateTimeKind.Local);
            // The date is of Local kind, so both time converters are expected to show its
            // wall-clock 15:30 as "15h30".
            Assert.Equal(("15h30", "15h30"), (Convert("TimeFormat", afternoon), Convert("TimeFormatMs", afternoon)));
        }
    }
}
