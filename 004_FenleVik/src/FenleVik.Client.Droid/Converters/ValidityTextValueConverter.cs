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
            switch (value)
            {
                case TicketStatus.DeadlinePassed:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_time_below_30);
                case TicketStatus.Validated:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_time_end);
                case TicketStatus.NotYetValidated:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_time_not_valid);
                case TicketStatus.ProductValidityExpired:
                    return AppStrings.Get(Resource.String.lbl_ticket_details_product_end);
                default:
                    return string.Empty;
            }
        }
    }
}
