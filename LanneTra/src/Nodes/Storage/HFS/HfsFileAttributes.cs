using UtilsLib.PropertyUtils;
using LanneTra.Utils;
using LanneTra.Nodes.Types;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.HFS
{
    /// <summary>
    /// The permission bits match the EXT layout, but the file-type bits sit at different values:
    /// Directory is 0x800 here and 0x4000 in ExtFileAttributes, so the two enums are not
    /// interchangeable.
    /// </summary>
    public enum HfsFileAttributes : int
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
        FIFO = 0x00000200,
        CharacterDevice = 0x00000400,
        Directory = 0x00000800,
        BlockDevice = 0x00001000,
        RegularFile = 0x00002000,
        SymbolicLink = 0x00004000,
        UnixSocket = 0x00008000,
        Whiteout = 0x00010000,
        Invisible = 0x00020000,
        Locked = 0x00040000,
        NameLocked = 0x00080000
    }
}
