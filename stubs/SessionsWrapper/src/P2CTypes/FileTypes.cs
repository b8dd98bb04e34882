// Stand-in for the native engine's managed face (P2CTypes): only what the code calls.
using System.Collections.Generic;

namespace P2CTypes
{
    /// <summary>
    /// Groups of detected file type ids, each id with its name. The stand-in detectors report no
    /// type of these groups, so the maps are empty.
    /// </summary>
    public static class FileTypes
    {
        public static readonly Dictionary<int, string> ImagesTypesMap = new Dictionary<int, string>();

        public static readonly Dictionary<int, string> SkippedInIndexTypes = new Dictionary<int, string>();

        public static readonly Dictionary<int, string> FobbidenTypesMap = new Dictionary<int, string>();
    }
}
