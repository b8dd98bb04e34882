/*
 * Filter that accepts every task except SearchTask instances.
 */
namespace LanneTra.Tasks.Storage
{
    public class P2CTaskFilter : ITaskFilter
    {
        #region ITaskFilter Members

        public bool Validate(ITask task)
        {
            return !(task is SearchTask);
        }

        #endregion
    }
}
