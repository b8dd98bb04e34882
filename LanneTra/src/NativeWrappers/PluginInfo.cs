/*
 * Immutable record of a plugin's name, description, heap handle and committed and uncommitted
 * sizes, all set once by the constructor.
 */
namespace LanneTra.NativeWrappers
{
    using UtilsLib.Native;

	/// <summary>
	/// Summary description for EmxPluginInfo.
	/// </summary>
	public class PluginInfo
	{
		public readonly string Name;
		public readonly string Description;
        /// <summary>
        /// The heap handle and both sizes are stored as given; nothing here interprets them.
        /// </summary>
        public readonly int HeapHandle;
        public readonly uint CommitedSize;
        public readonly uint UncommitedSize;
				
		public PluginInfo(string name, string description, int heapHandle, uint commitedSize, uint uncommitedSize)
		{
			Name = name;
			Description = description;

            HeapHandle = heapHandle;
            CommitedSize = commitedSize;
            UncommitedSize = uncommitedSize;
		}
	}
}
