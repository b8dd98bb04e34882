namespace LanneTra.Tasks.Storage
{
	/// <summary>
	/// Module level computing task filter
	/// </summary>
	public class ComputingTaskFilter : ITaskFilter
	{
		#region ITaskFilter Members

		/// <summary>
		/// Accepts only tasks that are ComputingTask or derive from it.
		/// </summary>
		public bool Validate(ITask task)
		{
			return task is ComputingTask;
		}

		#endregion
	}
}
