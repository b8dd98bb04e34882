/*
 * Wraps a parameterless ITaskCreator T, built once in the constructor, and copies the Task
 * record's rank and id onto each task that T creates.
 */
using System;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Tasks
{
    public class BaseCreator<T> : ITaskCreator where T: ITaskCreator, new()
    {
        private T decoratedCreator;

        #region ITaskCreator Members

        public ITask Create(Task taskData)
        {
            ITask result = null;
            // InvalidOperationException is swallowed: the result is null if T's Create threw it,
            // otherwise it is the task as far as it was set.
            try
            {
                result = decoratedCreator.Create(taskData);
                result.Rank = taskData.Rank;
                result.SetId(taskData.Id);
            }
            catch (InvalidOperationException)
            {
            }

            return result;
        }

        #endregion

        public BaseCreator()
        {
            this.decoratedCreator = new T();
        }
    }
}
