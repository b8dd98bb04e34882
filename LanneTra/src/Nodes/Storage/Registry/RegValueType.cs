/*
 * Numbers registry value types with explicit values 1 through 10, so each member keeps its number
 * even if members are reordered. Casting an int outside that range still yields a value, just one
 * with no name.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;
using LanneTra.Utils;
using LanneTra.Nodes.Storage.NFS;
using LanneTra.Tasks.Helpers;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;
using LanneTra.PluginContexts;
using static LanneTra.Utils.TimeZones;

namespace LanneTra.Nodes.Storage.Registry
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a defined value type.
    /// </summary>
    public enum RegValueType : int
    {
        REG_SZ = 1,
        REG_EXPAND_SZ = 2,
        REG_MULTI_SZ = 3,
        REG_DWORD_LITTLE_ENDIAN = 4,
        REG_QWORD_LITTLE_ENDIAN = 5,
        REG_DWORD_BIG_ENDIAN = 6,
        REG_BINARY = 7,
        REG_FULL_RESOURCE_DESCRIPTOR = 8,
        REG_RESOURCE_LIST = 9,
        REG_RESOURCE_REQUIREMENTS_LIST = 10
    }
}
