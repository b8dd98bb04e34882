using System;
using System.Collections.Generic;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Turns Windows paths into paths relative to the folder of a base file and back
    /// </summary>
    public static class RelativePathsBuilder
    {
        /// <summary>
        /// The path of path seen from the folder of basePath, e.g. base "\\srv\share\c\case.cemx"
        /// and path "\\srv\share\e\disk.e01" give "..\e\disk.e01"; names are compared ignoring case
        /// </summary>
        public static string GetUniqueReminder(string basePath, string path)
        {
            string[] baseParts = Folder(basePath).Split('\\');
            string[] pathParts = path.Split('\\');
            int common = 0;
            while (common < baseParts.Length && common < pathParts.Length
                && String.Equals(baseParts[common], pathParts[common], StringComparison.OrdinalIgnoreCase))
            {
                common++;
            }
            List<string> result = new List<string>();
            for (int i = common; i < baseParts.Length; i++)
            {
                result.Add("..");
            }
            for (int i = common; i < pathParts.Length; i++)
            {
                result.Add(pathParts[i]);
            }
            return String.Join("\\", result.ToArray());
        }

        /// <summary>
        /// The full path of relativePath seen from the folder of basePath; ".." steps up one folder
        /// </summary>
        public static string RestoreFullPath(string basePath, string relativePath)
        {
            List<string> result = new List<string>(Folder(basePath).Split('\\'));
            foreach (string part in relativePath.Split('\\'))
            {
                if (part == "..")
                {
                    result.RemoveAt(result.Count - 1);
                }
                else if (part != ".")
                {
                    result.Add(part);
                }
            }
            return String.Join("\\", result.ToArray());
        }

        private static string Folder(string filePath)
        {
            int index = filePath.LastIndexOf('\\');
            return index < 0 ? "" : filePath.Substring(0, index);
        }
    }
}
