namespace FenleVik.Data.Tickets
{
    /// <summary>
    /// The base members take the values 0 to 8 by position. Reordering them or inserting one
    /// changes the numbers that stored statuses map to.
    /// </summary>
    public enum TicketStatus
    {
        /// <summary>
        /// Each alias below equals one of these nine values, so == cannot tell Purchased from Idle,
        /// and ToString may print any name that shares a value.
        /// </summary>
        Idle,
        Activated,
        RecentlyUsed,
        Used,
        OutOfDate,
        Expired,
        Canceled,
        Blacklisted,
        RetentionTimeExpired,

        // Bought, never validated
        Generated = Idle,
        New = Idle,
        Purchased = Idle,
        // Can be validated (again)
        Activable = Activated,
        ReadyNotActivable = Activated,
        Paused = Activated,
        // Just validated, may be validated again (the server's ACTIVATED)
        PartiallyUsed = RecentlyUsed,
        ValidationInProgress = RecentlyUsed,
        Resumed = RecentlyUsed,
        ValidationInProgressUnusedTicket = RecentlyUsed,
        ValidationInClientConnNeeded = RecentlyUsed,
        // Journey running
        ValidationOk = Used,
        // Journey over, no validation left (the server's TERMINATED)
        Terminated = OutOfDate,
        OutOfTime = OutOfDate,
        Exhausted = OutOfDate,
        Unavailable = OutOfDate,
        CanceledByCustomer = Canceled,
        BlackListed = Blacklisted,
        Blocked = Blacklisted,
        // Past the retention time: no longer shown
        UserDeleted = RetentionTimeExpired,
        Removed = RetentionTimeExpired
    }
}
