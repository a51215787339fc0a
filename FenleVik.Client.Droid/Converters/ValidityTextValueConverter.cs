/*
 * Binding converter that picks the validity sentence shown on ticket details for a TicketStatus.
 */
using System;
using System.Globalization;
using FenleVik.Client.Droid.Helpers;
using FenleVik.Data.Tickets;
using MvvmCross.Platform.Converters;

namespace FenleVik.Client.Droid.Converters
{
    public class ValidityTextValueConverter : MvxValueConverter<TicketStatus, string>
    {
        protected override string Convert(TicketStatus value, Type targetType, object parameter, CultureInfo culture)
        {
            // Activated, and any status not listed here, yields an empty string, so the bound text
            // is blank for it.
            switch (value)
            {
                case TicketStatus.OutOfDate:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_time_below_30);
                case TicketStatus.RecentlyUsed:
                case TicketStatus.Used:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_time_end);
                case TicketStatus.Idle:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_time_not_valid);
                case TicketStatus.Expired:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_product_end);
                default:
                    return string.Empty;
            }
        }
    }
}
