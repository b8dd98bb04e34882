using System.IO;

namespace CommanderControlLib.Wizards.NewWizard.ExportWizard.FormatLogic
{
    /// <summary>
    /// For formats that write many files: the destination is a folder, so any path that is not
    /// an existing file will do.
    /// </summary>
    public class MultipleFilePathChecker : IPathChecker
    {
        public bool PathCorrect(string path, bool separateFiles)
        {
            return !string.IsNullOrEmpty(path) && !File.Exists(path);
        }
    }
}
