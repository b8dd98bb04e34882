using System;

namespace LanneTra.Tasks.Helpers
{
    /// <summary>
    /// Task serialization info
    /// </summary>
    [Serializable]
    public class TaskSerializationInfo
    {
        /// <summary>
        /// task info
        /// </summary>
        public TaskInfo Info;

        /// <summary>
        /// constructor
        /// </summary>
        public TaskSerializationInfo() { }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="task">task ot serialize</param>
        public TaskSerializationInfo(ITask task)
        {
            // Stores the task info object as it is, for the serializer to write out.
            this.Info = task.Info;
        }
    }
}
