namespace LanneTra.Tasks
{
	using LanneTra.Model;

	/// <summary>
	/// Статусы задач
	/// </summary>
	public class TaskStates
	{
		/// <summary>
		/// Задача еще не запущена
		/// </summary>
		/// <param name="state">Состояние</param>
		/// <returns>Не запущена или нет</returns>
		public static bool IsNotStarted(TaskState state)
		{
			// These checks rely on the declaration order of TaskState: values below tsRunning
			// count as not started, values above tsPaused as finished.
			return state < TaskState.tsRunning;
		}

		/// <summary>
		/// Задача уже закончена
		/// </summary>
		/// <param name="state">Состояние</param>
		/// <returns>Закончена или нет</returns>
		public static bool IsFinished(TaskState state)
		{
			return state > TaskState.tsPaused;
		}

		/// <summary>
		/// Задача выполняется
		/// </summary>
		/// <param name="state">Состояние</param>
		/// <returns>Выполняется или нет</returns>
		public static bool IsRunning(TaskState state)
		{
			return state == TaskState.tsRunning || state == TaskState.tsPaused;
		}

		/// <summary>
		/// Формирование текста по состоянию задачи
		/// </summary>
		/// <param name="state">Состояние</param>
		/// <returns>Текст</returns>
		public static string ToString(TaskState state)
		{
			return Model.MainModel.ResourceManager.GetHeader(state.ToString());
		}
	}
}
