using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LanneTra.Reports
{
    /// <summary>
    /// Writes a report as XML into a stream; objects are written with XmlSerializer.
    /// </summary>
    public class XmlReportWriter : ReportWriter
    {
        private Stream stream;
        private Encoding encoding;
        private XmlTextWriter writer;
        private List<long> positions = new List<long>();
        private XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();

        public XmlReportWriter(Stream s, Encoding enc)
        {
            stream = s;
            encoding = enc;
            writer = new XmlTextWriter(s, enc);
            noNamespaces.Add("", "");
        }

        public void WriteStartElement(string name)
        {
            writer.WriteStartElement(name);
        }

        public void WriteEndElement()
        {
            writer.WriteEndElement();
        }

        public void WriteElementString(string name, string val)
        {
            writer.WriteElementString(name, val);
        }

        public void SerializeObject(object obj)
        {
            new XmlSerializer(obj.GetType()).Serialize(writer, obj, noNamespaces);
        }

        public void WriteRaw(char[] buff, int start, int count)
        {
            writer.WriteRaw(buff, start, count);
        }

        /// <summary>
        /// Saves the current stream position on a stack.
        /// </summary>
        public void RememberPosition()
        {
            writer.Flush();
            positions.Add(stream.Position);
        }

        /// <summary>
        /// Writes data over the text at the last saved position, which is then dropped, and goes
        /// back to the end of the stream.
        /// </summary>
        public void WriteAtLastPosition(string data)
        {
            writer.Flush();
            long position = positions[positions.Count - 1];
            positions.RemoveAt(positions.Count - 1);
            byte[] bytes = encoding.GetBytes(data);
            stream.Seek(position, SeekOrigin.Begin);
            stream.Write(bytes, 0, bytes.Length);
            stream.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Closing the writer also closes the stream.
        /// </summary>
        public void Dispose()
        {
            writer.Close();
        }
    }
}
