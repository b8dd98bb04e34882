/*
 * Reads and writes program settings in the Windows registry. It handles the install path under the
 * local machine hive, plus the list of recommended hash databases and one default database per
 * DatabaseType under the current user hive. Each database entry is a registry value whose name is
 * the GUID and whose data is the path. Every method catches exceptions and writes them to Trace,
 * so failures show up as empty or null results. MergeDefaultHashesWithRecommended combines two
 * string arrays without touching the registry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using LanneTra.Model;

namespace LanneTra.Utils
{
	public class RegistryChecker
	{
		public static String GetInstallPath()
		{
			string path = "";

			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Zenvador Corporation\P2C"))
				{
					if (key != null)
					{
						// A missing Path value makes ToString throw; the exception is caught, so
						// "" is returned, the same as when the key is absent.
						path = key.GetValue(@"Path").ToString();
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}

			return path;
		}

		public static List<HashDatabaseInfo> GetRecommendedHashes()
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Zenvador Corporation\Zenvador P2 Commander\Recommended Hash Databases"))
				{
					if (key != null)
					{
						List<HashDatabaseInfo> hashesList = new List<HashDatabaseInfo>();
						foreach (var guid in key.GetValueNames())
						{
							String path = key.GetValue(guid) as String;
							// Values that are empty or not strings are skipped; the method returns
							// null, not an empty list, when the key is absent or an exception
							// occurs.
							if (path != null && path != "")
							{
								hashesList.Add(new HashDatabaseInfo(path, guid));
							}
						}

						key.Close();
						return hashesList;
					}
				}
			}
			catch (Exception e)
			{
                System.Diagnostics.Trace.WriteLine(e);
			}
			return null;
		}

		public static HashDatabaseInfo DefaultNistDatabase
		{
			get
			{
				return GetDefaultDatabase(DatabaseType.NIST);
			}
			set
			{
				SetDefaultDatabase(DatabaseType.NIST, value);
			}
		}
		public static HashDatabaseInfo DefaultWetstoneDatabase
		{
			get
			{
				return GetDefaultDatabase(DatabaseType.Wetstone);
			}
			set
			{
				SetDefaultDatabase(DatabaseType.Wetstone, value);
			}
		}
		private enum DatabaseType
		{
			NIST = 0,
			Wetstone = 1
		}
		/// <summary>
		/// Never returns null: without the key or a non-empty value, the result has an empty path
		/// and GUID. If several values are non-empty, the last one enumerated wins.
		/// </summary>
		private static HashDatabaseInfo GetDefaultDatabase(DatabaseType type)
		{
			HashDatabaseInfo retval = new HashDatabaseInfo("", "");

			RegistryKey key = null;
			try
			{
				if (type == DatabaseType.NIST)
				{
					key = Registry.CurrentUser.OpenSubKey(@"Software\Zenvador Corporation\Zenvador P2 Commander\Recommended Hash Databases\NIST");
				}
				else if (type == DatabaseType.Wetstone)
				{
					key = Registry.CurrentUser.OpenSubKey(@"Software\Zenvador Corporation\Zenvador P2 Commander\Recommended Hash Databases\Wetstone");
				}

				if (key != null)
				{
					foreach (var guid in key.GetValueNames())
					{
						String path = key.GetValue(guid) as String;
						if (path != null && path != "")
						{
							retval.Path = path;
							retval.Guid = guid;
						}
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
			finally
			{
				if (key != null)
					key.Close();
			}
			return retval;
		}

		private static void SetDefaultDatabase(DatabaseType type, HashDatabaseInfo info)
		{
			RegistryKey key = null;
			try
			{
				if (type == DatabaseType.NIST)
				{
					// CreateSubKey opens the key for writing, creating it if needed.
					key = Registry.CurrentUser.CreateSubKey(@"Software\Zenvador Corporation\Zenvador P2 Commander\Recommended Hash Databases\NIST");
				}
				else if (type == DatabaseType.Wetstone)
				{
					key = Registry.CurrentUser.CreateSubKey(@"Software\Zenvador Corporation\Zenvador P2 Commander\Recommended Hash Databases\Wetstone");
				}

				if (key != null)
				{
					// Every existing value is deleted first, so the subkey holds at most one
					// GUID/path pair; a null info just clears the default.
					foreach (String oldGuid in key.GetValueNames())
					{
						key.DeleteValue(oldGuid);
					}
					if (info != null)
						key.SetValue(info.Guid, info.Path);
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
			finally
			{
				if (key != null)
					key.Close();
			}
		}

		public static String[] MergeDefaultHashesWithRecommended(String[] recommended, String[] defaultHashes)
		{
			try
			{
				// If recommended is null or empty, defaultHashes is returned, and if defaultHashes
				// is null or empty, recommended is returned. Otherwise the result is the defaults
				// followed by the recommended entries they lack. For example, recommended {A,B,C}
				// with defaults {B,D} gives {B,D,A,C}. If nothing is new, defaultHashes itself is
				// returned.
				if (recommended != null && recommended.Length > 0)
				{
					if (defaultHashes != null && defaultHashes.Length > 0)
					{
						//First find "new" hashes from recommended which are absent in old default ones
						Dictionary<String, Object> defHashIndex = new Dictionary<string, object>();
						// A duplicate in defaultHashes makes Add throw; the catch below then
						// returns defaultHashes unchanged.
						foreach (String def in defaultHashes)
							defHashIndex.Add(def, null);
						List<String> newRecStr = new List<string>();
						foreach (String rec in recommended)
						{
							if (!defHashIndex.ContainsKey(rec))
								newRecStr.Add(rec);
						}
						//Then append them to default and check default on this new hashes
						if (newRecStr.Count > 0)
						{
							newRecStr.InsertRange(0, defaultHashes);
							return newRecStr.ToArray();

						}
					}
					else return recommended;
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}

			return defaultHashes;
		}
	}
}
