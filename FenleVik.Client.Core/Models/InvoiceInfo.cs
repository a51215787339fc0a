/*
 * Immutable pair of an invoice URL and an invoice number, both set only by the constructor.
 */
namespace FenleVik.Client.Core.Models
{
    public class InvoiceInfo
    {
        public InvoiceInfo(string url, int invoiceNumber)
        {
            Url = url;
            InvoiceNumber = invoiceNumber;
        }

        public string Url { get; }
        public int InvoiceNumber { get; }
    }
}
