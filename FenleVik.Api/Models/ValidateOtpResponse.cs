/*
 * Result of checking an OTP code: a UUID and a status read from upper-case strings such as SUCCESS
 * or MAX_ATTEMPTS_EXCEEDED. A status string outside the five listed values makes the shared
 * converter throw.
 */
using System.Runtime.Serialization;

namespace FenleVik.Api.Models
{
    public class ValidateOtpResponse
    {
        public enum ValidationStatus
        {
            [EnumMember(Value = "SUCCESS")]
            Success = 0,
            [EnumMember(Value = "VALIDATION_DELAY_EXCEEDED")]
            ValidationDelayExceeded = 1,
            [EnumMember(Value = "MAX_ATTEMPTS_EXCEEDED")]
            MaxAttemptsExceeded = 2,
            [EnumMember(Value = "FAIL")]
            Fail = 3,
            [EnumMember(Value = "DEVICE_NOT_FOUND")]
            DeviceNotFound = 4
        }

        public string Uuid { get; set; }
        public ValidationStatus Status { get; set; }
    }
}
