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
        Unknown,
        AccessDeniedException,

        NetworkException = NetworkError,
        UserNotFound = CustomerNotFound,
        UserNameAlreadyExists = DuplicateUsername,
        EmailAlreadyExists = DuplicateEmail,
        MissingParameterException = MissingParameter
    }
}
