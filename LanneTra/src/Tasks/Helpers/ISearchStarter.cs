/*
 * Starts or resumes a search task, creates a new ISearchProcessor and lists the base node types.
 */
namespace LanneTra.Tasks.Helpers
{
    using System.Collections.Generic;

    public interface ISearchStarter
    {
        void StartTask();
        void ResumeTask();

        // Functions
        ISearchProcessor CreateNew();

        // Properties
        List<string> BaseNodeTypes { get; }
    }
}
