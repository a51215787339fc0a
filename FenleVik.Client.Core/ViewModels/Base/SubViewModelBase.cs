/*
 * Base for view models opened to pick a value for another screen. The result, or default(TResult)
 * when Back or Cancel is used, is published on the messenger tagged with the MessageId received in
 * Init, and the view model then closes itself.
 */
using FenleVik.Client.Core.Models.Messages;
using FenleVik.Client.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Base
{
    public abstract class SubViewModelBase<TResult> : ViewModelBase, IBackViewModel
    {
        private IMvxCommand back;
        public IMvxCommand Back => back ?? (back =
            new MvxCommand(Cancel));

        protected string MessageId { get; set; }

        public void Init(string messageId)
        {
            MessageId = messageId;
        }

        protected void Cancel()
        {
            ReturnResult(default(TResult));
        }

        protected void ReturnResult(TResult result)
        {
            var message = new SubNavigationResultMessage<TResult>(this, MessageId, result);
            MessengerHub.Publish(message);

            Close();
        }
    }
}
