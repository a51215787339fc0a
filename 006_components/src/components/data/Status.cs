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
        RetentionTimeExpired,
        ReadyNotActivable,
        ValidationInProgress,

        // Bought, never validated
        Generated = Idle,
        Registered = Idle,
        NotYetValidated = Idle,
        New = Idle,
        Purchased = Idle,
        // Can be validated (again)
        Activable = Activated,
        Enabled = Activated,
        Paused = Activated,
        // Just validated, may be validated again
        PartiallyUsed = RecentlyUsed,
        Resumed = RecentlyUsed,
        ValidationInProgressUnusedTicket = RecentlyUsed,
        ValidationInClientConnNeeded = RecentlyUsed,
        Running = RecentlyUsed,
        // Journey running, no validation left
        Terminated = Used,
        ValidationOk = Used,
        AutoEnded = Used,
        Validated = Used,
        // Journey over
        OutOfTime = OutOfDate,
        Exhausted = OutOfDate,
        Unavailable = OutOfDate,
        UseExpired = OutOfDate,
        DeadlinePassed = OutOfDate,
        ProductValidityExpired = Expired,
        CanceledByCustomer = Canceled,
        BlackListed = Blacklisted,
        Blocked = Blacklisted,
        // Past the retention time: no longer shown
        UserDeleted = RetentionTimeExpired,
        Removed = RetentionTimeExpired
    }
}
