/*
 * Holds the options for searching inside containers: whether to enumerate deeply, which plugins to
 * skip, and which file-type categories are in use. Only DeepEnumerate and the skip list go into
 * the binary request. The Categories and Groups properties are read-only projections for display,
 * rebuilt on each read from UsedCategories and from RecursiveSearchGroups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LanneTra.Model;
using P2CTypes;
using UtilsLib.Generic;
using UtilsLib.Utills;

namespace LanneTra.Tasks.Helpers
{
    [Serializable]
	public class SearchAreaParams : ISearchParams
	{
		#region ISearchParams implementation

		public bool CheckDigitalSignatures = false;

		public bool DeepEnumerate = true;

		public List<string> skipPluginsList = new List<string>();

		public SerializableDictionary<DetectCategoryType, bool> UsedCategories = new SerializableDictionary<DetectCategoryType, bool>();

		/// <summary>
		/// Seeds thirteen categories, all enabled; SetChecked can later change these values but
		/// never adds new categories.
		/// </summary>
		public SearchAreaParams()
		{
			CheckDigitalSignatures = false;
			UsedCategories.Add(DetectCategoryType.EmailCategory, true);
			UsedCategories.Add(DetectCategoryType.BinaryCategory, true);
			UsedCategories.Add(DetectCategoryType.DatabaseCategory, true);
			UsedCategories.Add(DetectCategoryType.DiskImagesCategory, true);
			UsedCategories.Add(DetectCategoryType.RegistryCategory, true);
			UsedCategories.Add(DetectCategoryType.DocumentCategory, true);
			UsedCategories.Add(DetectCategoryType.HtmlCategory, true);
			UsedCategories.Add(DetectCategoryType.ScriptCategory, true);
			UsedCategories.Add(DetectCategoryType.XmlCategory, true);
			UsedCategories.Add(DetectCategoryType.SpreadsheetCategory, true);
			UsedCategories.Add(DetectCategoryType.TextCategory, true);
			UsedCategories.Add(DetectCategoryType.SmsCategory, true);
			UsedCategories.Add(DetectCategoryType.OtherCategory, true);
		}

		public SerializableDictionary<string, bool> Categories
		{
			get
			{
				SerializableDictionary<string, bool> res = new SerializableDictionary<string, bool>();
				foreach (DetectCategoryType key in UsedCategories.Keys)
				{
					res.Add(Model.Model.MainModel.ResourceManager.GetHeader(string.Format("Nodes.FileType.Category{0}", (int)key)), UsedCategories[key]);
				}
				return res;
			}
			// ReSharper disable ValueParameterNotUsed
			set
			// ReSharper restore ValueParameterNotUsed
			{
			}
		}


		/// <summary>
		/// A category that was not seeded is silently ignored rather than added.
		/// </summary>
		public void SetChecked(DetectCategoryType detectCategory, bool isChecked)
		{
			if (UsedCategories.ContainsKey(detectCategory))
			{
				UsedCategories[detectCategory] = isChecked;
			}
		}

		/// <summary>
		/// TryGetValue leaves res false when the key is absent, so unknown categories read as
		/// unchecked.
		/// </summary>
		public bool GetChecked(DetectCategoryType detectCategory)
		{
			bool res = false;
			UsedCategories.TryGetValue(detectCategory, out res);
			return res;
		}

		/// <summary>
		/// Group state is worked out from the skip list instead of being stored here, and any value
		/// assigned to the property is discarded.
		/// </summary>
		public SerializableDictionary<string, bool> Groups
		{
			get
			{
				return RecursiveSearchGroups.GetGroups(skipPluginsList);
			}
			// ReSharper disable ValueParameterNotUsed
			set
			// ReSharper restore ValueParameterNotUsed
			{
			}
		}

		public int Id
		{
			get { return 6; }
		}

		public void MakeStrDates()
		{

		}

		/// <summary>
		/// The layout is one byte for DeepEnumerate, an Int32 count, then each plugin name through
		/// ParseHelper.WriteWString. The names are sent even when DeepEnumerate is false.
		/// </summary>
		public void WriteToBuffer(SearchInfo searchInfo, BinaryWriter sw)
		{
			sw.Write(DeepEnumerate);
			sw.Write(skipPluginsList.Count);
			foreach (string str in skipPluginsList)
			{
				ParseHelper.WriteWString(sw, str);
			}
		}

		public string ToString(SearchInfo searchInfo)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\r\n\t");
			sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Area.Internal"));
			sb.Append(DeepEnumerate);
			// The skipped plugins are listed only when DeepEnumerate is on, and each one,
			// including the last, is followed by ", ".
			if (DeepEnumerate)
			{
				sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Area.SkipPlugins"));
				foreach (string str in skipPluginsList)
				{
					sb.Append(str);
					sb.Append(", ");
				}
			}
			return sb.ToString();
		}
		#endregion ISearchParams
	}
}
