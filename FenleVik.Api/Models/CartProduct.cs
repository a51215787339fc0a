/*
 * One cart line, naming a product by Id, the chosen profile by ProfileId, and a quantity, all set
 * once in the constructor.
 */
namespace FenleVik.Api.Models
{
    public class CartProduct
    {
        public CartProduct(int id, int profileId, int quantity)
        {
            Id = id;
            ProfileId = profileId;
            Quantity = quantity;
        }

        public int Id { get; }
        public int ProfileId { get; }
        public int Quantity { get; }
    }
}
