using FenleVik.Api;
using FenleVik.Api.Exceptions;
using FenleVik.Api.Models;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using FenleVik.Data;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Profile = FenleVik.Data.Offer.Profile;
using CatalogEntry = FenleVik.Api.Models.CatalogEntry;
using Category = FenleVik.Data.Offer.Category;
using Product = FenleVik.Data.Offer.Product;

// ReSharper disable once CheckNamespace

namespace FenleVik.Business.Services
{
  /// <summary>
  /// This service manage all Offer related operations.
  /// </summary>
  public class OfferService : IOfferService
  {
    private readonly IApiService apiService;

    private readonly SqliteClient db;

    /// <summary>
    /// Server catalog date from the latest GetLastModified call. If that call fails, the value from
    /// an earlier call is kept, or DateTime.MinValue before any call.
    /// </summary>
    private DateTime catalogLastModified;

    /// <summary>
    /// Initializes a new instance of the <see cref="OfferService"/> class.
    /// </summary>
    /// <param name="apiService"></param>
    /// <param name="sqlite"></param>
    public OfferService(IApiService apiService, ISqlite sqlite)
    {
      this.apiService = apiService;
      db = new SqliteClient(sqlite.GetConnection());
    }

    /// <summary>
    /// Synchronize catalog.
    /// 1- Check catalog LastModified date.
    /// 2- Ask for getting catalog from server if necessary.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The fresh catalog.</returns>
    public async Task<Catalog> SynchronizeCatalog(CancellationToken cancellationToken = new CancellationToken())
    {
      // Returns null when the catalog is current, so callers must treat null as "nothing changed".
      if (!await IsCatalogUpdateNeeded(cancellationToken).ConfigureAwait(false))
      {
        return null;
      }

      // Runs the download on the thread pool. The token also goes to Task.Run, so a token that is
      // already cancelled skips the download.
      IEnumerable<CatalogEntry> catalogEntries = await Task.Run(async () => await apiService.FenleVik.Catalog.GetCatalog(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false);
      Catalog catalog = catalogEntries.ToLocal();
      await db.SaveCatalog(catalog).ConfigureAwait(false);

      // The cache flags are set only after SaveCatalog completes. If the save throws,
      // CatalogLastUpdated keeps its old value and the next sync tries again.
      AppSettings.IsCatalogCached = true;
      AppSettings.CatalogLastUpdated = catalogLastModified;

      return catalog;
    }

    /// <summary>
    /// Forces a catalog update when a cart product has a per-customer sale limit.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns><c>true</c> if the catalog was updated, <c>false</c> otherwise.</returns>
    public async Task<bool> CheckCatalogUpdateNeeded(CancellationToken cancellationToken = new CancellationToken())
    {
      // Checks every cart line against every product. Any cart product with a non-null
      // MaxSaleNumberPerCustomer sets the flag. An empty cart returns false without a network
      // call.
      IEnumerable<CartEntry> entries = await db.GetAll<CartEntry>().ConfigureAwait(false);
      IEnumerable<Product> products = await db.GetAll<Product>().ConfigureAwait(false);
      var catalogUpdateNeeded = false;
      foreach (CartEntry cartEntry in entries)
      {
        foreach (Product product in products)
        {
          if (cartEntry.ProductId == product.Id)
          {
            if (product.MaxSaleNumberPerCustomer != null)
            {
              catalogUpdateNeeded = true;
            }
          }
        }
      }
        if (catalogUpdateNeeded)
        {
          // Errors from the forced update propagate, so the method does not return false after a
          // failed refresh.
          await ForceCatalogUpdate(cancellationToken);
        }

        return catalogUpdateNeeded;
    }

    /// <summary>
    /// Force catalog update.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The fresh catalog.</returns>
    public async Task<Catalog> ForceCatalogUpdate(CancellationToken cancellationToken = new CancellationToken())
    {
      // Unlike IsCatalogUpdateNeeded, API errors are not caught here, and the catalog is always
      // downloaded, whatever the date.
      catalogLastModified = await apiService.FenleVik.Catalog.GetLastModified(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
      IEnumerable<CatalogEntry> catalogEntries = await Task.Run(async () => await apiService.FenleVik.Catalog.GetCatalog(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false);
      Catalog catalog = catalogEntries.ToLocal();
      await db.SaveCatalog(catalog).ConfigureAwait(false);

      AppSettings.IsCatalogCached = true;
      AppSettings.CatalogLastUpdated = catalogLastModified;

      return catalog;
    }

    /// <summary>
    /// Gets the categories.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The categories.</returns>
    public async Task<IEnumerable<Category>> GetCategories(CancellationToken cancellationToken = new CancellationToken())
    {
      return await db.GetAll<Category>(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the category.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The category.</returns>
    public async Task<Category> GetCategory(int id, CancellationToken cancellationToken = new CancellationToken())
    {
      return await db.Get<Category>(id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the product.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The product.</returns>
    public async Task<Product> GetProduct(int id, CancellationToken cancellationToken = new CancellationToken())
    {
      return await db.Get<Product>(id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the products from category.
    /// </summary>
    /// <param name="categoryId">The category identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The products.</returns>
    public async Task<IEnumerable<Product>> GetProductsFromCategory(int categoryId, CancellationToken cancellationToken = new CancellationToken())
    {
      return await db.GetProductsFromCategory(categoryId, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the profile.
    /// </summary>
    /// <param name="profileId">The profile identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The profile.</returns>
    public async Task<Profile> GetProfile(int profileId, CancellationToken cancellationToken = new CancellationToken())
    {
      return await db.Get<Profile>(profileId, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the product information.
    /// </summary>
    /// <param name="productId">The product identifier.</param>
    /// <param name="profileId">The profile identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The product information.</returns>
    public async Task<ProductInfo> GetProductInfo(int productId, int profileId, CancellationToken cancellationToken = new CancellationToken())
    {
      Product product = await GetProduct(productId, cancellationToken).ConfigureAwait(false);
      Profile profile = await GetProfile(profileId, cancellationToken).ConfigureAwait(false);

      return await GetProductInfo(product, profile, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the product information.
    /// </summary>
    /// <param name="product">The product.</param>
    /// <param name="profile">The profile.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The product information.</returns>
    public async Task<ProductInfo> GetProductInfo(Product product, Profile profile, CancellationToken cancellationToken = new CancellationToken())
    {
      // Price and VAT come from the product/profile pair, not from the product alone.
      ProductProfileAssociation ppa = await db.GetProductProfileAssociation(product.Id, profile.Id, cancellationToken).ConfigureAwait(false);

      return new ProductInfo(product, profile, ppa.Price, ppa.ValueAddedTax);
    }

    /// <summary>
    /// Gets the profiles from product.
    /// </summary>
    /// <param name="productId">The product identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The profiles.</returns>
    public async Task<IEnumerable<Profile>> GetProfilesFromProduct(int productId, CancellationToken cancellationToken = new CancellationToken())
    {
      return await db.GetProfilesFromProduct(productId, cancellationToken).ConfigureAwait(false);
    }

    private async Task<bool> IsCatalogUpdateNeeded(CancellationToken cancellationToken = new CancellationToken())
    {
      try
      {
        // An API error is swallowed, so the comparison below uses the previous
        // catalogLastModified.
        catalogLastModified = await apiService.FenleVik.Catalog.GetLastModified(AppSettings.AuthToken, cancellationToken).ConfigureAwait(false);
      }
      catch (FenleVikApiException)
      {
      }

      // Strictly greater. Equal dates mean no update, and a first call whose fetch failed
      // (MinValue) never triggers one.
      return catalogLastModified > AppSettings.CatalogLastUpdated;
    }

    private static readonly Logger Log = LogManager.DefaultConfiguration.GetFor<OfferService>();
  }
}
