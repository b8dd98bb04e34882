/*
 * Accepts a task only when it is an IndexTask or an IndexLinkingTask, subclasses included.
 */
using LanneTra.Tasks;

namespace LanneTra.Tasks.Storage
{
    public class IndexTaskFilter : ITaskFilter
    {
        #region ITaskFilter Members

        public bool Validate(ITask task)
        {
            return task is IndexTask || task is IndexLinkingTask;
        }

        #endregion
    }
}
