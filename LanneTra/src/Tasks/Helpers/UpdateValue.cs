/*
 * Keys for progress updates: source, destination, progress and a progress count.
 */
namespace LanneTra.Tasks.Helpers
{
    using System;

    public enum UpdateValue
    {
        Source,
        Destination,
        Progress,
        ProgressCount
    }
}
