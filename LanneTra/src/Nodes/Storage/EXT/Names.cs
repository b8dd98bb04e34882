/*
 * Shared constant strings for EXT2 nodes: slash-separated node type names and lowercase keys for
 * sizes, sectors, file flags and timestamps. Being const, their values are compiled into callers,
 * so changing one means rebuilding everything that uses it.
 */
using System;
using System.IO;
using LanneTra.NativeWrappers;
using LanneTra.Model;


namespace LanneTra.Nodes.Storage.EXT
{
    public class Names
    {
        public const String ext2_name = "ext2";
        /// <summary>
        /// The names of the root, folder, file and free-space nodes share the "EXT/" prefix.
        /// </summary>
        public const String ext2_root_name = "EXT/Root";
        public const String ext2_folder_name = "EXT/Folder";
        public const String ext2_file_name = "EXT/File";
        public const String ext2_free_space_name = "EXT/FreeSpace";
        /// <summary>
        /// The lowercase keys below name per-node values such as sizes, sector geometry and
        /// timestamps.
        /// </summary>
        public const String ext2_size_name = "size";
        public const String ext2_total_sector_name = "total_sector";
        public const String ext2_bytes_per_sector_name = "bytes_per_sector";
        public const String ext2_sector_number_name = "sector_number";
        public const String ext2_type_name = "type";
        public const String ext2_property_common_name = "common";
        public const String ext2_name_file = "file_name";
        public const String ext2_size_name_file = "file_size";
        public const String ext2_allocated_size_name = "allocated_size";
        public const String ext2_is_directory_name = "is_directory";
        public const String ext2_is_deleted_name = "is_deleted";
        public const String ext2_is_recursive_name = "is_recursive";
        public const String ext2_check_sum_name = "check_sum";
        public const String ext2_creation_time = "creation_time";
        public const String ext2_last_access_time = "last_access_time";
        public const String ext2_last_modification_time = "last_modification_time";
        public const String ext2_unallocated_directory_name = "unallocated_directory";
        /// <summary>
        /// Holds the same text as ext2_size_name_file, so either constant matches the same key.
        /// </summary>
        public const String file_size_name = "file_size";
        public const String block_name = "block";
        public const String sector_name = "sector";
    }
}
