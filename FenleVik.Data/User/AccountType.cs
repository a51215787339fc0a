/*
 * Three base account kinds are declared here; the remaining names are aliases that share those
 * values.
 */
namespace FenleVik.Data.User
{
    public enum AccountType
    {
        Unknown,
        Implicit,
        Explicit,

        Public = Implicit,
        Person = Explicit,
        Legacy = Unknown,
        Individual = Explicit,
        Administrator = Implicit
    }
}
