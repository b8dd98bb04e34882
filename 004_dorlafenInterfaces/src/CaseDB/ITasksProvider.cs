namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// The case database's store of tasks and their result data.
    /// </summary>
    public interface ITasksProvider
    {
    }
}
