using System;
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using UtilsLib.Generic;

namespace CommanderControlLib.CmdProcessing
{
    /// <summary>
    /// Adds the sources of the command line to the active case: the files that each source's mask
    /// finds mount as files, and the folders it finds mount as folders when isMountFolders is set.
    /// </summary>
    public class EvidenceMounter
    {
        private List<string> files = new List<string>();
        private List<string> folders = new List<string>();

        public void MountItems(List<SourceItem> items, bool isMountFolders)
        {
            FileProcessor processor = new FileProcessor();
            processor.FileFound += files.Add;
            processor.DirectoryFound += folders.Add;
            processor.StartProcessing(items);
            Mount(files, MountSourceType.FilePath);
            if (isMountFolders)
            {
                Mount(folders, MountSourceType.FolderDrive);
            }
        }

        /// <summary>
        /// Mounts each source through the local connection; the engine picks the plugin.
        /// </summary>
        private static void Mount(List<string> sources, MountSourceType mountSourceType)
        {
            Connection connection = Common.Model.ConnectionManager.LocalConnection;
            foreach (string source in sources)
            {
                Common.Model.ActiveCase.CaseNode.CreateMountPoint(source, null, mountSourceType,
                    connection.IpAddress, connection.Port, null, new ObjectRef<MountPointNode>(null));
            }
        }
    }
}
