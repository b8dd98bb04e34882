namespace LanneTra.Tasks.Helpers
{
    /// <summary>
    /// Explicit ids start at 1, so 0 never names an executor.
    /// </summary>
    public enum ExecutorIds: int
    {
        exIdNEMX = 1,
        exIdChat = 2,
        exIdFS = 3,
        exIdIE = 4,
        exIdReg = 5
    }
}
