using System.Collections.Generic;

namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// The case database's store of tasks and their result data.
    /// </summary>
    public interface ITasksProvider
    {
        /// <summary>
        /// Returns the id of the new task.
        /// </summary>
        int AddTask(string sessionId, string type, string value);

        void DeleteTask(int id);

        void UpdateTaskValue(int id, string value);

        void UpdateTaskRank(int id, int rank);

        List<Task> GetTasks();

        int AddTaskData(int id, byte[] data);

        int GetTaskDataCount(int id);

        /// <summary>
        /// Hands every TaskData of the task to del.
        /// </summary>
        void GetTaskData(int id, ResultDataDelegate del);

        /// <summary>
        /// Hands at most maxCount TaskData records after last_Id to del.
        /// </summary>
        void GetTaskData(int id, int last_Id, int maxCount, ResultDataDelegate del);

        void ClearTaskData(int id);
    }
}
