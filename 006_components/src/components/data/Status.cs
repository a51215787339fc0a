namespace FenleVik.Data.Tickets
{
    public enum TicketStatus
    {
        Idle,
        Activated,
        RecentlyUsed,
        Used,
        OutOfDate,
        Expired,
        Canceled,
        Blacklisted,
        RetentionTimeExpired
    }
}
