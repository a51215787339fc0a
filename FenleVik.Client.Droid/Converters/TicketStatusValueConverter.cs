/*
 * Binding converter that maps a TicketStatus to the localized status word shown for a ticket.
 */
using System;
using System.Globalization;
using FenleVik.Client.Droid.Helpers;
using FenleVik.Data.Tickets;
using MvvmCross.Platform.Converters;

namespace FenleVik.Client.Droid.Converters
{
    public class TicketStatusValueConverter : MvxValueConverter<TicketStatus, string>
    {
        protected override string Convert(TicketStatus value, Type targetType, object parameter, CultureInfo culture)
        {
            // Used and RecentlyUsed both display the running label. OutOfDate and Expired get
            // separate labels. Any status not listed here yields an empty string.
            switch (value)
            {
                case TicketStatus.Idle:
                    return AppStrings.Get(Resource.String.ticket_status_registered);
                case TicketStatus.Activated:
                    return AppStrings.Get(Resource.String.ticket_status_enabled);
                case TicketStatus.RecentlyUsed:
                case TicketStatus.Used:
                    return AppStrings.Get(Resource.String.ticket_status_running);
                case TicketStatus.Expired:
                    return AppStrings.Get(Resource.String.ticket_status_expired);
                case TicketStatus.OutOfDate:
                    return AppStrings.Get(Resource.String.ticket_status_useExpired);
                default:
                    return string.Empty;
            }
        }
    }
}
