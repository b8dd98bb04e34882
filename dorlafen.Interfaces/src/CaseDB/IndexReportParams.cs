/*
 * Carries filter values for an index report, with no logic of its own.
 */
using System;
using System.Collections.Generic;

namespace dorlafen.Interfaces.CaseDB
{
    public class IndexReportParams
    {
        public string MD5;
        public string Filename;
        public List<int> Groups;
        /// <summary>
        /// Each time bound is nullable, so either end of a range can be left unset.
        /// </summary>
        public DateTime? CreationTimeFrom;
        public DateTime? CreationTimeTo;
        public DateTime? LastAccessTimeFrom;
        public DateTime? LastAccessTimeTo;
        public DateTime? LastModificationTimeFrom;
        public DateTime? LastModificationTimeTo;
        public int AcceptLinks;
        public int DenyLinks;
        public int AcceptFileAttributes;
        public int DenyFileAttributes;
        public bool JustWithInvalidExtension;
        public List<int> FolderIdsToFilter;
    }
}
