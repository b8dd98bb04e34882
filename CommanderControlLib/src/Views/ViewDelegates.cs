/*
 * Declares four void callback types for views, taking an int percentage, nothing, a bool, and a
 * URL string.
 */
namespace CommanderControlLib.Views
{
    public delegate void ProgressDelegate(int percent);

    public delegate void FinishedDelegate();

    public delegate void EnableProgressDelegate(bool enable);

    public delegate void ChangeDocumentURLDelegate(string url);
}
