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
        InvalidBirthDate
    }
}
