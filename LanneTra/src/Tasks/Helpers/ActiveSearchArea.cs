/*
 * Holds one flag per kind of source a search can cover, plus a recursion switch, and derives
 * grouped answers from them. SetDefault clears the flags, and the read-only properties combine
 * them on each read, so they always reflect the current field values.
 */
using System;
namespace LanneTra.Tasks.Helpers
{
	[Serializable]
	public class ActiveSearchArea
	{
		public bool hasBinaryData = false;
		public bool hasHFS = false;
		public bool hasEXT = false;
		public bool hasNTFS = false;
		public bool hasNFS = false;
		public bool hasFAT = false;
		public bool hasFS = false;
		public bool hasDrive = false;
		public bool hasEmail = false;
		public bool hasChat = false;
		public bool hasIECache = false;
		public bool hasFirefoxCache = false;
		public bool hasFirefoxHistory = false;
		public bool hasChrome = false;
		public bool hasRegistry = false;
		public bool hasOle = false;
		public bool hasArchive = false;
		public bool hasFolder = false;
		public bool hasFreeSpace = false;

		public bool recursiveSearchEnabled = false;

		/// <summary>
		/// Resets all nineteen area flags and recursiveSearchEnabled to false, which matches their
		/// initial values.
		/// </summary>
		public void SetDefault()
		{
			hasBinaryData = false;
			hasHFS = false;
			hasEXT = false;
			hasNTFS = false;
			hasNFS = false;
			hasFAT = false;
			hasFS = false;
			hasDrive = false;
			hasEmail = false;
			hasChat = false;
			hasIECache = false;
			hasFirefoxCache = false;
			hasFirefoxHistory = false;
			hasChrome = false;
			hasRegistry = false;
			hasOle = false;
			hasArchive = false;
			hasFolder = false;
			hasFreeSpace = false;
			recursiveSearchEnabled = false;
		}

		public bool hasAnyFS
		{
			get
			{
				return hasHFS || hasEXT || hasNTFS || hasFAT || hasFS || hasNFS;
			}
		}

		public bool hasFirefox
		{
			get { return hasFirefoxCache || hasFirefoxHistory; }
		}

		public bool hasBrowser
		{
			get { return hasFirefox || hasIECache || hasChrome; }
		}

		/// <summary>
		/// A search can have both a hex-capable and a non-hex area at once, because these two
		/// properties are not exclusive: with hasEmail and hasChat both true, each of them returns
		/// true.
		/// </summary>
		public bool hasAreaNotSupportHex
		{
			get { return hasChat || hasBrowser || hasRegistry; }
		}

		public bool hasAreaSupportHex
		{
			get { return hasAnyFS || hasEmail; }
		}
	}
}
