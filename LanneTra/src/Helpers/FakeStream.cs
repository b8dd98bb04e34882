using System;
using System.Collections.Generic;
using LanneTra.NativeWrappers;

namespace LanneTra.Helpers
{
    /// <summary>
    /// A stream value read from a serialized stream buffer instead of a native stream; its name and
    /// property flag come from its attributes, as for StreamWrapper.
    /// </summary>
    public class FakeStream : IStreamValue
    {
        internal StreamFormatType formatId;
        internal object value;
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        /// <summary>
        /// A repeated attribute keeps its last value.
        /// </summary>
        public void AddAttribute(string name, string value)
        {
            attributes[name] = value;
        }

        public string Name
        {
            get { return HasAttribute(CommonAttributes.anStreamName) ? GetAttribute(CommonAttributes.anStreamName) : "unknown"; }
        }

        public object Value
        {
            get { return value; }
        }

        public StreamFormatType FormatId
        {
            get { return formatId; }
        }

        public bool IsProperty
        {
            get { return HasAttribute(CommonAttributes.anProperty); }
        }

        public bool HasAttribute(string name)
        {
            return attributes.ContainsKey(name);
        }

        /// <summary>
        /// Null for an attribute the stream does not have.
        /// </summary>
        public string GetAttribute(string name)
        {
            string result;
            attributes.TryGetValue(name, out result);
            return result;
        }

        public void Dispose()
        {
            IDisposable disposable = value as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
