/*
 * Holds e-mail search options: which message parts to search, attachment categories, sender and
 * recipient filters, and date filters. The constructor seeds the attachment-category map.
 * WriteToBuffer serializes scope, categories and filters in a fixed order for the search request,
 * and ToString renders the same settings as localized report text. The string-keyed map property
 * is a display projection that is rebuilt on every read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LanneTra.Model;
using P2CTypes;
using UtilsLib.Generic;

namespace LanneTra.Tasks.Helpers
{
	[Serializable]
    public class NEMXSearchParams : ISearchParams
	{
		public byte SentMessages = 2;
		public byte ReceivedMessages = 2;
		public byte DeletedMessages = 2;
		public byte UnrepliedMessages = 2;
		public byte ReadMessages = 2;
		public byte FlaggedMessages = 2;
		public byte WithAttachmentMessages = 2;
		public byte SizeLargerThan = 2;
		public byte SizeSmallerThan = 2;

		public long SizeLargerThanValue;
		public long SizeSmallerThanValue;

		public byte HighPriorityMessages = 2;
		public byte NormalPriorityMessages = 2;
		public byte LowPriorityMessages = 2;

		/// <summary>
		/// The map is keyed by category and each value holds ints for that category; WriteToBuffer
		/// writes only the keys.
		/// </summary>
		public SerializableDictionary<DetectCategoryType, List<int>> NEMX_includedAttachmentTypesMap = new SerializableDictionary<DetectCategoryType, List<int>>();

		public bool NEMX_Anywhere = false;
		public bool NEMX_Subject = true;
		public bool NEMX_Body = true;
		public bool NEMX_Headers = true;
		public bool NEMX_RawHTML = true;
		public bool NEMX_AttachmentsFileName = true;
		public bool NEMX_Sender = false;
		public bool NEMX_RecTo = false;
		public bool NEMX_RecCc = true;
		public bool NEMX_RecBcc = true;
		public bool NEMX_Attachments = true;
		public bool NEMX_Calendars = true;
		public bool NEMX_Contacts = true;

		public bool NEMX_SenderFilter = false;
		public string NEMX_SenderFilterData = "";
		public bool NEMX_RecToFilter = false;
		public bool NEMX_RecCcFilter = false;
		public bool NEMX_RecBccFilter = false;
		public string NEMX_RecFilterData = "";

		public List<DateTimeFilter> NEMX_dateTimeFilters = new List<DateTimeFilter>();

		/// <summary>
		/// Adds one key for every category number from 0 up to MagicCategories.MaxNativeCategories
		/// minus one, each with an empty list, so a new instance starts with all of those
		/// categories present.
		/// </summary>
		public NEMXSearchParams()
		{
			for (int i = 0; i < MagicCategories.MaxNativeCategories; i++)
			{
				NEMX_includedAttachmentTypesMap.Add((DetectCategoryType)i, new List<Int32>());
			}
		}

		/// <summary>
		/// Builds a new dictionary on each read, keyed by the localized header of each category.
		/// The value lists are the same List objects as in NEMX_includedAttachmentTypesMap, so
		/// edits to them change the source. Assigning to the property is accepted and the value is
		/// discarded.
		/// </summary>
		public SerializableDictionary<string, List<int>> NEMX_includedAttachmentTypesMapStr
		{
			get
			{
				SerializableDictionary<string, List<int>> res = new SerializableDictionary<string, List<int>>();
				foreach (DetectCategoryType key in NEMX_includedAttachmentTypesMap.Keys)
				{
					res.Add(Model.Model.MainModel.ResourceManager.GetHeader(string.Format("Nodes.FileType.Category{0}", (int)key)), NEMX_includedAttachmentTypesMap[key]);
				}
				return res;
			}
			// ReSharper disable ValueParameterNotUsed
			set
			// ReSharper restore ValueParameterNotUsed
			{
			}
		}

		public List<DateTimeFilter> NEMX_dateTimeFiltersForReport = new List<DateTimeFilter>();

		#region ISearchParams implementation
		public int Id
		{
			get { return 1; }
		}

		/// <summary>
		/// Left empty because this class keeps no string copies of dates.
		/// </summary>
		public void MakeStrDates()
		{

		}

        /// <summary>
        /// The order of the writes below is the wire format, and a reader must mirror it. Fields
        /// that depend on a flag are written only when that flag is set, so the length of the block
        /// varies.
        /// </summary>
        public void WriteToBuffer(SearchInfo searchInfo, BinaryWriter sw)
        {
            sw.Write(NEMX_Anywhere);
            // When searching anywhere, the twelve scope flags are left out entirely rather than
            // written as false.
            if (!NEMX_Anywhere)
            {
                sw.Write(NEMX_Subject);
                sw.Write(NEMX_Body);
                sw.Write(NEMX_Headers);
                sw.Write(NEMX_RawHTML);
                sw.Write(NEMX_AttachmentsFileName);
                sw.Write(NEMX_Sender);
                sw.Write(NEMX_RecTo);
                sw.Write(NEMX_RecCc);
                sw.Write(NEMX_RecBcc);
                sw.Write(NEMX_Attachments);
                sw.Write(NEMX_Calendars);
                sw.Write(NEMX_Contacts);
            }

            // Writes the key count and then each category number as an Int32; the int lists stored
            // under each key are not sent.
            sw.Write(NEMX_includedAttachmentTypesMap.Keys.Count);
            foreach (DetectCategoryType key in NEMX_includedAttachmentTypesMap.Keys)
            {
                sw.Write((int)key);
            }

            sw.Write(NEMX_SenderFilter);
            if (NEMX_SenderFilter)
            {
                byte[] bytes = Encoding.Unicode.GetBytes(NEMX_SenderFilterData);
                sw.Write(bytes.Length);
                sw.Write(bytes);
            }

            sw.Write(NEMX_RecToFilter);
            sw.Write(NEMX_RecCcFilter);
            sw.Write(NEMX_RecBccFilter);

            // The three recipient kinds share one expression, which is written once if any of them
            // is on. Cc alone, for example, gives the bytes false, true, false followed by the
            // length-prefixed text.
            if (NEMX_RecToFilter || NEMX_RecCcFilter || NEMX_RecBccFilter)
            {
                byte[] bytes = Encoding.Unicode.GetBytes(NEMX_RecFilterData);
                sw.Write(bytes.Length);
                sw.Write(bytes);
            }

            // Each date filter adds its operator id, its date-type id and both bounds converted
            // with ToFileTime.
            sw.Write(NEMX_dateTimeFilters.Count);
            foreach (DateTimeFilter filter in NEMX_dateTimeFilters)
            {
                sw.Write(filter.OperatorID);
                sw.Write(filter.TypeOfDateID);
                sw.Write(filter.From.ToFileTime());
                sw.Write(filter.To.ToFileTime());
            }
        }

        /// <summary>
        /// Sections are separated by CRLF plus a tab, and sub-items add four spaces after the tab.
        /// The scope format string receives twelve booleans and the recipient format string three,
        /// in the same order as WriteToBuffer.
        /// </summary>
        public string ToString(SearchInfo searchInfo)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Title"));

            sb.Append("\r\n\t");
            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Scope"));
            sb.Append("\r\n\t    ");
            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.ScopeAnywhere"));
            sb.Append(NEMX_Anywhere);
            if (!NEMX_Anywhere)
            {
                sb.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.ScopeOther"),
                    NEMX_Subject, NEMX_Body, NEMX_Headers, NEMX_RawHTML, NEMX_AttachmentsFileName, NEMX_Sender, NEMX_RecTo, NEMX_RecCc, NEMX_RecBcc, NEMX_Attachments, NEMX_Calendars, NEMX_Contacts));
            }
            sb.Append("\r\n\t");
            // The all-types text is used only when the map has no keys and Anywhere is set.
            // Otherwise every key's localized header is listed, each followed by "; ", whatever
            // its list contains.
            if (NEMX_includedAttachmentTypesMap.Count == 0 && NEMX_Anywhere)
            {
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.ScopeOther.AttachmentTypes"));
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parametets.NEMX.ScopeOther.AllAttachmentTypes"));
            }
            else
            {
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.ScopeOther.AttachmentTypes"));
                foreach (DetectCategoryType key in NEMX_includedAttachmentTypesMap.Keys)
                {
                    StringBuilder strKey = new StringBuilder("Nodes.FileType.Category");
                    strKey.Append((int)key);
                    string str = Model.Model.MainModel.ResourceManager.GetHeader(strKey.ToString());
                    sb.Append(str);
                    sb.Append("; ");
                }
            }


            sb.Append("\r\n\t");
            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Filters.Title"));
            sb.Append("\r\n\t    ");
            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Filters.Sender"));
            sb.Append(NEMX_SenderFilter);
            if (NEMX_SenderFilter)
            {
                sb.Append("\r\n\t    ");
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Filters.SenderExpression"));
                sb.Append(NEMX_SenderFilterData);
            }
            // Nothing is appended before the recipient text, so it continues on the same line as
            // the sender part unless the resource string supplies its own break.
            sb.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Filters.Recipient"), NEMX_RecToFilter, NEMX_RecCcFilter, NEMX_RecBccFilter));
            if (NEMX_RecToFilter || NEMX_RecCcFilter || NEMX_RecBccFilter)
            {
                sb.Append("\r\n\t    ");
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Filters.RecipientExpression"));
                sb.Append(NEMX_RecFilterData);
            }

            // Date lines are collected first so that the date heading appears only when there is
            // at least one filter.
            StringBuilder datesb = new StringBuilder();
            foreach (DateTimeFilter filter in NEMX_dateTimeFilters)
            {
                datesb.Append("\r\n\t    ");
                datesb.Append(filter.ToString());
            }

            if (datesb.Length > 0)
            {
                sb.Append("\r\n\t");
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.NEMX.Filters.Date.Title"));
                sb.Append(datesb.ToString());
            }

            return sb.ToString();
        }
		#endregion
	}
}
