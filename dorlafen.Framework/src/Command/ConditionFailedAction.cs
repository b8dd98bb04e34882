namespace dorlafen.Framework.Command
{
    /// <summary>
    /// What happens to a command whose condition is not met.
    /// </summary>
    public enum ConditionFailedAction
    {
        Exclude,
        Disable
    }
}
