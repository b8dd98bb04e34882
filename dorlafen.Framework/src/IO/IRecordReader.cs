using System.IO;

namespace dorlafen.Framework.IO
{
    /// <summary>
    /// Reads one record of a table from the reader's position.
    /// </summary>
    public interface IRecordReader
    {
        object Read(BinaryReader reader);
    }
}
