/*
 * Links a customer to a profile as a SQLite row with an auto-incremented _id.
 */
using SQLite;

namespace FenleVik.Data.User
{
    public class CustomerProfile
    {
        public CustomerProfile()
        {
        }

        public CustomerProfile(int id, int customerId, int profileId)
        {
            Id = id;
            CustomerId = customerId;
            ProfileId = profileId;
        }

        /// <summary>
        /// Leaves Id null so the database generates it on insert, whereas the three-argument form
        /// sets it explicitly.
        /// </summary>
        public CustomerProfile(int customerId, int profileId)
        {
            CustomerId = customerId;
            ProfileId = profileId;
        }

        [PrimaryKey, AutoIncrement, Column("_id")]
        public int? Id { get; set; }

        public int CustomerId { get; set; }

        public int ProfileId { get; set; }
    }
}
