namespace LanneTra.Tasks.Helpers
{
    /// <summary>
    /// Which timestamp a date filter applies to; Any matches every kind.
    /// </summary>
    public enum DateType : int
    {
        Any,
        Created,
        Modified,
        LastAccessed,
        Sent,
        Deleted,
        Received,
        Changed
    }
}
