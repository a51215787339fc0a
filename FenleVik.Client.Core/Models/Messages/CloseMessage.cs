/*
 * Messenger message that requests a close; Recipient names the target view type, and null means no
 * particular type.
 */
using System;
using MvvmCross.Plugins.Messenger;

namespace FenleVik.Client.Core.Models.Messages
{
    public class CloseMessage : MvxMessage
    {
        public CloseMessage(object sender, Type recipient = null)
            : base(sender)
        {
            Recipient = recipient;
        }

        public Type Recipient { get; }
    }
}
