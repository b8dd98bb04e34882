namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// Receives one stored result record (a TaskData, for example) as a provider reads it.
    /// </summary>
    public delegate void ResultDataDelegate(object data);
}
