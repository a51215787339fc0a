/*
 * Contract for removing an item asynchronously; the interface is contravariant in the item type.
 */
using System.Threading.Tasks;

namespace FenleVik.Client.Core.Helpers
{
    public interface IEnumerableOwner<in T>
    {
        Task Remove(T item);
    }
}
