/*
 * XmlTextWriter that can strip a wrapper from its output. With includeStartDocument false, the XML
 * declaration and everything before the first "elem" element are dropped. Writing
 * <elements><elem>…</elem></elements> then produces only the elem fragments. A stack of open
 * element names decides when output switches: an "elem" start turns writing on, and the end of
 * "elements" turns it off.
 */
using System.Text;
using System.IO;
using System.Xml;
using System.Collections;

namespace dorlafen.Framework.Xml
{
	public class CustomXmlTextWriter : XmlTextWriter
	{
		private Stack stack = new Stack();
		private bool includeStartDocument = true;
		private bool allow_write;
		private const string ROOT_NAME = "elements";
		private const string CHILD_NAME = "elem";
		private const string NAME_ELEMENT = "name";
		private const string DESCRIPTION_ELEMENT = "description";

		public CustomXmlTextWriter(TextWriter tw, bool includeStartDocument)
			: base(tw)
		{
			this.includeStartDocument = includeStartDocument;
			this.allow_write = includeStartDocument;
		}
        public CustomXmlTextWriter(Stream sw, Encoding encoding, bool includeStartDocument)
            : base(sw, encoding)
		{
			this.includeStartDocument = includeStartDocument;
			this.allow_write = includeStartDocument;
		}
        public CustomXmlTextWriter(string filePath, Encoding encoding, bool includeStartDocument)
            : base(filePath, encoding)
		{
			this.includeStartDocument = includeStartDocument;
			this.allow_write = includeStartDocument;
		}

		public override void WriteStartDocument()
		{
			if (includeStartDocument)
				base.WriteStartDocument();
		}
		public override void WriteStartElement(string prefix, string localName, string ns)
		{
			stack.Push(localName);
			// Names are pushed even while output is off, so every WriteEndElement can pop its
			// matching name.
			if (localName == CHILD_NAME)
				allow_write = true;
			if (allow_write)
				base.WriteStartElement(prefix, localName, ns);
		}
		public override void WriteEndElement()
		{
			if (stack.Count == 0)
			{
				base.WriteEndElement();
				return;
			}
			string local = (string)stack.Pop();
			// The end tag of "elements" is never passed to the base writer, whether or not output
			// was on.
			if (local == ROOT_NAME)
				allow_write = false;
			if (allow_write)
				base.WriteEndElement();
		}

		public override void WriteString(string text)
		{
			if (allow_write)
				base.WriteString(text);
		}

		public override void WriteRaw(string data)
		{
			if (allow_write)
				base.WriteRaw(data);
		}

	}
}
