using System;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// One place a detector found data in: its path, URL and evidence path, and whether it
    /// exists there.
    /// </summary>
    [Serializable]
    public class DetectedData
    {
        public string Path;
        public string Url;
        public string P2cPath;
        public ExistStatus ExistStatus;
        public PathType PathType;
    }
}
