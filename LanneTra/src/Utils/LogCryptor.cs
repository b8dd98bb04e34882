/*
 * Encrypts strings to bytes and back through native block functions in P2CNative. Encrypt writes
 * the text as UTF-16, pads it with zero bytes to a multiple of 8, and has the native code fill a
 * pinned result array of the same size. Decrypt runs the reverse native call and strips trailing
 * zero pairs before decoding.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using LanneTra.NativeWrappers;
using System.IO;
using UtilsLib.Native;

namespace LanneTra.Utils
{
	public class LogCryptor
	{
		[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr BlockEncrypt(byte[] alignedMessage, int alignedSize, IntPtr result);

		[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr BlockDecrypt(byte[] alignedMessage, int alignedSize, IntPtr result);

		public static byte[] Encrypt(string message)
		{
			using (var ms = new MemoryStream())
			{
				using (var bw = new BinaryWriter(ms, Encoding.Unicode))
				{
					bw.Write(Encoding.Unicode.GetBytes(message));

					// For example, "abc" is 6 bytes, so mod is 6 and two zeros are added to make
					// 8. An 8-byte message gets no padding.
					int mod = (int)ms.Position % 8;
					if (mod > 0)
					{
						for (int i = mod; i < 0x08; i++)
							bw.Write((byte)0);
					}

					int size = (int)ms.Position;
					// GetBuffer can be longer than the written data, so only the first size bytes
					// are handed to the native call.
					byte[] buffer = ms.GetBuffer();
					byte[] result = new byte[size];
					using (GCHandleGuard guard = new GCHandleGuard(result))
                        BaseNativeException.Dispatch(BlockEncrypt(buffer, size, guard.Ptr));
					return result;
				}
			}
		}

		public static string Decrypt(byte[] buffer)
		{
			int bufferSize = buffer.Length;
			byte[] resultBuffer = new byte[bufferSize];
			using (GCHandleGuard guard = new GCHandleGuard(resultBuffer))
				BaseNativeException.Dispatch(BlockDecrypt(buffer, bufferSize, guard.Ptr));
			// Steps back two bytes at a time over zero pairs and always keeps at least the first 4
			// bytes. For example, "ab" plus 4 zero bytes: i goes 6, then 4, then 2, the loop
			// stops, and 4 bytes decode to "ab".
			int i = resultBuffer.Length - 2;
			for (; i > 2;)
			{
				if (resultBuffer[i] == 0 && resultBuffer[i + 1] == 0)
					i -= 2;
				else
					break;
			}
			return Encoding.Unicode.GetString(resultBuffer, 0, i + 2);
		}
	}

}
