/*
 * Pairs a source path with a flag saying whether that path is processed recursively; the
 * constructor only stores the two values.
 */
namespace CommanderControlLib.CmdProcessing
{
    public struct SourceItem
    {
        #region public members
        public string SourcePath;
        public bool isRecursive;
        #endregion
        #region constructor
        public SourceItem(string path, bool recursive)
        {
            this.SourcePath = path;
            this.isRecursive = recursive;
        }
        #endregion
    }
}
