/*
 * Card brands mapped to their serialized strings through EnumMember. CB and MasterCard only alias
 * the values 0 and 2, so they serialize the same as CarteBleue and Mastercard.
 */
using System.Runtime.Serialization;

namespace FenleVik.Api.Models
{
    public enum CardType
    {
        [EnumMember(Value = "CB")]
        CarteBleue = 0,
        [EnumMember(Value = "VISA")]
        Visa = 1,
        [EnumMember(Value = "EUROCARD_MASTERCARD")]
        Mastercard = 2,
        [EnumMember(Value = "NONE")]
        None = 3,

        CB = CarteBleue,
        MasterCard = Mastercard
    }
}
