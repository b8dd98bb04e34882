/*
 * Loads a table from the native library that maps integer type ids to strings of allowed
 * extensions, then answers whether an extension is allowed for a type id. The constructor has the
 * native call fill a managed buffer through the allocator's callback. It then parses a count
 * followed by (number, pointer) pairs and reads each pointer as a UTF-16 string.
 * CheckExtensionByType looks for the extension, wrapped in separators, inside the stored string.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.Collections.Generic;
using UtilsLib.Native;

namespace LanneTra.NativeWrappers
{
	public class ExtensionChecker
	{
		[DllImport("P2CNative.dll")]
		static extern IntPtr GetExtensionsDatabase(AllocHandler allocHandler);
		
		const string separator = "|";
		private Dictionary<int, string> _dataD;

		public ExtensionChecker()
		{
			Allocator<byte> allocator = null;

			using (allocator = new Allocator<byte>())
			{
				BaseNativeException.Dispatch(GetExtensionsDatabase(allocator.AllocMethod));
			}

			_dataD = new Dictionary<int, string>();
			if (allocator.AllocArray != null && allocator.AllocArray.Length > 0)
			{
				using (MemoryStream ms = new MemoryStream(allocator.AllocArray))
				{
					using (BinaryReader br = new BinaryReader(ms))
					{

						var count = br.ReadInt32();

						for (int i = 0; i < count; i++)
						{
							var number = br.ReadInt32();
							// Each entry is a 32-bit id followed by a 32-bit address of a
							// null-terminated UTF-16 string.
							IntPtr ptr = new IntPtr(br.ReadInt32());
							var str = Marshal.PtrToStringUni(ptr);
							// Dictionary.Add throws on a repeated id, so the buffer must hold each
							// id once.
							_dataD.Add(number, str);
						}
					}
				}
			}
		}

		#region primary functions
		public bool CheckExtensionByType(int Id, string extension, out string validExtensions)
		{
			validExtensions = "";

			string allowedExts;
			// An unknown Id allows any extension and leaves validExtensions empty.
			bool result = _dataD.TryGetValue(Id, out allowedExts);

			if (result)
			{
				// For example, "pdf" becomes "|pdf|", so in "|doc|pdf|" it matches only a whole
				// entry bounded by separators, never a fragment such as "pd".
				string extReady = separator + extension + separator;

				validExtensions = allowedExts;

				if (allowedExts.IndexOf(extReady) == -1)
					return false;
				else
					return true;
			}
			else
				return true;
		}
		#endregion
	}
}
