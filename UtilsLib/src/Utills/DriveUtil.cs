using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Drive utilities
    /// </summary>
	public static class DriveUtil
	{
		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        /// <summary>
        /// Replace a mapped network drive letter with the share it stands for
        /// </summary>
        /// <param name="path">The input path</param>
        /// <returns>The path on the share, or the input path when its drive is not a mapped one</returns>
		public static string ResolveMappedPath(string path)
		{
			string root = Path.GetPathRoot(path);
			if (string.IsNullOrEmpty(root) || root.StartsWith(@"\\") || new DriveInfo(root).DriveType != DriveType.Network)
				return path;

			StringBuilder remoteName = new StringBuilder(512);
			int length = remoteName.Capacity;
			if (WNetGetConnection(root.TrimEnd('\\'), remoteName, ref length) != 0)
				return path;
			return Path.Combine(remoteName.ToString(), path.Substring(root.Length));
		}
	}
}
