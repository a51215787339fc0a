/*
 * Moves a ticket's status through its lifecycle from the current time, its validations and its
 * dates, and derives remaining time and progress for display. Update first fills a missing
 * EndingDate for used tickets, then hands the ticket to one handler for its current status. Each
 * handler sets Status at most once per call, e.g. to Expired, OutOfDate, back to Activated, or to
 * UserDeleted once the retention period has passed. When no matching validation exists, the
 * validation helpers fall back to a date 48 hours before UtcNow, and the handlers and duration
 * maths then use it as the last validation.
 */
using System;

using FenleVik.Data.Tickets;
using FenleVik.Core.Extensions;
using System.Linq;
using FenleVik.Core.Helpers;
using PCLStorage;
using System.Net.Http;

namespace FenleVik.Core.Helpers
{
    public static class TicketLifeManager
    {
        /// <summary>
        /// Both durations are read from AppSettings on every access, so a changed setting applies
        /// on the next Update.
        /// </summary>
        private static TimeSpan RecentlyUsedDuration => TimeSpan.FromSeconds(AppSettings.TicketRecentlyValidatedDurationSeconds);
        private static TimeSpan RetentionTime => TimeSpan.FromDays(AppSettings.TicketRetentionTime);

        /// <summary>
        /// Negative so that AddHours moves 48 hours back for the fallback dates used when no
        /// validation matches.
        /// </summary>
        private const int ANONYMIZE_DELAY = -48; // 48h

        public static void Update(this Ticket ticket)
        {
            // Must run before the switch so the handlers compare against a filled EndingDate; it
            // only fills a missing one for Used, RecentlyUsed or OutOfDate tickets.
            UpdateEndingDate(ticket);
            switch (ticket.Status)
            {

                // Generated and UserDeleted tickets are left unchanged; a status with no case
                // throws.
                case TicketStatus.Generated:
                    break;

                case TicketStatus.Activated:
                    HandleActivated(ticket);

                    break;

                case TicketStatus.RecentlyUsed:
                    HandleRecentlyUsed(ticket);

                    break;

                case TicketStatus.Used:
                    HandleUsed(ticket);

                    break;

                case TicketStatus.OutOfDate:
                    HandleOutOfDate(ticket);

                    break;

                case TicketStatus.Expired:
                    HandleExpired(ticket);

                    break;

                case TicketStatus.CanceledByCustomer:
                    HandleCanceledOrBlacklisted(ticket);

                    break;

                case TicketStatus.BlackListed:
                    HandleCanceledOrBlacklisted(ticket);

                    break;

                case TicketStatus.UserDeleted:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("Status", ticket.Status, "This ticket status is not implemented.");
            }
        }

        public static TimeSpan GetRemainingTime(this Ticket ticket)
        {
            // The remaining time is the soonest of three limits. With last token validation 10:00,
            // minimum duration 90 min, ending 11:00, expiration 18:00 and now 10:30, it is min(60,
            // 30, 450) = 30 min; a negative value means a limit has passed.
            var minDurationFromLastValidation = ticket.GetLastValidationDateWithToken() + ticket.GetMinDuration() - Now.DateTime;
            var timeToEndingDate = ticket.EndingDate - Now.DateTime;
            var timeToExpiration = ticket.ExpirationDate - Now.DateTime;

            return Min(Min(minDurationFromLastValidation, timeToEndingDate), timeToExpiration);
        }

        public static double GetProgress(this Ticket ticket)
        {
            var remainingTime = ticket.GetRemainingTime();

            // Past any limit, progress is clamped to 0.
            if (remainingTime < TimeSpan.Zero)
                return 0;

            // The denominator is the shorter of two spans: from the last validation of any kind to
            // EndingDate, and the minimum duration. With validation 10:00, ending 11:00 and
            // minimum 90 min it is 60 min, so 30 min remaining gives 0.5.
            var timeSinceLastValidationWithNoToken = ticket.EndingDate - ticket.GetLastValidationDate();
            var minDurationFromLastValidation = ticket.GetMinDuration();
            var usedDurationTotal = Min(timeSinceLastValidationWithNoToken, minDurationFromLastValidation);

            return remainingTime.Ticks / (double)usedDurationTotal.Ticks;
        }

