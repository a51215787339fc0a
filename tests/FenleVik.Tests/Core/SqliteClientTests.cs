/*
 * Round-trips a sample catalog and customer profiles through SqliteClient on a throwaway SQLite
 * file, then reads them back by category, product and customer.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenleVik.Core.Helpers;
using FenleVik.Data;
using SQLite;
using Xunit;

namespace FenleVik.Tests.Core
{
    public class SqliteClientTests
    {
        [Fact]
        public async Task SaveCatalogAndCustomerProfiles_ThenQueryByCategoryProductAndCustomer()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db3");
            var connection = new SQLiteAsyncConnection(path);
            try
            {
                var db = new SqliteClient(connection);
                await db.CreateTables();
                await db.SaveCatalog(Mapper.ToLocal(MapperTests.SampleCatalog()));
                // The same catalog is saved twice, and the exact id lists below only hold if the
                // repeat save adds no duplicate rows.
                await db.SaveCatalog(Mapper.ToLocal(MapperTests.SampleCatalog()));

                Assert.Equal(new[] { 10, 11 }, (await db.GetProductsFromCategory(1)).Select(p => p.Id).OrderBy(i => i));
                Assert.Equal(new[] { 100, 101 }, (await db.GetProfilesFromProduct(10)).Select(p => p.Id).OrderBy(i => i));
                // Product 12 is linked only to profile 101, while product 10 has both profiles.
                Assert.Equal(new[] { 101 }, (await db.GetProfilesFromProduct(12)).Select(p => p.Id));
                Assert.Equal("Tram", (await db.Get<FenleVik.Data.Offer.Category>(2)).Name);

                await db.Save(new FenleVik.Data.User.CustomerProfile(7, 100));
                // A second profile for customer 7 is kept alongside the first rather than
                // replacing it.
                await db.Save(new FenleVik.Data.User.CustomerProfile(7, 101));
                Assert.Equal(new[] { 100, 101 }, (await db.GetCustomerProfiles(7)).Select(p => p.Id).OrderBy(i => i));
            }
            finally
            {
                // The connection is closed before the file is deleted, so the database file is no
                // longer held open.
                await connection.CloseAsync();
                System.IO.File.Delete(path);
            }
        }
    }
}
