/*
 * Task filter that accepts only SearchTask instances, including subclasses.
 */
using LanneTra.Model;

namespace LanneTra.Tasks.Storage
{
	#region SearchTaskFilter

	public class SearchTaskFilter : ITaskFilter
	{
		#region ITaskFilter Members

		public bool Validate(ITask task)
		{
			return task is SearchTask;
		}

		#endregion
	}

	#endregion
}
