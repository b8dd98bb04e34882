/*
 * Holds string keys for the fields and attribute flags of an archive item, as public constants, so
 * other code can share one spelling instead of repeating literals. Because they are const, each
 * value is compiled into every assembly that uses it, so changing a value needs those callers
 * rebuilt.
 */
namespace LanneTra.Nodes.Storage.Archive
{
    /// <summary>
    /// Contains Archive item field names
    /// </summary>
    public class ArchiveNames
    {
        public const string ArchiveSize = "archive_size";
        public const string ArchivePackedSize = "archive_packed_size";
        public const string ArchiveLastWriteTime = "archive_last_write_time";
        public const string ArchiveAttributes = "archive_attributes";
        public const string ArchiveRatio = "archive_ratio";

        /// <summary>
        /// There is one key per attribute flag; the member ArchiveAttributeHiden holds the value
        /// spelled archive_atr_hidden.
        /// </summary>
        public const string ArchiveAttributeArchive = "archive_atr_archive";
        public const string ArchiveAttributeCompressed = "archive_atr_compressed";
        public const string ArchiveAttributeEncrypted = "archive_atr_encrypted";
        public const string ArchiveAttributeHiden = "archive_atr_hidden";
        public const string ArchiveAttributeReadOnly = "archive_atr_readonly";
        public const string ArchiveAttributeSystem = "archive_atr_system";
        public const string ArchiveAttributeOffline = "archive_atr_offline";
        public const string ArchiveAttributeSparse = "archive_atr_sparse";

        public const string ArchiveAttributeIndexed = "archive_atr_indexed";
        public const string ArchiveAttributeTemporary = "archive_atr_temporary";
        public const string ArchiveAttributeReparse = "archive_atr_reparse";

    }
}
