namespace LanneTra.Tasks.Storage
{
	/// <summary>
	/// Module level report task filter
	/// </summary>
	public class ReportTaskFilter : ITaskFilter
	{
		#region ITaskFilter Members

		/// <summary>
		/// Accepts only ReportTask and ExtendReportTask instances.
		/// </summary>
		public bool Validate(ITask task)
		{
			return task is ReportTask || task is ExtendReportTask;
		}

		#endregion
	}
}
