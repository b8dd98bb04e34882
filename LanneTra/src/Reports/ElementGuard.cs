using System;

namespace LanneTra.Reports
{
    /// <summary>
    /// Writes a start element when built and the matching end element when disposed, so report
    /// elements nest like using blocks.
    /// </summary>
    public class ElementGuard : IDisposable
    {
        private ReportWriter writer;

        public ElementGuard(ReportWriter writer, string name)
        {
            this.writer = writer;
            writer.WriteStartElement(name);
        }

        /// <summary>
        /// The element is named after the type of element.
        /// </summary>
        public ElementGuard(ReportWriter writer, object element)
            : this(writer, element.GetType().Name)
        {
        }

        public void WriteElement(string name, string value)
        {
            writer.WriteElementString(name, value);
        }

        public void SerializeObject(object obj)
        {
            writer.SerializeObject(obj);
        }

        public void RememberPosition()
        {
            writer.RememberPosition();
        }

        public void Dispose()
        {
            writer.WriteEndElement();
        }
    }
}
