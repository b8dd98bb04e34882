using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using LanneTra.Nodes.Storage;
using LanneTra.PluginContexts;
using UtilsLib.Native;
using UtilsLib.Utills;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Wraps the native agent info processor, which describes the drives and volumes of the
    /// system the connection reaches.
    /// </summary>
    public class AgentInfoProcessor
    {
        [DllImport("P2CNative")]
        private static extern IntPtr GetDriveInfo_AgentInfoProcessor(IntPtr self,
            [MarshalAs(UnmanagedType.LPWStr)] string drivePath, AllocHandler allocHandler);

        [DllImport("P2CNative")]
        private static extern IntPtr GetVolumeInfo_AgentInfoProcessor(IntPtr self,
            [MarshalAs(UnmanagedType.LPWStr)] string volumePath, AllocHandler allocHandler);

        [DllImport("P2CNative")]
        private static extern IntPtr CreateAdvancedSaManager_AgentInfoProcessor(IntPtr self, IntPtr ctx,
            [MarshalAs(UnmanagedType.LPWStr)] string source, int mountSourceType, int advancedSaType,
            ref IntPtr advancedSaManager, StringReceiverHandler dllNameReceiver);

        [DllImport("P2CNative")]
        private static extern IntPtr GetAgentInfo_AgentInfoProcessor(IntPtr self, AllocHandler allocHandler);

        [DllImport("P2CNative")]
        private static extern IntPtr GetPluginsInfo_AgentInfoProcessor(IntPtr self, AllocHandler allocHandler);

        [DllImport("P2CNative")]
        private static extern IntPtr OpenStorageByPath_AgentInfoProcessor(IntPtr self, IntPtr storage, int storageType,
            [MarshalAs(UnmanagedType.LPWStr)] string path, ref IntPtr result);

        [DllImport("P2CNative")]
        private static extern IntPtr SetLogOptions_AgentInfoProcessor(IntPtr self, int options);

        [DllImport("P2CNative")]
        private static extern IntPtr SetSkipList_AgentInfoProcessor(IntPtr self, int append, byte[] skipInfo, int size);

        [DllImport("P2CNative")]
        private static extern IntPtr GetSkipList_AgentInfoProcessor(IntPtr self, byte[] evidenceHashIds, int size, AllocHandler allocHandler);

        private IntPtr self;

        internal AgentInfoProcessor(IntPtr self)
        {
            this.self = self;
        }

        /// <summary>
        /// Buffer layout: media type, friendly name, vendor serial and bus type as wide strings,
        /// read-only and boot bytes, cylinders, tracks per cylinder, sectors per track, bytes per
        /// sector and total size as Int64, then an Int32 partition count and per partition name,
        /// letter, hidden and active bytes, file system, type, start sector and size.
        /// </summary>
        public void GetDriveInfo(string drivePath, out ExtendedPhysicalDriveInfo driveInfo)
        {
            driveInfo = new ExtendedPhysicalDriveInfo();
            using (BinaryReader reader = Call(GetDriveInfo_AgentInfoProcessor, drivePath))
            {
                driveInfo.MediaType = ParseHelper.ReadWString(reader);
                driveInfo.FriendlyName = ParseHelper.ReadWString(reader);
                driveInfo.VendorSerial = ParseHelper.ReadWString(reader);
                driveInfo.BussType = ParseHelper.ReadWString(reader);
                driveInfo.ReadOnly = reader.ReadBoolean();
                driveInfo.BootDisk = reader.ReadBoolean();
                driveInfo.Cylinder = reader.ReadInt64();
                driveInfo.TracksPerCylinder = reader.ReadInt64();
                driveInfo.SectorsPerTrack = reader.ReadInt64();
                driveInfo.BytesPerSector = reader.ReadInt64();
                driveInfo.TotalSize = reader.ReadInt64();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    ExtendedPartitionInfo partition = new ExtendedPartitionInfo();
                    partition.Name = ParseHelper.ReadWString(reader);
                    partition.Letter = ParseHelper.ReadWString(reader);
                    partition.Hidden = reader.ReadBoolean();
                    partition.ActivePartition = reader.ReadBoolean();
                    partition.FileSystem = ParseHelper.ReadWString(reader);
                    partition.Type = ParseHelper.ReadWString(reader);
                    partition.StartSector = reader.ReadInt64();
                    partition.Size = reader.ReadInt64();
                    driveInfo.PartitionsDescription.Add(partition);
                }
            }
        }

        /// <summary>
        /// Buffer layout: label, mount path, serial and file system name as wide strings, total
        /// and free bytes as Int64, the DriveType as Int32 and a compressed byte.
        /// </summary>
        public void GetVolumeInfo(string volumePath, out LogicalDriveInfo volumeInfo)
        {
            volumeInfo = new LogicalDriveInfo();
            using (BinaryReader reader = Call(GetVolumeInfo_AgentInfoProcessor, volumePath))
            {
                volumeInfo.Label = ParseHelper.ReadWString(reader);
                volumeInfo.MountPath = ParseHelper.ReadWString(reader);
                volumeInfo.Serial = ParseHelper.ReadWString(reader);
                volumeInfo.FileSystemName = ParseHelper.ReadWString(reader);
                volumeInfo.TotalBytes = reader.ReadInt64();
                volumeInfo.FreeBytes = reader.ReadInt64();
                volumeInfo.Type = (DriveType)reader.ReadInt32();
                volumeInfo.Compressed = reader.ReadBoolean();
            }
        }

        /// <summary>
        /// Buffer layout: an Int32 count of logical drives, each laid out as in GetVolumeInfo, then
        /// an Int32 count of physical drives, each with name, friendly name and info as wide strings.
        /// </summary>
        public void GetAgentInfo(out List<LogicalDriveInfo> logicalDrives, out List<PhysicalDriveInfo> physicalDrives)
        {
            logicalDrives = new List<LogicalDriveInfo>();
            physicalDrives = new List<PhysicalDriveInfo>();
            using (BinaryReader reader = Call((s, p, a) => GetAgentInfo_AgentInfoProcessor(s, a), null))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    LogicalDriveInfo volumeInfo = new LogicalDriveInfo();
                    volumeInfo.Label = ParseHelper.ReadWString(reader);
                    volumeInfo.MountPath = ParseHelper.ReadWString(reader);
                    volumeInfo.Serial = ParseHelper.ReadWString(reader);
                    volumeInfo.FileSystemName = ParseHelper.ReadWString(reader);
                    volumeInfo.TotalBytes = reader.ReadInt64();
                    volumeInfo.FreeBytes = reader.ReadInt64();
                    volumeInfo.Type = (DriveType)reader.ReadInt32();
                    volumeInfo.Compressed = reader.ReadBoolean();
                    logicalDrives.Add(volumeInfo);
                }
                count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    physicalDrives.Add(new PhysicalDriveInfo(ParseHelper.ReadWString(reader),
                        ParseHelper.ReadWString(reader), ParseHelper.ReadWString(reader)));
                }
            }
        }

        /// <summary>
        /// Creates the smart analysis manager of a source; the engine names the library that
        /// implements it.
        /// </summary>
        public IAdvancedSaManager CreateAdvancedSaManager(UserContext context, string source, MountSourceType mountSourceType,
            AdvancedSaType advancedSaType)
        {
            IntPtr manager = IntPtr.Zero;
            UniStringReceiver dllName = new UniStringReceiver();
            BaseNativeException.Dispatch(CreateAdvancedSaManager_AgentInfoProcessor(self, context.Self, source,
                (int)mountSourceType, (int)advancedSaType, ref manager, dllName.ReceiveHandler));
            return new WindowsAdvancedSaManager(manager, dllName.String, source, mountSourceType);
        }

        /// <summary>
        /// Opens the storage at path, a path of the connected system, below storage.
        /// </summary>
        public StorageWrapper OpenStorageByPath(StorageWrapper storage, string path)
        {
            IntPtr result = IntPtr.Zero;
            BaseNativeException.Dispatch(OpenStorageByPath_AgentInfoProcessor(self, storage.Self, (int)storage.VariantType, path, ref result));
            return new StorageWrapper(result, storage, VariantType.vtStorage);
        }

        /// <summary>
        /// Buffer layout: an Int32 count, then per plugin name and description as wide strings,
        /// the heap handle as Int32 and the committed and uncommitted sizes as UInt32.
        /// </summary>
        public List<PluginInfo> GetPluginsInfo()
        {
            List<PluginInfo> plugins = new List<PluginInfo>();
            using (BinaryReader reader = Call((s, p, a) => GetPluginsInfo_AgentInfoProcessor(s, a), null))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    plugins.Add(new PluginInfo(ParseHelper.ReadWString(reader), ParseHelper.ReadWString(reader),
                        reader.ReadInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                }
            }
            return plugins;
        }

        /// <summary>
        /// Sets the logging of the agent: 1 full logs, 2 extended logs, 3 both.
        /// </summary>
        public void SetLogOptions(int options)
        {
            BaseNativeException.Dispatch(SetLogOptions_AgentInfoProcessor(self, options));
        }

        /// <summary>
        /// Gives the agent the items to skip, as built by SkipInfoBuilder; replace puts them in place
        /// of the list already given instead of adding them to it.
        /// </summary>
        public void SetSkipList(bool replace, byte[] skipInfo)
        {
            BaseNativeException.Dispatch(SetSkipList_AgentInfoProcessor(self, replace ? 0 : 1, skipInfo, skipInfo.Length));
        }

        /// <summary>
        /// Adds to skipData the items the agent skips for the evidences of evidenceHashIds. The hash
        /// ids go as an Int32 count and wide strings; the answer is laid out as
        /// SkipInfoBuilder.BuildSkipInfo writes it, each item as SkipItemInfo.ReadFromReader reads it.
        /// </summary>
        public void GetSkipList(List<string> evidenceHashIds, Dictionary<string, List<SkipItemInfo>> skipData)
        {
            byte[] ids;
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(evidenceHashIds.Count);
                    foreach (string id in evidenceHashIds)
                        ParseHelper.WriteWString(writer, id);
                }
                ids = stream.ToArray();
            }
            using (BinaryReader reader = Call((s, p, a) => GetSkipList_AgentInfoProcessor(s, ids, ids.Length, a), null))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string evidenceHashId = ParseHelper.ReadWString(reader);
                    List<SkipItemInfo> items;
                    if (!skipData.TryGetValue(evidenceHashId, out items))
                    {
                        items = new List<SkipItemInfo>();
                        skipData.Add(evidenceHashId, items);
                    }
                    int itemCount = reader.ReadInt32();
                    for (int j = 0; j < itemCount; j++)
                    {
                        SkipItemInfo item = new SkipItemInfo();
                        item.ReadFromReader(reader);
                        items.Add(item);
                    }
                }
            }
        }

        private delegate IntPtr InfoCall(IntPtr self, string path, AllocHandler allocHandler);

        /// <summary>
        /// Runs the native call and returns a reader over the buffer it filled.
        /// </summary>
        private BinaryReader Call(InfoCall call, string path)
        {
            Allocator<byte> buffer = null;
            using (buffer = new Allocator<byte>())
            {
                BaseNativeException.Dispatch(call(self, path, buffer.AllocMethod));
            }
            return new BinaryReader(new MemoryStream(buffer.AllocArray ?? new byte[0]));
        }
    }
}
