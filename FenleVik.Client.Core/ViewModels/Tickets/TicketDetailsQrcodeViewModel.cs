/*
 * Produces the signed text shown as a ticket's QR code and regenerates it on a timer while the tab
 * is visible. GetQrCodeContent joins ten fields with semicolons and signs the first nine with the
 * stored private key, so each refresh carries a new current time and signature. Each new value is
 * written on the main thread, and the parent is told through OnGenerate. The timer starts in the
 * constructor and in OnVisible, stops in OnHidden, and is released by Dispose.
 */
using System;
using System.Text;
using FenleVik.Core.Extensions;
using FenleVik.Core.Helpers;
using FenleVik.Core.Security.Cryptography;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;

namespace FenleVik.Client.Core.ViewModels.Tickets
{
    public class TicketDetailsQrcodeViewModel : TicketDetailsViewModelBase, IDisposable
    {
        /// <summary>
        /// Passed as both the first delay and the repeat period of the timer.
        /// </summary>
        private const int UpdateInterval = 25000;
        private readonly int count;
        private Timer timer;
        private string qrcodeContent;
        private readonly TicketDetailsViewModel parent;

        public TicketDetailsQrcodeViewModel(TicketDetailsViewModel parent, Ticket ticket, ProductInfo productInfo, int count)
        {
            this.parent = parent;
            Ticket = ticket;
            ProductInfo = productInfo;
            this.count = count;
            QrCodeContent = GetQrCodeContent();
            StartTimer();
        }

        public string QrCodeContent
        {
            get
            {
                return qrcodeContent;
            }
            private set {SetProperty(ref qrcodeContent,value);}
        }

        /// <summary>
        /// Swaps in the given ticket so that the content is rebuilt from it. The content is built
        /// on the calling thread; only the assignment and the parent notice go to the main thread.
        /// </summary>
        public void UpdateQrCode(Ticket ticket)
        {
            Ticket = ticket;
            var content = GetQrCodeContent();
            InvokeOnMainThread(() =>
            {
                QrCodeContent = content;
                parent.OnGenerate();
            });
        }

        public void Dispose()
        {
            timer?.Dispose();
        }

        public override void OnHidden()
        {
            base.OnHidden();
            StopTimer();
        }

        public override void OnVisible()
        {
            base.OnVisible();
            StartTimer();
        }

        /// <summary>
        /// The signature covers fields 0 to 8 with their separators, but not the ';' before field
        /// 9. For fields a to i, the signed text is "a;b;...;i", and the result is that text plus
        /// ";" plus the signature.
        /// </summary>
        private string GetQrCodeContent()
        {
            var content = new StringBuilder();
            content.Append(Ticket.Id);                                      //0
            content.Append(";");
            content.Append(ProductInfo.Product.Id);                         //1
            content.Append(";");
            content.Append(ProductInfo.Profile.Id);                         //2
            content.Append(";");
            content.Append(AppSettings.PublicKey);                          //3
            content.Append(";");
            content.Append(Ticket.Sign);                                    //4
            content.Append(";");
            content.Append(TicketLifeManager.GetLastValidationDateWithToken(Ticket).ToLocalTime().ToUtcIso8601()); //5
            content.Append(";");
            content.Append(TicketLifeManager.GetLastValidationDate(Ticket).ToLocalTime().ToUtcIso8601());          //6
            content.Append(";");
            content.Append(count);                                          //7
            content.Append(";");
            content.Append(Now.DateTime.ToLocalTime().ToUtcIso8601()); // Local time                   //8
            var signature = KeySigner.Sign(content.ToString(), AppSettings.EncryptedPrivateKey, AppSettings.PrivateKeyPassPhrase);
            content.Append(";");
            content.Append(signature);                                      //9
            return content.ToString();
        }

        private void StartTimer()
        {
            // This guard keeps OnVisible, which follows the constructor, from starting a second
            // timer.
            if (timer != null) return;
            timer = new Timer(_ =>
            {
                OnTick();
            }, null, UpdateInterval, UpdateInterval);
        }

        private void StopTimer()
        {
            if (timer == null) return;
            timer.Dispose();
            // Nulling the field lets StartTimer create a fresh timer on the next OnVisible.
            timer = null;
        }

        /// <summary>
        /// Builds the content on the timer's thread and only sets the bound property and notifies
        /// the parent on the main thread.
        /// </summary>
        private void OnTick()
        {
            var content = GetQrCodeContent();
            InvokeOnMainThread(() =>
            {
                QrCodeContent = content;
                parent.OnGenerate();
            });
        }
    }
}
