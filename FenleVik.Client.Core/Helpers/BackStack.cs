/*
 * Closes screens by publishing CloseMessage on the messenger, which is resolved from the MvvmCross
 * container on first use; subscribers read the message to decide whether to close. The generic
 * overloads send one message per type parameter, in order. The params overload sends one message
 * per listed type, or a single message with no recipient when given null or no types.
 */
using System;
using FenleVik.Client.Core.Models.Messages;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace FenleVik.Client.Core.Helpers
{
    public static class BackStack
    {
        private static IMvxMessenger messengerHub;
        private static IMvxMessenger MessengerHub => messengerHub ?? (messengerHub = Mvx.Resolve<IMvxMessenger>());

        public static void ClearHistory<TView1>(object sender)
        {
            MessengerHub.Publish(new CloseMessage(sender, typeof(TView1)));
        }

        public static void ClearHistory<TView1, TView2>(object sender)
        {
            ClearHistory<TView1>(sender);
            MessengerHub.Publish(new CloseMessage(sender, typeof(TView2)));
        }

        public static void ClearHistory(object sender, params Type[] recipients)
        {
            if (recipients == null || recipients.Length == 0)
            {
                MessengerHub.Publish(new CloseMessage(sender));
                return;
            }
            foreach (var recipient in recipients)
            {
                MessengerHub.Publish(new CloseMessage(sender, recipient));
            }
        }
    }
}
