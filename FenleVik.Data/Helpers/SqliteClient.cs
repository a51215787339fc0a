/*
 * Wraps one sqlite-net async connection with typed create, read, save and delete operations for
 * the cart, catalog, ticket, order and customer tables. Almost every public method awaits the
 * static Mutex and holds it in a using block around its database calls, so every instance shares
 * one lock. Lookups that span a link table run in two steps: they read the link rows, collect the
 * target ids, then load the matching rows with an IN query. SaveCatalog swaps the whole catalog by
 * emptying five tables and bulk-inserting the new rows while holding Mutex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenleVik.Data.Cart;
using FenleVik.Data.Offer;
using FenleVik.Data.Tickets;
using SQLite;
using FenleVik.Data.User;

namespace FenleVik.Data
{
    public class SqliteClient
    {
        /// <summary>
        /// Supplied by the caller; nothing in this class opens or closes it.
        /// </summary>
        private readonly SQLiteAsyncConnection connection;
        /// <summary>
        /// Static, so all SqliteClient instances, even on different connections, wait on the same
        /// lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Types whose tables CreateTables builds; DropTables names the same thirteen types one by
        /// one, so a type added here must also be added there.
        /// </summary>
        private static readonly Type[] Tables =
        {
            typeof (CartEntry), typeof (CatalogEntry), typeof (Category), typeof (Product),
            typeof (Profile), typeof (ProductProfileAssociation), typeof(Ticket)
            ,typeof(Order), typeof(OrderProduct), typeof(PurchaseHistory), typeof(Validation) 
            ,typeof(Customer), typeof(CustomerProfile) 
        };

        public SqliteClient(SQLiteAsyncConnection connection)
        {
            this.connection = connection;
        }

        public async Task CreateTables(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // AllImplicit makes sqlite-net treat an Id property as an auto-increment primary
                // key and index properties whose names end in Id.
                await connection.CreateTablesAsync(CreateFlags.AllImplicit, Tables).ConfigureAwait(false);
            }
        }

        #region Drop all
        public async Task DropTables(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Each table is dropped separately, and sqlite-net drops with IF EXISTS, so a
                // table that was never created does not stop the rest.
                await connection.DropTableAsync<CartEntry>().ConfigureAwait(false);
                await connection.DropTableAsync<CatalogEntry>().ConfigureAwait(false);
                await connection.DropTableAsync<Category>().ConfigureAwait(false);
                await connection.DropTableAsync<Product>().ConfigureAwait(false);
                await connection.DropTableAsync<Profile>().ConfigureAwait(false);
                await connection.DropTableAsync<ProductProfileAssociation>().ConfigureAwait(false);
                await connection.DropTableAsync<Ticket>().ConfigureAwait(false);
                await connection.DropTableAsync<Order>().ConfigureAwait(false);
                await connection.DropTableAsync<OrderProduct>().ConfigureAwait(false);
                await connection.DropTableAsync<PurchaseHistory>().ConfigureAwait(false);
                await connection.DropTableAsync<Validation>().ConfigureAwait(false);
                await connection.DropTableAsync<Customer>().ConfigureAwait(false);
                await connection.DropTableAsync<CustomerProfile>().ConfigureAwait(false);
            }
        }
        #endregion

        public async Task DropTable<T>(CancellationToken cancellationToken = default(CancellationToken)) where T : new()
        {
            // Drops only T's table, and does not take Mutex like the other methods do.
            await connection.DropTableAsync<T>().ConfigureAwait(false);
        }

        public async Task<T> Get<T>(int id, CancellationToken cancellationToken = default(CancellationToken)) where T : new()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// GetAsync looks up by primary key and throws if no row has that id, rather than
				// returning null.
				return await connection.GetAsync<T>(id).ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<T>> GetAll<T>(CancellationToken cancellationToken = default(CancellationToken)) where T : new()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// Loads the whole table into memory; an empty table gives an empty list.
				return await connection.Table<T>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Delete(object item, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// sqlite-net finds the row to delete from item's primary key, so item must be of a
				// mapped type with one.
				await connection.DeleteAsync(item).ConfigureAwait(false);
            }
        }

        public async Task Delete<T>(int id, CancellationToken cancellationToken = default(CancellationToken)) where T : new()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The row is loaded first because DeleteAsync needs an object; a missing id makes
                // GetAsync throw, so nothing is deleted.
                var item = await connection.GetAsync<T>(id).ConfigureAwait(false);
                await connection.DeleteAsync(item).ConfigureAwait(false);
            }
        }

        public async Task DeleteAll<T>(CancellationToken cancellationToken = default(CancellationToken)) where T : new()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The work is done by DeleteAllWithoutLock so that callers already holding Mutex,
                // such as SaveCatalog, can empty a table without requesting the lock again.
                await DeleteAllWithoutLock<T>(cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task DeleteAllWithoutLock<T>(CancellationToken cancellationToken = default(CancellationToken)) where T : new()
        {
            // Empties the table by dropping and recreating it instead of deleting rows, so the
            // table ends up empty with the schema mapped from the current T.
            await connection.DropTableAsync<T>().ConfigureAwait(false);
            await connection.CreateTableAsync<T>().ConfigureAwait(false);
        }

        public async Task Save(object item, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// A row with the same primary key is overwritten; otherwise a new row is inserted.
				await connection.InsertOrReplaceAsync(item).ConfigureAwait(false);
            }
        }

        public async Task SaveAll(IEnumerable items, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// All items are written on the synchronous connection inside one transaction, so
				// an exception on any item rolls back the whole batch.
				await connection.RunInTransactionAsync(c =>
				{
					foreach (var item in items)
					{
						c.InsertOrReplace(item);
					}
				});
            }
        }

        public async Task<CartEntry> GetCartEntry(int productId, int profileId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// Returns null when that product and profile pair has no cart row.
				return await connection.Table<CartEntry>().Where(x => x.ProductId == productId && x.ProfileId == profileId).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<CartEntry>> GetCartEntries(Product product, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// Reads product.Id to build the filter, so product must not be null.
				return await connection.Table<CartEntry>().Where(x => x.ProductId == product.Id).ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<Product>> GetProductsFromCategory(int categoryId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // CatalogEntry links categories to products; for category 4 with entries pointing
                // at products 7, 9 and 7, ids becomes [7, 9, 7].
                var entries = await connection.Table<CatalogEntry>().Where(e => e.CategoryId == categoryId).ToListAsync().ConfigureAwait(false);
                var ids = entries.Select(e => e.ProductId).ToList();

                // The Contains call becomes an IN clause, so ids [7, 9, 7] return products 7 and 9
                // once each; no entries give an empty list.
                return await connection.Table<Product>().Where(p => ids.Contains(p.Id)).ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<Profile>> GetProfilesFromProduct(int productId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // ProductProfileAssociation is the link table; only its ProfileId values are used
                // here.
                var associations = await connection.Table<ProductProfileAssociation>().Where(x => x.ProductId == productId).ToListAsync().ConfigureAwait(false);
                var ids = associations.Select(x => x.ProfileId).ToList();

                return await connection.Table<Profile>().Where(p => ids.Contains(p.Id)).ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task<ProductProfileAssociation> GetProductProfileAssociation(int productId, int profileId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
				// Null when the pair is not linked; the first match wins if the pair is stored
				// twice.
				return await connection.Table<ProductProfileAssociation>().Where(x => x.ProductId == productId && x.ProfileId == profileId).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }

        public async Task SaveCatalog(Catalog catalog)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Runs while Mutex is held, so no other method here can read between the drops and
                // the inserts.
                await DeleteAllWithoutLock<CatalogEntry>().ConfigureAwait(false);
                await DeleteAllWithoutLock<Category>().ConfigureAwait(false);
                await DeleteAllWithoutLock<Product>().ConfigureAwait(false);
                await DeleteAllWithoutLock<Profile>().ConfigureAwait(false);
                await DeleteAllWithoutLock<ProductProfileAssociation>().ConfigureAwait(false);

                // The new rows are inserted as given into the freshly emptied tables, keeping any
                // ids the catalog already carries.
                await connection.InsertAllAsync(catalog.Entries).ConfigureAwait(false);
                await connection.InsertAllAsync(catalog.Categories).ConfigureAwait(false);
                await connection.InsertAllAsync(catalog.Products).ConfigureAwait(false);
                await connection.InsertAllAsync(catalog.Profiles).ConfigureAwait(false);
                await connection.InsertAllAsync(catalog.ProductProfileAssociations).ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<Validation>> GetValidations(int ticketId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Every validation row stored for the ticket; an unknown ticket id gives an empty
                // list.
                return await connection.Table<Validation>().Where(x => x.TicketId == ticketId).ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<OrderProduct>> GetOrderProducts(int orderId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Order lines are matched on OrderId alone, in the order SQLite returns them.
                return await connection.Table<OrderProduct>().Where(x => x.OrderId == orderId).ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<Profile>> GetCustomerProfiles(int customerId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // CustomerProfile links customers to profiles; profile ids with no Profile row are
                // dropped by the IN query that follows.
                var customerProfiles = await connection.Table<CustomerProfile>().Where(x => x.CustomerId == customerId).ToListAsync().ConfigureAwait(false);
                var ids = customerProfiles.Select(x => x.ProfileId).ToList();

                return await connection.Table<Profile>().Where(p => ids.Contains(p.Id)).ToListAsync().ConfigureAwait(false);
            }
        }
    }
}
