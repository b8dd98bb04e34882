/*
 * String constants for NTFS-related code. They cover node type names forming a slash-separated
 * hierarchy under "NTFS", and key names for partition parameters and for attribute, file, folder
 * and sub-item properties. All members are const, so their values are compiled into the code that
 * uses them, and changing one means rebuilding that code as well.
 */
using System;

namespace LanneTra.Nodes.Storage.NTFS
{
    public class Names
    {
        #region Node names

        /// <summary>
        /// Type names nest by prefix: "NTFS/Attribute/Binary/Main" extends "NTFS/Attribute/Binary",
        /// which extends "NTFS/Attribute".
        /// </summary>
        public const string ntfs_name = "NTFS";
        public const string ntfs_root_name = "NTFS/Root";
        public const string ntfs_attribute_name = "NTFS/Attribute/Binary";
        public const string ntfs_attribute_main_name = "NTFS/Attribute/Binary/Main";
        public const string ntfs_fileslack_name = "NTFS/Attribute/Binary/FileSlack";
        /// <summary>
        /// "NTFS/Attribute" is itself the leading part of the three binary attribute names above,
        /// while ntfs_attribute_name holds the longer "NTFS/Attribute/Binary".
        /// </summary>
        public const string ntfs_attribute_info_name = "NTFS/Attribute";
        public const string ntfs_folder_name = "NTFS/Folder";
        public const string ntfs_file_name = "NTFS/File";
        public const string ntfs_folder_free_spaces = "NTFS/Folder/FreeSpaces";
        public const string ntfs_free_space_item = "NTFS/FreeSpace";
        /// <summary>
        /// Unlike the other node names, these two do not start with "NTFS/"; one is an English
        /// display text and the other uses :: separators.
        /// </summary>
        public const string ntfs_folder_free_spaces_gui = "Partition Unallocated Space";
        public const string ntfs_folder_free_spaces_id = "Partition::Unallocated::Spaces";

        #endregion

        #region Partition params names

        /// <summary>
        /// Constant names and values differ in places: bytes_per_mft_name holds "byte_per_mft" and
        /// clusters_per_mft_name holds "cluster_per_mft". Code must therefore use the constants,
        /// not strings guessed from their names.
        /// </summary>
        public const string total_size_name = "total_disk_size";
        public const string disk_name_name = "disk_name";
        public const string bytes_per_cluster_name = "bytes_per_cluster";
        public const string bytes_per_sector_name = "bytes_per_sector";
        public const string bytes_per_mft_name = "byte_per_mft";
        public const string clusters_per_mft_name = "cluster_per_mft";
        public const string mft_cluster_name = "mft_cluster";
        public const string mft_zone_start_name = "mft_zone_start";
        public const string mft_zone_end_name = "mft_zone_end";
        public const string mft_mirror_cluster_name = "mft_mirror_cluster";
        public const string ntfs_version_name = "ntfs_version";
        public const string volume_serial_number_name = "volume_serial_number";
        public const string volume_sector_number_name = "volume_sector_number";
        public const string total_clusters_name = "total_clusters";
        public const string mft_data_length_name = "mft_data_length";

        #endregion

        #region Attribute info names

        public const string attribute_name = "attribute_name";

        #endregion

        #region Partition Info names

        /// <summary>
        /// Keys for timestamps, DOS attribute flags, the posix, win and dos name namespaces, lowest
        /// and highest VCN bounds, and several size fields.
        /// </summary>
        public const string flag_name = "flag";
        public const string instance_name = "instance";
        public const string is_resident_name = "is_resident";
        public const string creation_time_name = "creation_time";
        public const string last_access_time_name = "last_access_time";
        public const string last_change_time_name = "last_change_time";
        public const string last_modification_time_name = "last_modification_time";
        public const string read_only_name = "read_only";
        public const string hidden_name = "hidden";
        public const string system_name = "system";
        public const string volume_id_name = "volume_id";
        public const string archive_name = "archive";
        public const string device_name = "device";
        public const string parent_directory_name = "parent_directory";
        public const string allocated_length_name = "allocated_length";
        public const string complete_size_name = "complete_size";
        public const string size_name = "size";
        public const string packed_ea_size_name = "packed_ea_size";
        public const string posix_name = "posix";
        public const string win_name = "win";
        public const string dos_name = "dos";
        public const string namespace_name = "namespace";
        /// <summary>
        /// file_name holds "name", not "file_name".
        /// </summary>
        public const string file_name = "name";
        public const string compressed_name = "compressed";
        public const string encrypted_name = "encrypted";
        public const string sparse_name = "sparse";
        public const string length_name = "length";
        public const string lowest_vcn_name = "lowest_vcn";
        public const string highest_vcn_name = "highest_vcn";
        public const string compression_unit_name = "compression_unit";
        public const string file_size_name = "file_size";
        public const string valid_data_length_name = "valid_data_length";
        public const string total_allocated_name = "total_allocated";

        #endregion

        #region Folder Info names

        public const string mft_number_name = "mft_number";
        public const string is_recursive_name = "is_recursive";

        #endregion

        #region File info names

        public const string is_deleted_name = "is_deleted";

        #endregion

        #region Sub items info names

        public const string cluster_name = "cluster";
        public const string sector_name = "sector";
        /// <summary>
        /// is_link and atr_name_id are the only two keys in this group whose constant names do not
        /// end in _name; their values equal their names.
        /// </summary>
        public const string is_link = "is_link";
        public const string atr_name_id = "atr_name_id";
        #endregion
    }
}
