using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Types
{
    /// <summary>
    /// Each timestamp is a DateTimeCaster rather than a plain DateTime.
    /// </summary>
    public interface IDatesProperty
    {
        DateTimeCaster CreationTime { get; }

        DateTimeCaster LastAccessTime { get; }

        DateTimeCaster LastModificationTime { get; }

        DateTimeCaster ChangeTime { get; }
    }
}
