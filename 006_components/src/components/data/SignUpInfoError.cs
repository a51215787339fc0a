namespace FenleVik.Data.User
{
    public enum SignUpInfoError
    {
        None,
        MissingFirstName,
        MissingLastName,
        MissingUserName,
        InvalidUserName,
        MissingEmail,
        InvalidEmail,
        MissingPassword,
        MissingPasswordAgain,
        InvalidPassword,
        PasswordDiscrepancy,
        AcceptConditionsNeeded,
        InvalidBirthDate,

        TERMS_NOT_ACCEPTED = AcceptConditionsNeeded,
        PASSWORD_INVALID = InvalidPassword,
        BIRTH_DATE_ERROR = InvalidBirthDate,
        EMAIL_INVALID_FORMAT = InvalidEmail,
        USERNAME_INVALID = InvalidUserName,
        FIRSTNAME_MANDATORY = MissingFirstName,
        LASTNAME_MANDATORY = MissingLastName,
        EMAIL_MANDATORY = MissingEmail,
        USERNAME_MANDATORY = MissingUserName,
        PASSWORD_MANDATORY = MissingPassword,
        PASSWORD2_MANDATORY = MissingPasswordAgain,
        PASSWORDS_DONT_MATCH = PasswordDiscrepancy,
        MailMissing = MissingEmail,
        MailNotValid = InvalidEmail,
        BirthdateNonValid = InvalidBirthDate
    }
}
