namespace FenleVik.Data.User
{
    public enum SignUpError
    {
        None,
        InvalidUUID,
        UUIDNotFound,
        CustomerNotFound,
        DuplicateUsername,
        DuplicateEmail,
        MissingParameter,
        MissingPassword,
        Unknown
    }
}
