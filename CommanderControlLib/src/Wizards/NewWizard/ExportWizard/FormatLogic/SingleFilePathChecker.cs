namespace CommanderControlLib.Wizards.NewWizard.ExportWizard.FormatLogic
{
    /// <summary>
    /// For formats that write one file: the destination is a file with the format's extension,
    /// or, when each storage goes to a file of its own, the folder for those files.
    /// </summary>
    public abstract class SingleFilePathChecker : IPathChecker
    {
        private readonly string extension;
        private readonly MultipleFilePathChecker folderChecker = new MultipleFilePathChecker();

        protected SingleFilePathChecker(string extension)
        {
            this.extension = extension;
        }

        public bool PathCorrect(string path, bool separateFiles)
        {
            if (separateFiles)
                return folderChecker.PathCorrect(path, true);
            if (string.IsNullOrEmpty(path) || !path.ToLowerInvariant().EndsWith(extension))
                return false;
            // A name is needed before the extension, e.g. "D:\\out\\.pst" is refused.
            string name = path.Substring(0, path.Length - extension.Length);
            return name.Length > 0 && !name.EndsWith("\\") && !name.EndsWith("/");
        }
    }
}
