/*
 * Drives Ticket.Update through its status transitions and checks remaining time and progress, with
 * every date built relative to Now.DateTime so outcomes do not depend on when the test runs. The
 * constructor points HOME at a fresh temporary directory and sets the AppSettings durations the
 * rules read, and Dispose restores HOME. The HOME collection keeps xUnit from running this class
 * in parallel with other classes in that collection, since the environment variable is shared by
 * the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenleVik.Core.Helpers;
using FenleVik.Data.Tickets;
using Xunit;
using Type = FenleVik.Data.Tickets.Ticket.TicketType;

namespace FenleVik.Tests.Core
{
    [Collection("HOME")]
    public class TicketLifeManagerTests : IDisposable
    {
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

        public TicketLifeManagerTests()
        {
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            // With a 60-second window, a validation 0.2 minutes (12 s) ago stays RecentlyUsed,
            // while one 2 minutes ago falls to Used.
            AppSettings.TicketRecentlyValidatedDurationSeconds = 60;
            // A month past expiry or ending exceeds this retention, while an hour past ending does
            // not, as the last cases show.
            AppSettings.TicketRetentionTime = 30;
        }

        public void Dispose() => Environment.SetEnvironmentVariable("HOME", oldHome);

        /// <summary>A 90-minute journey ticket; validations as minutes ago with their token numbers; dates as minutes from now (null: none).</summary>
        private static Ticket T(TicketStatus status, Type type = Type.TimeTicket, double? ending = null, double expiration = 43200, int tokens = 1,
            double duration = 90, params (double ago, int tokens)[] validations)
        {
            // One snapshot of the clock, so every date of a ticket shares the same reference
            // point.
            var now = Now.DateTime;
            return new Ticket
            {
                Status = status, Type = type, TokenCount = tokens, Duration = TimeSpan.FromMinutes(duration), MaximumJourneyDuration = TimeSpan.FromMinutes(90),
                EndingDate = ending.HasValue ? now.AddMinutes(ending.Value) : default(DateTime), ExpirationDate = now.AddMinutes(expiration),
                Validations = validations.Select(v => new Validation { TokenNumber = v.tokens, DeviceDate = now.AddMinutes(-v.ago) }).ToList()
            };
        }

        /// <summary>
        /// Returns the status after Update, so a whole case list can be compared in a single
        /// Select.
        /// </summary>
        private static TicketStatus After(Ticket ticket)
        {
            ticket.Update();
            return ticket.Status;
        }

        [Fact]
        public void Update_MovesEachStatusByTheTicketLifeRules()
        {
            // 31 days in minutes (44640).
            const double month = 31 * 24 * 60;
            var cases = new List<(TicketStatus expected, Ticket ticket)>
            {
                (TicketStatus.Idle, T(TicketStatus.Idle)),
                // just validated, then in use past the recently-used window, recently used again after a connection
                (TicketStatus.RecentlyUsed, T(TicketStatus.RecentlyUsed, ending: 89.8, validations: (0.2, 1))),
                (TicketStatus.Used, T(TicketStatus.RecentlyUsed, ending: 88, validations: (2, 1))),
                (TicketStatus.RecentlyUsed, T(TicketStatus.Used, ending: 80, validations: new[] { (10.0, 1), (0.2, 0) })),
                // journey over: used up, or usable again with tokens or validity left
                (TicketStatus.OutOfDate, T(TicketStatus.Used, ending: -1, validations: (91, 1))),
                (TicketStatus.Activated, T(TicketStatus.RecentlyUsed, Type.TokenTicket, ending: -1, tokens: 2, validations: (91, 1))),
                (TicketStatus.Activated, T(TicketStatus.Used, Type.DateTicket, ending: 1349, duration: 1440, validations: (91, 1))),
                // only connections (token number zero) on the device: no journey start to count from
                (TicketStatus.OutOfDate, T(TicketStatus.Used, validations: (10, 0))),
                // expiry, and removal after the retention time
                (TicketStatus.Expired, T(TicketStatus.Activated, expiration: -1)),
                (TicketStatus.Expired, T(TicketStatus.RecentlyUsed, ending: 88, expiration: -1, validations: (2, 1))),
                (TicketStatus.Expired, T(TicketStatus.Expired, expiration: -1)),
                (TicketStatus.RetentionTimeExpired, T(TicketStatus.Expired, expiration: -month)),
                (TicketStatus.OutOfDate, T(TicketStatus.OutOfDate, ending: -60, validations: (150, 1))),
                (TicketStatus.RetentionTimeExpired, T(TicketStatus.OutOfDate, ending: -month, validations: (month + 90, 1))),
                (TicketStatus.RetentionTimeExpired, T(TicketStatus.Used, ending: -month, validations: (month + 90, 1))),
                (TicketStatus.RetentionTimeExpired, T(TicketStatus.Canceled, expiration: -month)),
                (TicketStatus.RetentionTimeExpired, T(TicketStatus.Blacklisted, expiration: -month))
            };
            // The Select runs Update on each ticket as the two sequences are compared in list
            // order.
            Assert.Equal(cases.Select(c => c.expected), cases.Select(c => After(c.ticket)));

            // Index 5 is the two-token TokenTicket that went back to Activated, and its journey
            // ending is cleared to the default value.
            var activated = cases[5].ticket;
            Assert.Equal(default(DateTime), activated.EndingDate);
            // Every status value is run through Update once, only to show that none of them
            // throws.
            foreach (TicketStatus status in Enum.GetValues(typeof(TicketStatus)))
                T(status, validations: (1, 1)).Update();
        }

        [Fact]
        public void RemainingTimeAndProgress_CountDownTheJourney()
        {
            // Validated 30 minutes ago with a 90-minute maximum journey, so ending is now + 60,
            // remaining is 60 minutes and progress is 60 / 90 ≈ 0.67.
            var journey = T(TicketStatus.RecentlyUsed, validations: (30, 1));
            journey.Update();
            Assert.Equal(Now.DateTime.AddMinutes(60), journey.EndingDate, TimeSpan.FromSeconds(1));
            Assert.Equal(60, journey.GetRemainingTime().TotalMinutes, 1);
            Assert.Equal(60 / 90.0, journey.GetProgress(), 2);

            // The day ticket ends 1410 minutes ahead, yet the expected remaining time is 60, the
            // end of the 90-minute journey begun 30 minutes ago, and progress is again 60 / 90.
            var day = T(TicketStatus.Used, Type.DateTicket, ending: 1410, duration: 1440, validations: (30, 1));
            Assert.Equal((60, 0.67), (Math.Round(day.GetRemainingTime().TotalMinutes), Math.Round(day.GetProgress(), 2)));
            // Expiry 10 minutes ahead comes before the 60-minute ending, so it caps the remaining
            // time at 10.
            Assert.Equal(10, T(TicketStatus.Used, ending: 60, expiration: 10, validations: (30, 1)).GetRemainingTime().TotalMinutes, 1);

            var over = T(TicketStatus.Used, ending: -1, validations: (91, 1));
            Assert.True(over.GetRemainingTime() < TimeSpan.Zero);
            // Once the ending has passed, the remaining time is negative but progress stays at 0
            // rather than going below.
            Assert.Equal(0, over.GetProgress());
        }
    }
}
