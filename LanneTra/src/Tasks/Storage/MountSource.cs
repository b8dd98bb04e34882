using System.Collections.Generic;
using LanneTra.Nodes.Storage;

namespace LanneTra.Tasks.Storage
{
	/// <summary>
	/// A file or folder found by FolderProcessingTask, with the plugins to mount it by.
	/// </summary>
	public class MountSource
	{
		public string path;
		public List<string> pluginId = new List<string>();
		public MountSourceType sourceType;
	}
}
