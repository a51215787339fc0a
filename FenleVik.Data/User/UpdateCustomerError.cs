/*
 * Lists outcomes of a customer update; the later names alias the first twelve values, so several
 * names can map to one error, and ToString may return any of them.
 */
namespace FenleVik.Data.User
{
    public enum UpdateCustomerError
    {
        /// <summary>
        /// None is 0, the enum's default value.
        /// </summary>
        None,
        CustomerNotFound,
        DuplicateUsername,
        DuplicateEmail,
        MissingParameter,
        MissingPassword,
        NetworkError,
        Unknown,
        AccessDeniedException,
        InvalidEmailFormat,
        InvalidName,
        InvalidSurname,

        NetworkException = NetworkError,
        UserNotFound = CustomerNotFound,
        UserNameAlreadyExists = DuplicateUsername,
        EmailAlreadyExists = DuplicateEmail,
        MissingParameterException = MissingParameter,
        InvalidEmail = DuplicateEmail,
        SignUpInfoError = MissingParameter,
        ServerError = AccessDeniedException
    }
}
