/*
 * Contract for creating directories and for creating and closing a file stream tied to a url and a
 * path.
 */
namespace LanneTra.Tasks.Helpers
{
    using System.IO;

    public interface IAcquisitionProvider
    {

        // Functions
        void CreateDirectory(string path);
        FileStream CreateFile(string url, string filePath);
        void CloseFile(FileStream fileStream);
    }
}
