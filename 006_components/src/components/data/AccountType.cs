namespace FenleVik.Data.User
{
    public enum AccountType
    {
        Unknown,
        Implicit,
        Explicit
    }
}
