/*
 * Carries a typed result back from a sub-navigation; MessageId must equal the id ShowSubViewModel
 * generated, so only the matching subscription acts on it.
 */
using MvvmCross.Plugins.Messenger;

namespace FenleVik.Client.Core.Models.Messages
{
    public class SubNavigationResultMessage<TResult> : MvxMessage
    {
        public SubNavigationResultMessage(object sender, string messageId, TResult result)
            : base(sender)
        {
            Result = result;
            MessageId = messageId;
        }

        public string MessageId { get; private set; }

        public TResult Result { get; private set; }
    }
}
