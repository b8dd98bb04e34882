namespace LanneTra.Tasks.Storage
{
	/// <summary>
	/// Module level export task filter
	/// </summary>
	public class ExportTaskFilter : ITaskFilter
	{
		#region ITaskFilter Members

		/// <summary>
		/// Accepts only tasks that are ExportTask or derive from it.
		/// </summary>
		public bool Validate(ITask task)
		{
			return task is ExportTask;
		}

		#endregion
	}
}
