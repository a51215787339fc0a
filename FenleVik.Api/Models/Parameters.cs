/*
 * Server-side settings read as JSON: the OTP sender, attempt and SMS limits, code size and
 * blacklisting time; ticket timing, retention and transfer limits; password size; legal page URLs;
 * and two feature switches. Number fields missing from the JSON read as zero, and the switches
 * read as false.
 */
namespace FenleVik.Api.Models
{
    public class Parameters
    {
        public string OtpSmsSender { get; set; }
        public int OtpMaxAttempts { get; set; }
        public int OtpMaxSmsAllowed { get; set; }
        public int TicketRecentlyValidatedDurationSeconds { get; set; }
        public int TicketRetentionTime { get; set; }
        public int TicketMaxTransferCount { get; set; }
        public int OtpBlacklistingMinutes { get; set; }
        public int MaxOffLine { get; set; }
        public int OtpCodeSize { get; set; }
        public int CustomerPasswordSize { get; set; }
        public string DisclaimerUrl { get; set; }
        public string TermsOfSaleUrl { get; set; }
        public bool IsValidationConnectionEnable { get; set; }
        public bool IsImplicitAccountEnable { get; set; }
    }
}
