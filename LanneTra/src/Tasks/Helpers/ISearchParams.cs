/*
 * Search parameters with an id that write themselves, for a given SearchInfo, to a binary writer
 * or a string.
 */
namespace LanneTra.Tasks.Helpers
{
    using System.IO;

    public interface ISearchParams
    {
        int Id { get; }

        void MakeStrDates();
        void WriteToBuffer(SearchInfo searchInfo, BinaryWriter sw);
        string ToString(SearchInfo searchInfo);
    }
}
