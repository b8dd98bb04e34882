/*
 * Asks the Win32 GetDiskFreeSpaceEx call for free disk space, for the low-disk decisions in
 * BaseProvider.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace P2CDatabase
{
	internal static class Utils
	{
		[DllImport("kernel32", CharSet=CharSet.Auto)]
		private static extern int GetDiskFreeSpaceEx(string lpDirectoryName, 
			out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, 
			out ulong lpTotalNumberOfFreeBytes);
		
		public static bool DiscHasFreeSpace(string path)
		{
			string root = Path.GetPathRoot(path);
			ulong cultureFreeDiscSpace;
			ulong cultureTotalDiscSpace;
			ulong dummy;
			// A zero return means the call failed.
			if (GetDiskFreeSpaceEx(root, out cultureFreeDiscSpace, out cultureTotalDiscSpace, out dummy) == 0)
			{
				throw new Exception("Cannot get amount of free space for " + root);
			}
			// More than 1 MiB counts as enough; exactly 1,048,576 bytes returns false.
			return cultureFreeDiscSpace > 1024*1024;
		}
	}
}
