/*
 * Messenger notice of an updated price; Refresh defaults to true and can be changed after
 * construction.
 */
using MvvmCross.Plugins.Messenger;

namespace FenleVik.Client.Core.Models.Messages
{
    public class UpdatedPriceMessage : MvxMessage
    {
        public UpdatedPriceMessage(object sender, bool refresh = true)
            : base(sender)
        {
            Refresh = refresh;
        }

        public bool Refresh { get; set; }
    }
}
