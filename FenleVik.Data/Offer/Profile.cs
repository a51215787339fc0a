using System;
using SQLite;

namespace FenleVik.Data.Offer
{
    /// <summary>
    /// Equality and hashing use Id alone: profiles with the same id are equal even when name,
    /// description or DefaultProfile differ.
    /// </summary>
    public class Profile : IEquatable<Profile>
    {
        public Profile()
        {
        }

        public Profile(int id, string name, string description, bool defaultProfile)
        {
            Id = id;
            Name = name;
            Description = description;
            DefaultProfile = defaultProfile;
        }

        [PrimaryKey, Column("_id")]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool DefaultProfile { get; set; }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && Equals((Profile) obj);
        }

        public override int GetHashCode()
        {
            // Matches Equals. Changing Id while the object is in a hash set or is a dictionary key
            // leaves it unfindable.
            return Id;
        }

        public bool Equals(Profile other)
        {
            return other != null && Id == other.Id;
        }
    }
}
