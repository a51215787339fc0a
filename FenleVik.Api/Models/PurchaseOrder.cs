/*
 * Immutable payment request body holding a card scheme, an int amount and a save-card flag, all
 * fixed at construction.
 */
namespace FenleVik.Api.Models
{
    public class PurchaseOrder
    {
        public PurchaseOrder(CardType scheme, int amount, bool saveCard)
        {
            Scheme = scheme;
            Amount = amount;
            SaveCard = saveCard;
        }

        public CardType Scheme { get; }
        public int Amount { get; }
        public bool SaveCard { get; }
    }
}
