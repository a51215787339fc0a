/*
 * Two genders, serialized as MALE and FEMALE through EnumMember.
 */
using System.Runtime.Serialization;

namespace FenleVik.Api.Models
{
    public enum GenderType
    {
        [EnumMember(Value = "MALE")]
        Male = 0,
        [EnumMember(Value = "FEMALE")]
        Female = 1
    }
}
