/*
 * Holds chat-specific search options, with dates kept as Windows file times. It turns them into a
 * binary block for the search request and into localized summary text for reports. WriteToBuffer
 * and ToString read the same fields, while MakeStrDates refreshes the text copies of the dates.
 */
using System;
using System.IO;
using System.Text;
using LanneTra.Model;

namespace LanneTra.Tasks.Helpers
{
	[Serializable]
	public class ChatSearchParams : ISearchParams
	{
		public bool Chat_InMessagesOnly = true;
		/// <summary>
		/// Chat_SendFrom and Chat_SendTo are file-time ticks read with DateTime.FromFileTimeUtc; a
		/// value of zero or less means no bound and is skipped by every method below.
		/// </summary>
		public long Chat_SendFrom;
		public long Chat_SendTo;
		public bool Chat_FilterNick;
		public string Chat_FilterNickData = "";
		public string Chat_SendFromString = "";
		public string Chat_SendToString = "";

        #region ISearchParams implementation
        /// <summary>
        /// Only positive dates overwrite the string fields, so a date of zero leaves the previous
        /// text in place rather than clearing it.
        /// </summary>
        public void MakeStrDates()
		{
			if (Chat_SendFrom > 0)
			{
				Chat_SendFromString = DateTime.FromFileTimeUtc(Chat_SendFrom).ToString();
			}
			if (Chat_SendTo > 0)
			{
				Chat_SendToString = DateTime.FromFileTimeUtc(Chat_SendTo).ToString();
			}
		}

        public int Id
        {
            get { return 2; }
        }

        /// <summary>
        /// The layout is one byte for InMessagesOnly, two 8-byte file times and one byte for
        /// FilterNick, then, only when filtering, an Int32 byte count and the UTF-16LE text; the
        /// nick "ab" gives a count of 4 followed by four bytes. A reader must follow this exact
        /// order.
        /// </summary>
        public void WriteToBuffer(SearchInfo searchInfo, BinaryWriter sw)
        {
            sw.Write(Chat_InMessagesOnly);
            sw.Write(Chat_SendFrom);
            sw.Write(Chat_SendTo);
            sw.Write(Chat_FilterNick);
            if (Chat_FilterNick)
            {
                byte[] bytes = Encoding.Unicode.GetBytes(Chat_FilterNickData);
                sw.Write(bytes.Length);
                sw.Write(bytes);
            }
        }

        public string ToString(SearchInfo searchInfo)
        {
            // Hex searches get no chat section at all.
            if (searchInfo.SearchTypeNative == SearchTypesNativeEnum.HexSearch)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Chats.Title"));
            sb.Append("\r\n\t");

            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Chats.InMessagesOnly"));
            sb.Append(Chat_InMessagesOnly);
            if (Chat_SendFrom > 0)
            {
                sb.Append("\r\n\t");
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Chats.SendFrom"));
                sb.Append(DateTime.FromFileTimeUtc(Chat_SendFrom));
            }
            if (Chat_SendTo > 0)
            {
                sb.Append("\r\n\t");
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Chats.SendTo"));
                sb.Append(DateTime.FromFileTimeUtc(Chat_SendTo));
            }
            sb.Append("\r\n\t");
            sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Chats.FilterSender"));
            sb.Append(Chat_FilterNick);
            if (Chat_FilterNick)
            {
                sb.Append("\r\n\t");
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Chats.Screenname"));
                sb.Append(Chat_FilterNickData);
            }
            return sb.ToString();
        }
        #endregion
    }
}
