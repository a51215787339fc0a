namespace FenleVik.Data.User
{
    public enum UpdateCustomerError
    {
        None,
        CustomerNotFound,
        DuplicateUsername,
        DuplicateEmail,
        MissingParameter,
        MissingPassword,
        NetworkError,
        Unknown
    }
}
