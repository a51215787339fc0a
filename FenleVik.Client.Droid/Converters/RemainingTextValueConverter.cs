/*
 * Binding converter that picks the label shown next to a ticket's remaining or past time, based on
 * its TicketStatus.
 */
using System;
using System.Globalization;
using FenleVik.Client.Droid.Helpers;
using FenleVik.Data.Tickets;
using MvvmCross.Platform.Converters;

namespace FenleVik.Client.Droid.Converters
{
    public class RemainingTextValueConverter : MvxValueConverter<TicketStatus, string>
    {
        protected override string Convert(TicketStatus value, Type targetType, object parameter, CultureInfo culture)
        {
            // Used and RecentlyUsed share the time-remaining label. Any other status, such as Idle
            // or Activated, gets an empty string.
            switch (value)
            {
                case TicketStatus.RecentlyUsed:
                case TicketStatus.Used:
                    return AppStrings.Get(Resource.String.lbl_time_remaining);
                case TicketStatus.OutOfDate:
                    return AppStrings.Get(Resource.String.lbl_ticket_validated_on);
                case TicketStatus.Expired:
                    return AppStrings.Get(Resource.String.lbl_expired_on_);
                default:
                    return string.Empty;
            }
        }
    }
}
