/*
 * Holds string constants for FAT storage nodes: the node type names under the FAT/ prefix, and the
 * keys of volume-level and per-entry properties such as sector and cluster geometry, names, sizes,
 * times and flags. The values are the literal key text, so changing a constant's value changes the
 * key itself.
 */
using System.IO;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;
using LanneTra.Resources;
using LanneTra.Utils;
using dorlafen.Interfaces;
using LanneTra.Reports;
using LanneTra.Tasks;

namespace LanneTra.Nodes.Storage.FAT
{
    /// <summary>
    /// Contains only const strings; nothing here is computed or checked against the other values.
    /// </summary>
    public class Names
    {

        public const string fat_name = "FAT";
        public const string fat_root_name = "FAT/Root";
        public const string fat_folder_name = "FAT/Folder";
        public const string fat_file_name = "FAT/File";


        public const string fat_size_name = "fat_size";
        public const string total_sector_name = "total_sector";
        public const string byte_per_sector_name = "byte_per_sector";
        public const string sector_per_cluster_name = "sector_per_cluster";
        public const string byte_per_cluster_name = "byte_per_cluster";
        /// <summary>
        /// cluster_count equals total_sector / sector_per_cluster; for example 8000 sectors at 4
        /// per cluster give 2000.
        /// </summary>
        public const string cluster_count_name = "cluster_count";//total_sector / sector_per_cluster
        public const string fat_sector_number_name = "fat_sector_number";
        /// <summary>
        /// The key text is "type", without the fat_ prefix that the constant's name carries.
        /// </summary>
        public const string fat_type_name = "type";
        public const string property_common_name = "common";
        /// <summary>
        /// file_size and size are separate keys with distinct text, so each one reads its own
        /// property.
        /// </summary>
        public const string file_size_name = "file_size";
        public const string fat_short_name = "short_name";
        public const string fat_long_name = "long_name";
        public const string size_name = "size";
        public const string allocated_size_name = "allocated_size";
        public const string creation_time_name = "creation_time";
        public const string last_access_time_name = "last_access_time";
        public const string last_modification_time_name = "last_modification_time";
        public const string is_directory_name = "is_directory";
        public const string is_deleted_name = "is_deleted";
        public const string cluster_name = "cluster";
        public const string check_sum_name = "check_sum";
        public const string cluster_chain_name = "cluster_chain";
        public const string unallocated_directory_name = "unallocated_directory";
        public const string sector_name = "sector";
        /// <summary>
        /// This constant's name has no _name suffix, but its value follows the same lower-case
        /// pattern as the others.
        /// </summary>
        public const string fat_volume_serial_number = "volume_serial_number";

    }
}
