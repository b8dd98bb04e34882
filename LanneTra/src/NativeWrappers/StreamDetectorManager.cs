/*
 * Wraps a native stream-detectors manager handle given to the constructor, which every native call
 * in the class reuses. Construction pulls a binary plugin map from the native side and indexes it
 * by type and by plugin name. Later calls pass a stream handle to native detection and decode the
 * returned buffer into type ids and optional categories, or receive a detected encoding as a
 * string. The pointer each native call returns is passed to BaseNativeException.Dispatch before
 * any result is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UtilsLib.Native;
using UtilsLib.Utills;
using P2CTypes;

namespace LanneTra.NativeWrappers
{
    public class StreamDetectorManager
    {
        [DllImport("P2CNative", EntryPoint = "DetectStream_IStreamDetectorsManager")]
        private static extern IntPtr DetectStream_IStreamDetectorsManager(IntPtr detectorsManager, IntPtr stream, AllocHandler allocHandler);

        [DllImport("P2CNative", EntryPoint = "DetectEncoding_IStreamDetectorsManager")]
        private static extern IntPtr DetectEncoding_IStreamDetectorsManager(IntPtr detectorsManager, IntPtr stream, StringReceiverHandler stringReceiverCallback);

        [DllImport("P2CNative", EntryPoint = "GetPluginMapData_IStreamDetectorsManager")]
        private static extern IntPtr GetPluginMapData_IStreamDetectorsManager(IntPtr detectorsManager, AllocHandler allocHandler);

        /// <summary>
        /// One record of the plugin map, filled in buffer order: Type, PluginName, MountLevel,
        /// DualMount.
        /// </summary>
        public class MountPluginInfo
        {
             public int Type;
             public string PluginName;
             public int MountLevel;
             public bool DualMount;
        }

        private IntPtr self = IntPtr.Zero;
        /// <summary>
        /// Holds the first record seen for each type; later records with the same type are not
        /// stored.
        /// </summary>
        private Dictionary<int,MountPluginInfo> typeMap = new Dictionary<int, MountPluginInfo>();
        /// <summary>
        /// Distinct plugin names in the order they first appear in the map.
        /// </summary>
        private List<string> loadedPlugins = new List<string>();

        public StreamDetectorManager(IntPtr self)
        {
            this.self = self;
            byte[] buffer = GetPluginMapData();
            using (MemoryStream memStream = new MemoryStream(buffer))
            {
                using (BinaryReader reader = new BinaryReader(memStream))
                {
                    // Layout: an Int32 record count, then per record an Int32 type, a wide string
                    // read by ParseHelper, an Int32 mount level and a one-byte boolean.
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        MountPluginInfo info = new MountPluginInfo();
                        info.Type = reader.ReadInt32();
                        info.PluginName = ParseHelper.ReadWString(reader);
                        info.MountLevel = reader.ReadInt32();
                        info.DualMount = reader.ReadBoolean();

                        // Example: records (5, "A") then (5, "B") leave typeMap[5] pointing at A's
                        // record, while loadedPlugins ends up holding both "A" and "B".
                        if (!typeMap.ContainsKey(info.Type))
                        {
                            typeMap.Add(info.Type, info);
                        }

                        if (!loadedPlugins.Contains(info.PluginName))
                        {
                            loadedPlugins.Add(info.PluginName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes null categories, so the category section of the result buffer is not read.
        /// </summary>
        public int[] DetectStream(RandomStreamWrapper stream)
        {
            List<int> types = new List<int>();
            DetectStream(stream, types, null);
            return types.ToArray();
        }

        /// <summary>
        /// Appends to the caller's lists without clearing them; a null or empty result buffer
        /// leaves both lists unchanged.
        /// </summary>
        public void DetectStream(RandomStreamWrapper stream, List<int> types, List<DetectCategoryType> categories)
        {
            Allocator<byte> buffer = null;
            using (buffer = new Allocator<byte>())
            {
                // The native side fills the allocator through AllocMethod; AllocArray is read only
                // after the using block has disposed the allocator.
                BaseNativeException.Dispatch(DetectStream_IStreamDetectorsManager(self, stream.Self, buffer.AllocMethod));
            }

            if (buffer.AllocArray != null && buffer.AllocArray.Length > 0)
            {
                using (MemoryStream memStream = new MemoryStream(buffer.AllocArray))
                {
                    using (BinaryReader reader = new BinaryReader(memStream))
                    {
                        int detectType;
                        // Layout: an Int32 count and that many Int32 type ids, then an Int32 count
                        // and that many one-byte categories.
                        int detectCount = reader.ReadInt32();
                        for (int i = 0; i < detectCount; i++)
                        {
                            detectType = reader.ReadInt32();
                            types.Add(detectType);
                        }

                        // With no categories list, the remaining bytes stay unread.
                        if (categories != null)
                        {
                            detectCount = reader.ReadInt32();
                            for (int i = 0; i < detectCount; i++)
                            {
                                DetectCategoryType category = (DetectCategoryType)reader.ReadByte();
                                categories.Add(category);
                            }
                        }
                    }
                }
            }
        }

        public string DetectEncoding(RandomStreamWrapper stream)
        {
            UniStringReceiver receiver = new UniStringReceiver();
            // The encoding name arrives through the receiver's callback during the native call, so
            // receiver.String is read only after the call returns.
            BaseNativeException.Dispatch(DetectEncoding_IStreamDetectorsManager(self, stream.Self, receiver.ReceiveHandler));
            return receiver.String;
        }

        private byte[] GetPluginMapData()
        {
            Allocator<byte> buffer = null;
            using (buffer = new Allocator<byte>())
            {
                BaseNativeException.Dispatch(GetPluginMapData_IStreamDetectorsManager(self, buffer.AllocMethod));
            }
            return buffer.AllocArray;
        }

        /// <summary>
        /// Returns null for a type that was absent from the plugin map.
        /// </summary>
        public MountPluginInfo TryGet(int type)
        {
            MountPluginInfo info = null;
            typeMap.TryGetValue(type, out info);
            return info;
        }

        public List<string> LoadedPlugins
        {
            // Returns the manager's own list, so changes made by a caller show up in later reads.
            get { return loadedPlugins; }
        }
    }
}
