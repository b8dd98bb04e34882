/*
 * Supplies lookup tables built once per process: localized labels for search types and modes, and
 * a fixed grouping of plugin names into named categories for recursive search. The groups feed the
 * skip-list logic of SearchAreaParams, where a group counts as enabled according to its first
 * plugin.
 */
using System.Collections.Generic;
using UtilsLib.Generic;

namespace LanneTra.Tasks.Helpers
{
	public static class SearchTypesModes
	{
		public static readonly Dictionary<SearchTypesEnum, string> SearchTypes;
		public static readonly Dictionary<SearchModesEnum, string> SearchModes;

		/// <summary>
		/// Labels are fetched once, on first use of the class, so
		/// Model.Model.MainModel.ResourceManager must be usable by then. An exception here surfaces
		/// as TypeInitializationException, and a later language change is not reflected.
		/// </summary>
		static SearchTypesModes()
		{
			SearchTypes = new Dictionary<SearchTypesEnum, string>();
			SearchModes = new Dictionary<SearchModesEnum, string>();

			// TextSearch is shown under the text-search header and HexSearch under the hex-search
			// header; the report text depends on this pairing.
			SearchTypes.Add(SearchTypesEnum.TextSearch, Model.Model.MainModel.ResourceManager.GetHeader("SrhCtl.StCommon.cmbSearchType.itTextSearch"));
			SearchTypes.Add(SearchTypesEnum.HexSearch, Model.Model.MainModel.ResourceManager.GetHeader("SrhCtl.StCommon.cmbSearchType.itHexSearch"));

			SearchModes.Add(SearchModesEnum.BooleanSearch, Model.Model.MainModel.ResourceManager.GetHeader("SrhCtl.StCommon.cmbSearchUse.itBooleanSearch"));
			SearchModes.Add(SearchModesEnum.RegexSearch, Model.Model.MainModel.ResourceManager.GetHeader("SrhCtl.StCommon.cmbSearchUse.itRegExSearch"));
			SearchModes.Add(SearchModesEnum.SimpleSearch, Model.Model.MainModel.ResourceManager.GetHeader("SrhCtl.StCommon.cmbSearchUse.itSimpleSearch"));
		}
	}

	public static class RecursiveSearchGroups
	{
		/// <summary>
		/// Group names are fixed English text used as keys, and the values are plugin identifiers.
		/// This field is public and writable, so any change to it affects every later call.
		/// </summary>
		public static Dictionary<string, List<string>> SearchGroups;

		static RecursiveSearchGroups()
		{
			SearchGroups = new Dictionary<string, List<string>>();
			// The order within each array matters, because GetGroups looks only at the first entry
			// of a group.
			string[] list1 = { "ntfs_plugin", "fat_plugin", "ext_plugin", "hfs_plugin" };
			SearchGroups.Add("Disk images", new List<string>(list1));
			string[] list2 = { "archive_plugin" };
			SearchGroups.Add("Archives", new List<string>(list2));
			string[] list3 =
            {
                "aol_import", 
                "edb_5.5_import", 
                "edb_import", 
                "gw_import", 
                "nsf_import",
                "pst_import", 
                "bat_plugin", 
                "thunderbird_plugin",
                "dbx_import",
                "eudora_plugin",
                "eml_plugin",
                "windows_mail_plugin",
                "maildir_plugin",
                "emx_plugin"
            };
			SearchGroups.Add("E-mail databases", new List<string>(list3));
			string[] list4 =
            {
                "yahoo_import",
                "icq_1999-2003a_import",
                "icq03bImport",
                "icq6Import",
                "icq7Import",
                "msnImport",
                "miranda_import",
                "skype_import",
                "hello_import",
                "trillian_import"
            };
			SearchGroups.Add("Chat databases", new List<string>(list4));
			string[] list5 = { "registry_plugin" };
			SearchGroups.Add("Registry data", new List<string>(list5));
			string[] list6 = { "ie_cache_plugin", "firefox_plugin", "chrome_plugin" };
			SearchGroups.Add("Internet browser data", new List<string>(list6));
			string[] list7 = { "storage_plugin" };
			SearchGroups.Add("OLE storages", new List<string>(list7));
		}

		/// <summary>
		/// Concatenates every group's plugins into a new list, which comes to 34 names with the
		/// current tables.
		/// </summary>
		public static List<string> GetPluginList()
		{
			List<string> res = new List<string>();
			foreach (List<string> list in SearchGroups.Values)
			{
				res.AddRange(list);
			}
			return res;
		}

		/// <summary>
		/// A group is reported as checked only when its first plugin is missing from the skip list.
		/// Skipping "ntfs_plugin" unchecks "Disk images", but skipping only "fat_plugin" leaves it
		/// checked. Empty groups are left out of the result.
		/// </summary>
		public static SerializableDictionary<string, bool> GetGroups(List<string> skipPluginList)
		{
			SerializableDictionary<string, bool> res = new SerializableDictionary<string, bool>();
			foreach (string group in SearchGroups.Keys)
			{
				List<string> list = SearchGroups[group];
				if (list.Count > 0)
				{
					bool check = !skipPluginList.Contains(list[0]);
					res.Add(group, check);
				}
			}
			return res;
		}
	}
}
