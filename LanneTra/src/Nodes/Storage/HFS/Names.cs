/*
 * Holds, as public constants, the key strings the native parser returns for HFS entries and
 * volumes. C# constants are copied into the code that uses them at compile time, so changing a
 * value here requires that code to be rebuilt.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.HFS
{
    /// <summary>
    /// Хранит названия ключей, возвращаемых нативным парсером
    /// </summary>
    public class Names
    {
        /// <summary>
        /// Per-entry general fields; each value is the constant name without the hfs_ prefix.
        /// </summary>
        public const string hfs_general_file_name = "general_file_name" ;
        public const string hfs_general_file_class = "general_file_class" ;
        public const string hfs_general_file_size = "general_file_size" ;
        public const string hfs_general_phisical_size = "general_phisical_size" ;
        public const string hfs_general_start_cluster = "general_start_cluster";

        /// <summary>
        /// Date keys do not follow the constant names: their values are creation_time,
        /// last_access_time and last_modification_time.
        /// </summary>
        public const string hfs_general_create_date = "creation_time";
        public const string hfs_general_access_date = "last_access_time";
        public const string hfs_general_modification_date = "last_modification_time";

        //предполагается, что эти значения будут парситься
        public const string hfs_BSD_security = "BSD_security";
        public const string hfs_BSD_UID = "BSD_UID";
        public const string hfs_BSD_GID = "BSD_GID";
        public const string hfs_file_id = "file_id";

        /// <summary>
        /// Node type names form slash-separated paths under HFS, and the free-spaces folder extends
        /// the folder path.
        /// </summary>
        public const string hfs_type_name = "hfs_type";
        public const string hfs_name = "HFS";
        public const string hfs_root_name = "HFS/Root";
        public const string hfs_folder_name = "HFS/Folder";
        public const string hfs_file_name = "HFS/File";

        public const string hfs_block_size_name = "hfs_block_size";

        public const string hfs_folder_free_spaces = "HFS/Folder/FreeSpaces";
        public const string hfs_free_space_content= "HFS/FreeSpace/Content";
        public const string hfs_free_space_item= "HFS/FreeSpace";
        public const string block_name = "block";
        public const string sector_name = "sector";		

        /// <summary>
        /// Volume-level keys keep the hfs_ prefix in the value, so each value equals its constant
        /// name minus _name, as hfs_block_size_name above also does.
        /// </summary>
        public const string hfs_version_name = "hfs_version";
        public const string hfs_block_count_name = "hfs_block_count";
        public const string hfs_free_block_count_name = "hfs_free_block_count";
        public const string hfs_volume_creation_date_name = "hfs_volume_creation_date";
        public const string hfs_volume_modification_date_name = "hfs_volume_modification_date";
        public const string hfs_volume_check_date_name = "hfs_volume_check_date";
        public const string hfs_file_count_name = "hfs_file_count";
        public const string hfs_folder_count_name = "hfs_folder_count";
        public const string hfs_last_mounted_version_name = "hfs_last_mounted_version";

    }
}
