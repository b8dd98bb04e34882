/*
 * Exposes licensing queries from the P2CNative library as static members. A private nested class
 * holds the P/Invoke declarations, and each public member forwards to one of them. Results are
 * converted on the way back: nonzero ints become true, ints are cast to RegistrationStatus or
 * VersionType, and ANSI strings are copied out of native memory. The first three imports use the
 * default platform calling convention and the rest use Cdecl. Strings are read either from
 * 100-byte buffers that this class allocates and frees, or from pointers the library returns,
 * which are only read here.
 */
using System;
using System.Runtime.InteropServices;

namespace LanneTra.NativeWrappers
{
	public class LicenseInfo
	{
		/// <summary>
		/// Passed to CheckRegistrationStatus so the native side can report the license code as an
		/// int.
		/// </summary>
		public delegate void FLicenseCodeCallback(int licenseCode);

		#region Native methods

		private class NativeMethods
		{
			[DllImport("P2CNative")]
			public static extern void CheckRegistrationStatus(ref int exec, ref int days, FLicenseCodeCallback callback);

			[DllImport("P2CNative")]
			public static extern int GetLicenceVersion();

			[DllImport("P2CNative")]
			public static extern void GetHardwareId(IntPtr pStr);

			[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
			public static extern int RegGetLicenseInfo(IntPtr name, IntPtr company);

			[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
			public static extern int InstallSmartKey([MarshalAs(UnmanagedType.LPStr)] string key);

			[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
			public static extern int IsPermanentKey();

			[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
			public static extern int DoesAllowTemporaryKey();

			[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
			public static extern void GetTrialStatus(ref int days, ref int exec);

			[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr LicensingName();

			[DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr LicensingVersion();
		}

		#endregion

		public static RegistrationStatus RegistrationStatus
		{
			get
			{
				int exec, days;

				exec = 0;
				days = 0;
				// Starts at 0, so if the callback never fires, status 0 is what gets cast and
				// returned.
				int licenseCode = 0;
				// The result is whatever the callback stored before this call returned. The exec
				// and days values filled in here are discarded.
				NativeMethods.CheckRegistrationStatus(ref exec, ref days,
						delegate(int licenseCode_)
						{
							licenseCode = licenseCode_;
						}
					);
				return (RegistrationStatus)licenseCode;
			}
		}

		public static bool LicenseValid
		{
			get
			{
				// Each comparison reads RegistrationStatus again, so this makes up to four native
				// calls. Only these four statuses count as a valid license.
				return RegistrationStatus == RegistrationStatus.KeyLicense 
					|| RegistrationStatus == RegistrationStatus.FirstRunKey
					|| RegistrationStatus == RegistrationStatus.DongleKeyDeleted
					|| RegistrationStatus == RegistrationStatus.Dongle;
			}
		}

		public static VersionType LicenseVersion
		{
			get { return (VersionType)NativeMethods.GetLicenceVersion(); }
		}

		public static void GetLicenseInfo(out string name, out string company)
		{
			const int deafaultSize = 100;

			// Each buffer is 100 bytes, so the native side has to fit a terminated ANSI string
			// within that size.
			IntPtr namePtr = Marshal.AllocCoTaskMem(deafaultSize);
			IntPtr companyPtr = Marshal.AllocCoTaskMem(deafaultSize);
			// Preset to empty so a swallowed failure still leaves defined outputs. If name is read
			// but company fails, only company stays empty.
			name = "";
			company = "";
			try
			{
				NativeMethods.RegGetLicenseInfo(namePtr, companyPtr);
				name = Marshal.PtrToStringAnsi(namePtr);
				company = Marshal.PtrToStringAnsi(companyPtr);
			}
			catch (Exception)
			{
			}
			finally
			{
				// Freed in finally, so the buffers are released whether or not the native call or
				// the string copy throws.
				Marshal.FreeCoTaskMem(namePtr);
				Marshal.FreeCoTaskMem(companyPtr);
			}
		}

		public static string GetHardwareId()
		{
			const int deafaultSize = 100;
			// Unlike GetLicenseInfo, any exception here reaches the caller, but the buffer is
			// still freed.
			IntPtr idStr = Marshal.AllocCoTaskMem(deafaultSize);
			try
			{
				NativeMethods.GetHardwareId(idStr);
				return Marshal.PtrToStringAnsi(idStr);
			}
			finally
			{
				Marshal.FreeCoTaskMem(idStr);
			}
		}

		public static bool InstallSmartKey(string key)
		{
			// The key is marshalled as an ANSI string, and any nonzero return maps to true.
			return NativeMethods.InstallSmartKey(key) != 0;
		}

		public static bool IsPermanentKey()
		{
			return NativeMethods.IsPermanentKey() != 0;
		}

		public static bool DoesAllowTemporaryKey()
		{
			return NativeMethods.DoesAllowTemporaryKey() != 0;
		}

		public static void CheckRegistrationStatus(ref int exec, ref int days, FLicenseCodeCallback callback)
		{
			NativeMethods.CheckRegistrationStatus(ref exec, ref days, callback);
		}

		public static void GetTrialStatus(ref int days, ref int exec)
		{
			NativeMethods.GetTrialStatus(ref days, ref exec);
		}

		public static string GetShortDescription()
		{
			// PtrToStringAnsi copies into a managed string and gives null for a zero pointer. The
			// native pointer is not freed here.
			return Marshal.PtrToStringAnsi(NativeMethods.LicensingName());
		}

		public static string GetVersionString()
		{
			return Marshal.PtrToStringAnsi(NativeMethods.LicensingVersion());
		}
	}
}
