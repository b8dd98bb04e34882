/*
 * Holds string constants for NFS property names: timestamps, sizes, folder and file paths, the
 * short name and the disk flag. Because they are const, each value is compiled into the code that
 * uses it.
 */
using UtilsLib;

namespace LanneTra.Nodes.Storage.NFS
{
	class Names
	{
		public const string creation_time_name = "creation_time";
		public const string last_access_time_name = "last_access_time";
		public const string last_change_time_name = "last_change_time";
		public const string last_modification_time_name = "last_modification_time";
		public const string size_name = "size";
		public const string allocated_length_name = "allocated_length";
		public const string folder_path = "folder_path";
		public const string folder_name = "folder_name";
		public const string file_path = "file_path";
		public const string short_name = "short_name";
		public const string is_disk = "is_disk";
	}
}
