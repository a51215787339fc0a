/*
 * Maps each ticket status to the RGB colour shown for it through MvvmCross colour bindings, with
 * OutOfDate and Expired sharing one red.
 */
using FenleVik.Data.Tickets;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.UI;
using System;
using System.Globalization;
using MvvmCross.Plugins.Color;

namespace FenleVik.Core.Converters
{
    public class StatusColorValueConverter : MvxColorValueConverter<TicketStatus>
    {
        protected override MvxColor Convert(TicketStatus value, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case TicketStatus.RecentlyUsed: // ORANGE
                    return new MvxColor(255, 168, 41);
                case TicketStatus.Used: // GREEN
                    return new MvxColor(57, 211, 141);
                case TicketStatus.OutOfDate: // RED
                    return new MvxColor(249, 38, 73);
                case TicketStatus.Expired: // RED
                    return new MvxColor(249, 38, 73);

                // Any status without its own case, such as Generated, Activated or UserDeleted, is
                // drawn white.
                default: // WHITE
                    return new MvxColor(255, 255, 255);
            }
        }
    }
}
