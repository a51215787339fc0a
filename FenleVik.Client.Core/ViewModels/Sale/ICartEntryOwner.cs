using FenleVik.Client.Core.Helpers;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    /// <summary>
    /// Owner of the cart entries, which removes an entry from the cart.
    /// </summary>
    public interface ICartEntryOwner : IEnumerableOwner<CartEntryViewModel>
    {
    }
}
