/*
 * Serializable summary of a task's name, source, destination, state, progress and timings. The
 * TimeSpan fields are hidden from XmlSerializer and carried through string properties that write
 * TimeSpan.ToString and read back with TimeSpan.Parse. The live ITask reference is not serialized,
 * so it is null after deserialization. Display strings format the timings through resource
 * patterns.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace LanneTra.Tasks
{
	#region TaskInfo

	/// <summary>
	/// Объект передающий укрупненную информацию о задаче.
	/// </summary>
	[Serializable]
	public class TaskInfo
	{
		public string Name = "";
		public string Source = "";
		public string Destination = "";
		public string Progress = "";

		/// <summary>
		/// Уникальный Id задачи
		/// </summary>
		[XmlIgnore]
		public ITask Task;

		public TaskState TaskState;

		[XmlIgnore]
		public TimeSpan ElapsedTime;
		[XmlElement("ElapsedTime", DataType = "duration")]
		public String XmlElapsedTime
		{
			get
			{
				// For example, 1 day 2 h 3 min 4 s is written as "1.02:03:04", which
				// TimeSpan.Parse reads back.
				return ElapsedTime.ToString();
			}
			set
			{
				// Empty text leaves the previous value unchanged, which is zero after default
				// construction.
				if (value != "")
					this.ElapsedTime = TimeSpan.Parse(value);
			}
		}

		[XmlIgnore]
		public TimeSpan ProcessingTime;
		[XmlElement("ProcessingTime", DataType = "duration")]
		public String XmlProcessingTime
		{
			get
			{
				return ProcessingTime.ToString();
			}
			set
			{
				if (value != "")
					this.ProcessingTime = TimeSpan.Parse(value);
			}
		}


		public string ProgressCount;

		public string ProcessingTimeString
		{
			get
			{
				// The days pattern is used only from 24 hours up. For example, 26 h 5 min gives
				// Days 1, Hours 2, Minutes 5, while 90 minutes gives Hours 1, Minutes 30 on the
				// shorter pattern. Hours stays between 0 and 23 either way.
				return ProcessingTime.Days > 0 ?
					string.Format(Model.Model.MainModel.ResourceManager.GetHeader("Task.ElapsedTime.FormatDays"), ProcessingTime.Days, ProcessingTime.Hours, ProcessingTime.Minutes, ProcessingTime.Seconds) :
					string.Format(Model.Model.MainModel.ResourceManager.GetHeader("Task.ElapsedTime.Format"), ProcessingTime.Hours, ProcessingTime.Minutes, ProcessingTime.Seconds);
			}
		}

		public string ElapsedTimeString
		{
			get
			{
				return ElapsedTime.Days > 0 ?
					string.Format(Model.Model.MainModel.ResourceManager.GetHeader("Task.ElapsedTime.FormatDays"), ElapsedTime.Days, ElapsedTime.Hours, ElapsedTime.Minutes, ElapsedTime.Seconds) :
					string.Format(Model.Model.MainModel.ResourceManager.GetHeader("Task.ElapsedTime.Format"), ElapsedTime.Hours, ElapsedTime.Minutes, ElapsedTime.Seconds);
			}
		}

		public TaskInfo()
		{ }

		public TaskInfo(TaskInfo info)
		{
			// Shallow copy: the new info shares the same Task reference.
			this.Task = info.Task;
			this.Name = info.Name;
			this.Source = info.Source;
			this.Destination = info.Destination;
			this.TaskState = info.TaskState;
			this.Progress = info.Progress;
			this.ProgressCount = info.ProgressCount;
			this.ProcessingTime = info.ProcessingTime;
			this.ElapsedTime = info.ElapsedTime;
		}
	}
	#endregion
}
