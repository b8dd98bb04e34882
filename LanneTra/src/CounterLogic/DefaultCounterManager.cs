using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;

namespace LanneTra.CounterLogic
{
    /// <summary>
    /// Forced computing of a node's item counts, run as a ComputingTask in the model's task pool.
    /// </summary>
    public class DefaultCounterManager : ICounterManager
    {
        private StorageNode node;
        private ComputingTask task;

        public DefaultCounterManager(StorageNode node)
        {
            this.node = node;
        }

        public bool ForceComputingCompleted
        {
            get { return task != null && task.TaskState == TaskState.tsFinished; }
        }

        /// <summary>
        /// True from the start of the computing until its task has ended.
        /// </summary>
        public bool ForceComputingRunning
        {
            get { return task != null && !TaskStates.IsFinished(task.TaskState); }
        }

        public void StartForceCompute()
        {
            task = new ComputingTask(node);
            Model.Model.MainModel.TaskPool.Add(task);
        }

        public void StopForceCompute()
        {
            if (task != null)
            {
                Model.Model.MainModel.TaskPool.Stop(task);
            }
        }
    }
}
