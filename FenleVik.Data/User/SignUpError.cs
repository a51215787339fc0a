/*
 * Lists sign-up outcomes; the upper-case and alternate names are aliases of the first eleven
 * values, so Enum.Parse accepts either spelling and yields the same value.
 */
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
        Unknown,
        WrongSecretCode,
        PhoneHasBeenUsed,

        NO_ERROR = None,
        INVALID_UUID = InvalidUUID,
        UNKNOWN_UUID = UUIDNotFound,
        FORM_INVALID = MissingParameter,
        PASSWORD_MISSING = MissingPassword,
        PSEUDO_ALREADY_EXIST = DuplicateUsername,
        EMAIL_ALREADY_EXIST = DuplicateEmail,
        UNKNOWN_ERR = Unknown,
        /// <summary>
        /// Success, NO_ERROR and None are all 0, which is also the enum's default value.
        /// </summary>
        Success = None,
        WrongWcToken = InvalidUUID,
        WrongCustomerCode = UUIDNotFound,
        EmailHasBeenUsed = DuplicateEmail
    }
}
