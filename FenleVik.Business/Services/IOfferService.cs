using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Data.Offer;

namespace FenleVik.Business.Services
{
    /// <summary>
    ///     Offer service
    /// </summary>
    public interface IOfferService
    {
        /// <summary>
        ///     Ensures that the catalog is synchronized with distant server
        /// </summary>
        /// <returns>The catalog. Null if catalog was not updated</returns>
        Task<Catalog> SynchronizeCatalog(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Forces catalog update
        /// </summary>
        /// <returns>The new catalog</returns>
        Task<Catalog> ForceCatalogUpdate(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Checks if catalog update is needed
        /// </summary>
        /// <returns>True if an update is needed</returns>
        Task<bool> CheckCatalogUpdateNeeded(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Fetches in local database and returns all categories
        /// </summary>
        /// <returns>Categories</returns>
        Task<IEnumerable<Category>> GetCategories(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Fetchs a category by its id
        /// </summary>
        /// <param name="id">The id of the category to find</param>
        /// <returns>The category, if found</returns>
        Task<Category> GetCategory(int id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Fetchs a product by its id
        /// </summary>
        /// <param name="id">The id of the product to find</param>
        /// <returns>The product, if found</returns>
        Task<Product> GetProduct(int id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Fetchs all products from the category
        /// </summary>
        /// <param name="categoryId">The id of the category to search in</param>
        /// <returns>A collection of found products</returns>
        Task<IEnumerable<Product>> GetProductsFromCategory(int categoryId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Gets all the profiles available for that product
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Profile collection, if any</returns>
        Task<IEnumerable<Profile>> GetProfilesFromProduct(int productId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Fetchs a profile by its id
        /// </summary>
        /// <param name="profileId">The id of the profile to find</param>
        /// <returns>The profile, if found</returns>
        Task<Profile> GetProfile(int profileId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Gets all product info by its id
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="profileId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ProductInfo> GetProductInfo(int productId, int profileId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        ///     Gets all product info from its object
        /// </summary>
        /// <param name="product"></param>
        /// <param name="profile"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ProductInfo> GetProductInfo(Product product, Profile profile, CancellationToken cancellationToken = default(CancellationToken));
    }
}
