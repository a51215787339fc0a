using FenleVik.Client.Core.Helpers;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    /// <summary>
    /// Owner of the profiles of a cart entry, which removes a profile from the entry.
    /// </summary>
    public interface ICartEntryProfileOwner : IEnumerableOwner<CartEntryProfileViewModel>
    {
    }
}
