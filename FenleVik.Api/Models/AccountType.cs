/*
 * Account kinds with the wire names IMPLICIT and EXPLICIT. The last three members are aliases that
 * share the values of Unknown, Explicit and Implicit.
 */
using System.Runtime.Serialization;

namespace FenleVik.Api.Models
{
    public enum AccountType
    {
        [IgnoreDataMember]
        Unknown = 0,
        [EnumMember(Value = "IMPLICIT")]
        Implicit = 1,
        [EnumMember(Value = "EXPLICIT")]
        Explicit = 2,

        Legacy = Unknown,
        Individual = Explicit,
        Administrator = Implicit
    }
}
