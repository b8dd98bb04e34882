namespace dorlafen.Framework.Command
{
    /// <summary>
    /// Decides whether a condition holds for its caller.
    /// </summary>
    interface IConditionEvaluator
    {
        bool IsValid(object caller, Condition condition);
    }
}
