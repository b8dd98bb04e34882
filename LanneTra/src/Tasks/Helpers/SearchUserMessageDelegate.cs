/*
 * Callback type that passes a single string message to its handlers.
 */
namespace LanneTra.Tasks.Helpers
{
    public delegate void SearchUserMessageDelegate(string message);
}
