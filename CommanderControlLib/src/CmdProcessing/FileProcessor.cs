/*
 * Walks the folders named by source paths and reports what it finds through events.
 * StartProcessing splits each path into a folder and a mask, then GetItems lists that folder. It
 * raises OnProgress for the folder, FileFound for each matching file and DirectoryFound for each
 * matching subfolder, and recurses when the item asks for it. Handlers receive full paths and
 * nothing is collected or returned, so callers must subscribe before starting.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace CommanderControlLib.CmdProcessing
{
    public class FileProcessor
    {
		public delegate void OnItemDelegate(string path);
		
        public event OnItemDelegate FileFound;
        public event OnItemDelegate DirectoryFound;
        public event OnItemDelegate OnProgress;
        
        
        /// <summary>
        /// Each SourcePath is split at its last backslash or slash into folder and mask; e.g.
        /// "C:\\mail\\*.eml" gives folder "C:\\mail" and mask "*.eml". Items with neither, a
        /// missing folder or an empty mask are skipped silently.
        /// </summary>
        public void StartProcessing(List<SourceItem> toOpen)
        {
            int iSlash;
            string folder;
            string filter;
            foreach (SourceItem si in toOpen)
            {
                // Both separator kinds count and the later one wins, so C:/mail\*.eml splits at
                // the backslash into C:/mail and *.eml.
                iSlash = si.SourcePath.LastIndexOfAny(new char[] { '\\', '/' });
                if (iSlash == -1)
                {
                    continue;
                }
                folder = si.SourcePath.Substring(0, iSlash);
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                filter = si.SourcePath.Substring(iSlash + 1);
                if (filter.Length == 0)
                {
                    continue;
                }
                GetItems(folder, filter, si.isRecursive);
            }
        }

		/// <summary>
		/// The mask is applied to subfolders as well as files, so with mask *.eml a subfolder named
		/// x.eml is reported through DirectoryFound.
		/// </summary>
		private void GetItems(string rootFolder, string searchMask, bool recursive)
		{
			if (OnProgress != null)
			{
				OnProgress(rootFolder);
			}
			
			DirectoryInfo root = new DirectoryInfo(rootFolder);
			FileInfo[] files = root.GetFiles(searchMask);
			DirectoryInfo[] dirs = root.GetDirectories(searchMask);
			foreach (FileInfo fi in files)
			{
				if (FileFound != null)
				{
					FileFound(fi.FullName);
				}
			}
			foreach (DirectoryInfo di in dirs)
			{
				if (DirectoryFound != null)
				{
					DirectoryFound(di.FullName);
				}
			}

            // Recursion enters every subfolder, not only those matching the mask, and searches
            // each level with the same mask; OnProgress fires once per folder visited, before that
            // folder's matches are reported.
            if (recursive)
            {
                foreach (DirectoryInfo di in root.GetDirectories())
                {
                    GetItems(di.FullName, searchMask, recursive);
                }
            }
			return;
		}
	}
}
