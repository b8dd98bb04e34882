using UtilsLib.PropertyUtils;
using LanneTra.Utils;
using LanneTra.Nodes.Types;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.EXT
{
    /// <summary>
    /// Unix mode bits; combine them with bitwise OR. For example 0x100 | 0x80 | 0x20 | 0x4 = 0x1A4
    /// means owner read and write, group read and other read.
    /// </summary>
    public enum ExtFileAttributes : int
    {
        OtherExecute = 0x00000001,
        OtherWrite = 0x00000002,
        OtherRead = 0x00000004,
        GroupExecute = 0x00000008,
        GroupWrite = 0x00000010,
        GroupRead = 0x00000020,
        UserExecute = 0x00000040,
        UserWrite = 0x00000080,
        UserRead = 0x00000100,
        StickyBit = 0x00000200,
        SGID = 0x00000400,
        SUID = 0x00000800,
        FIFO = 0x00001000,
        CharacterDevice = 0x00002000,
        Directory = 0x00004000,
        BlockDevice = 0x00008000,
        RegularFile = 0x00010000,
        SymbolicLink = 0x00020000,
        UnixSocket = 0x00040000
    }
}
