namespace dorlafen.Framework.Command
{
    /// <summary>
    /// A named condition of a command, with the properties it was declared with.
    /// </summary>
    public interface ICondition
    {
        string Name { get; }

        string this[string key] { get; }

        Properties Properties { get; }

        bool IsValid(object caller);
    }
}
