using System;
using SQLite;

namespace FenleVik.Data.Offer
{
    /// <summary>
    /// Equality and hashing use Id alone: categories with the same id are equal even when name,
    /// description or media URL differ.
    /// </summary>
    public class Category : IEquatable<Category>
    {
        public Category()
        {
        }

        public Category(int id, string name, string description, string mediaUrl)
        {
            Id = id;
            Name = name;
            Description = description;
            MediaUrl = mediaUrl;
        }

        [PrimaryKey, Column("_id")]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string MediaUrl { get; set; }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && Equals((Category) obj);
        }

        public override int GetHashCode()
        {
            // Matches Equals. Changing Id while the object is in a hash set or is a dictionary key
            // leaves it unfindable.
            return Id;
        }

        public bool Equals(Category other)
        {
            return other != null && Id == other.Id;
        }
    }
}