        public static bool IsUsed(this Ticket ticket, bool includeOutOfDate = true)
        {
            // OutOfDate counts as used by default; passing false counts only Used and
            // RecentlyUsed.
            if (includeOutOfDate)
                return ticket.Status == TicketStatus.Used || ticket.Status == TicketStatus.OutOfDate || ticket.Status == TicketStatus.RecentlyUsed;

            return ticket.Status == TicketStatus.Used || ticket.Status == TicketStatus.RecentlyUsed;
        }

        public static DateTime GetLastValidationDateWithToken(this Ticket ticket)
        {
            // Validations with TokenNumber 0 are skipped here, unlike GetLastValidationDate, which
            // takes the newest of all validations.
            if (ticket.Validations != null && ticket.Validations.Any(x => x.TokenNumber != 0))
            {
                return ticket.Validations.Where(x => x.TokenNumber != 0).Max(x => x.DeviceDate);
            }

            return DateTime.UtcNow.AddHours(ANONYMIZE_DELAY);
        }

        public static DateTime GetLastValidationDate(this Ticket ticket)
        {
            if (ticket.Validations != null && ticket.Validations.Count != 0)
            {
                return ticket.Validations.Max(x => x.DeviceDate);
            }

            return DateTime.UtcNow.AddHours(ANONYMIZE_DELAY);
        }

        public static int GetLastValidationTokenNumber(this Ticket ticket)
        {
            if (ticket.Validations != null && ticket.Validations.Count != 0)
            {
                // Takes the token of the newest validation with a non-zero token; 0 is returned
                // for an empty list and also when every validation has token 0.
                var lastValidation = ticket.Validations.Where(x => x.TokenNumber != 0).OrderByDescending(x => x.DeviceDate).FirstOrDefault();
                return lastValidation != null ? lastValidation.TokenNumber : 0;
            }

            return 0;
        }

        /// <summary>
        /// Shorter of Duration and MaximumJourneyDuration, e.g. 2 h and 90 min give 90 min; an
        /// unset Duration leaves MaximumJourneyDuration.
        /// </summary>
        static TimeSpan GetMinDuration(this Ticket ticket)
        {
            if (ticket.Duration != default(TimeSpan))
                return Min(ticket.Duration, ticket.MaximumJourneyDuration);

            return ticket.MaximumJourneyDuration;
        }

        static void UpdateEndingDate(this Ticket ticket)
        {
            // Once EndingDate is set it is kept until a handler resets it to default.
            if (!ticket.IsUsed() || ticket.EndingDate != default(DateTime))
                return;

            // Counted from the last token validation, e.g. 10:00 plus a 1 h Duration ends at
            // 11:00; an unset Duration uses MaximumJourneyDuration instead.
            ticket.EndingDate = ticket.Duration == default(TimeSpan)
                ? ticket.GetLastValidationDateWithToken() + ticket.MaximumJourneyDuration
                : ticket.GetLastValidationDateWithToken() + ticket.Duration;
        }

        static TimeSpan Min(TimeSpan t1, TimeSpan t2)
        {
            // Ties return t1.
            return t1 > t2 ? t2 : t1;
        }

        /// <summary>
        /// Unset dates are skipped; if both are unset the result is default(DateTime), whose age is
        /// far beyond the retention period.
        /// </summary>
        static DateTime MinNotNull(DateTime t1, DateTime t2)
        {
            if (t1 == default(DateTime))
                return t2;
            if (t2 == default(DateTime))
                return t1;
            return t1 > t2 ? t2 : t1;
        }

        static void HandleActivated(Ticket ticket)
        {
            // Expiration is checked first, so a ticket past both dates becomes Expired rather than
            // OutOfDate.
            if (ticket.ExpirationDate != default(DateTime) && Now.DateTime > ticket.ExpirationDate)
            {
                ticket.Status = TicketStatus.Expired;
            }
            else if (ticket.EndingDate != default(DateTime) && Now.DateTime > ticket.EndingDate)
            {
                ticket.Status = TicketStatus.OutOfDate;
            }
        }

