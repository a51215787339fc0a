/*
 * Four payment states; Ok, Pending and Error are aliases that share the values of Done, Wait and
 * Refused.
 */
namespace FenleVik.Client.Core.Models
{
    public enum PaymentStatus
    {
        Done,
        Refused,
        Canceled,
        Wait,

        Ok = Done,
        Pending = Wait,
        Error = Refused
    }
}