        private static void HandleRecentlyUsed(Ticket ticket)
        {
            if (ticket.ExpirationDate != default(DateTime) && Now.DateTime > ticket.ExpirationDate)
            {
                ticket.Status = TicketStatus.Expired;
                return;
            }

            if (ticket.EndingDate != default(DateTime) && Now.DateTime > ticket.EndingDate)
            {
                // An Unlimited ticket with tokens left goes back to Activated, and its EndingDate
                // is cleared so the next use sets a new one. Other tickets become OutOfDate, or go
                // straight to UserDeleted once the ending date is older than the retention period.
                if (ticket.Type == Ticket.TicketType.Unlimited && ticket.TokenCount > 0)
                {
                    ticket.Status = TicketStatus.Activated;
                    ticket.EndingDate = default(DateTime);
                }
                else
                {
                    ticket.Status = Now.DateTime - ticket.EndingDate > RetentionTime ? TicketStatus.UserDeleted : TicketStatus.OutOfDate;
                }
            }
            else
            {
                // Before the ending date, the ticket becomes Activated once the minimum duration
                // since the last token validation has passed. Otherwise it moves to Used once the
                // recently-used window since the last validation of any kind is over.
                if (Now.DateTime - ticket.GetLastValidationDateWithToken() > ticket.GetMinDuration())
                {
                    ticket.Status = TicketStatus.Activated;
                }
                else if (Now.DateTime - ticket.GetLastValidationDate() > RecentlyUsedDuration)
                {
                    ticket.Status = TicketStatus.Used;
                }
            }
        }

        private static void HandleUsed(Ticket ticket)
        {
            if (ticket.ExpirationDate != default(DateTime) && Now.DateTime > ticket.ExpirationDate)
            {
                ticket.Status = TicketStatus.Expired;
                return;
            }

            if (ticket.EndingDate != default(DateTime) && Now.DateTime > ticket.EndingDate)
            {
                // Same reactivation and retention rule as in HandleRecentlyUsed.
                if (ticket.Type == Ticket.TicketType.Unlimited && ticket.TokenCount > 0)
                {
                    ticket.Status = TicketStatus.Activated;
                    ticket.EndingDate = default(DateTime);
                }
                else
                {
                    ticket.Status = Now.DateTime - ticket.EndingDate > RetentionTime ? TicketStatus.UserDeleted : TicketStatus.OutOfDate;
                }
            }
            else
            {
                // The reverse of HandleRecentlyUsed: a validation within the recently-used window
                // moves the ticket back to RecentlyUsed, and the EndingDate check keeps a ticket
                // without an ending date out of Activated.
                if (Now.DateTime - ticket.GetLastValidationDateWithToken() > ticket.GetMinDuration() && ticket.EndingDate > Now.DateTime)
                {
                    ticket.Status = TicketStatus.Activated;
                }
                else if (Now.DateTime - ticket.GetLastValidationDate() < RecentlyUsedDuration)
                {
                    ticket.Status = TicketStatus.RecentlyUsed;
                }
            }
        }

        static void HandleOutOfDate(Ticket ticket)
        {
            if (ticket.EndingDate != default(DateTime) && Now.DateTime > ticket.EndingDate)
            {
                // Same reactivation rule as in HandleRecentlyUsed.
                if (ticket.Type == Ticket.TicketType.Unlimited && ticket.TokenCount > 0)
                {
                    ticket.Status = TicketStatus.Activated;
                    ticket.EndingDate = default(DateTime);

                    return;
                }
            }

            // UpdateEndingDate has filled EndingDate for OutOfDate tickets, so retention counts
            // from a real ending date.
            if (Now.DateTime - ticket.EndingDate > RetentionTime)
            {
                ticket.Status = TicketStatus.UserDeleted;
            }
        }

        static void HandleExpired(Ticket ticket)
        {
            // Retention counts from the earlier of the set ending and expiration dates: ending 5
            // days ago and expiration 2 days ago count from 5 days ago.
            if (Now.DateTime - MinNotNull(ticket.EndingDate, ticket.ExpirationDate) > RetentionTime)
            {
                ticket.Status = TicketStatus.UserDeleted;
            }
        }

        static void HandleCanceledOrBlacklisted(Ticket ticket)
        {
            // Canceled and blacklisted tickets follow the same retention rule as expired ones.
            if (Now.DateTime - MinNotNull(ticket.EndingDate, ticket.ExpirationDate) > RetentionTime)
            {
                ticket.Status = TicketStatus.UserDeleted;
            }
        }
    }
}
