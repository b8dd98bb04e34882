using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UtilsLib.Utills;

namespace UtilsLib.Generic
{
    /// <summary>
    /// Xml serializable dictionary. Dictionary can only be serialized if:
    /// 1. TKey and TValue are simple
    /// 2. TKey and TValue are serializable (marked [Serializable])
    /// In this case we nned to manually implement ISerializable otherwise NotSupportedException _assert
    /// If TValue is List than we need to implement IXmlSerializable
    /// </summary>
    /// <typeparam name="TKey">Dictionary key type</typeparam>
    /// <typeparam name="TValue">Dictionary value type</typeparam>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : 
                            Dictionary<TKey, TValue>, IXmlSerializable, ISerializable                            
    {

        /// <summary>
        /// Create deep clone of SerializableDictionary
        /// Requierments:
        /// 1. TKey and TValue must be either . NET primitives or must be clonable (implement ICloneable)
        /// </summary>
        /// <returns>New SerializableDictionary</returns>
        public SerializableDictionary<TKey, TValue> Clone()
        {
            // Create new instance of dictionary
            SerializableDictionary<TKey, TValue> newDictionary =
                           new SerializableDictionary<TKey, TValue>();

            // Iterate thrugh all items
            foreach (KeyValuePair<TKey, TValue> kvp in this)
            {
                // Values that do not implement ICloneable are copied as is; for reference types
                // both dictionaries then share the same instance.
                TKey key = kvp.Key;
                TValue value = kvp.Value;

                // Create natural clone of TKey
                ICloneable keyClonable = key as ICloneable;
                // Strings implement ICloneable, but their Clone returns the same instance, which
                // is harmless since strings are immutable.
                if (keyClonable != null)
                    key = (TKey)(keyClonable.Clone());

                // Create natural clone of TValue
                ICloneable valueClonable = value as ICloneable;
                if (valueClonable != null)
                    value = (TValue)(valueClonable.Clone());

                // Add deeply cloned key and value to new dictionary
                newDictionary.Add(key, value);
            }

            // Return new deeply cloned dictionary
            return newDictionary;
        }

        /// <summary>
        /// SerializableDictionaryCTOR
        /// </summary>
        public SerializableDictionary() : base() { }

        /// <summary>
        /// Initilize SerialzableDictionary with existing dictionary
        /// </summary>
        /// <param name="dictionary">Input dictionary</param>
        public void FillFromDictionary(Dictionary<TKey, TValue> dictionary)
        {
            // Existing entries are dropped first, so this replaces the contents instead of
            // merging; a null argument throws after the clear has already run.
            this.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in dictionary)
            {
                // Add is safe from duplicates here only because the source is itself a dictionary
                // with the same key type.
                this.Add(pair.Key, pair.Value);
            }
        }
        /// <summary>
        /// Serialize only if [Serilizabe]
        /// </summary>
        /// <param name="info">Info</param>
        /// <param name="context">Conetxt</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key/value pairs are stored by the base Dictionary implementation; this override
            // adds the security demand.
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// CTOR from serialization info
        /// </summary>
        /// <param name="info">serialization info</param>
        /// <param name="context">serialization context</param>
        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #region Xml Serializable Interface methods
        /// <summary>
        /// GetSchema
        /// </summary>
        /// <returns>XmLSchema</returns>
        public XmlSchema GetSchema()
        {
            // Returning null is the accepted IXmlSerializable convention when no schema is
            // supplied.
            return null;
        }
        /// <summary>
        /// Read XML to dictionary
        /// </summary>
        /// <param name="reader">XML reader</param>        
        public void ReadXml(XmlReader reader)
        {
            // New serializers are built on each call; XmlSerializer caches generated assemblies
            // only for the type-only constructor used here.
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // Check if empty node
            bool wasEmpty = reader.IsEmptyElement;

            // If empty node consume it and go out
            if (wasEmpty)
            {
                // An empty element such as <dict/> has no end tag, so it is consumed with Read and
                // the dictionary is left unchanged.
                reader.Read();
                return;
            }

            // Move to item
            reader.ReadStartElement(); // The start of dictionary

            // IMPORATANT: ReadStartElemment and  ReadEndElement are same as read next tag!!!!!
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                // The expected layout is Item, then Key, then Value, mirroring WriteXml; any other
                // element order throws.
                reader.ReadStartElement("Item");
                reader.ReadStartElement("Key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement(); 
                reader.ReadStartElement("Value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);                
                reader.ReadEndElement();
                // A duplicate key in the XML makes Add throw, partway through reading.
                this.Add(key, value);
                reader.ReadEndElement();
                // This skips whitespace between Items, so the loop test sees the dictionary end
                // tag rather than a text node.
                reader.MoveToContent();
            }
            // This consumes the dictionary's own end tag, leaving the reader on the next sibling
            // as XmlSerializer expects.
            reader.ReadEndElement();

        }

        /// <summary>
        /// Write dictionary to XML
        /// </summary>
        /// <param name="writer">XML writer</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (TKey key in this.Keys)
            {
                // The wrapping element for the dictionary itself is written by the caller; only
                // the Item entries are emitted here.
                writer.WriteStartElement("Item");
                writer.WriteStartElement("Key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
                 writer.WriteStartElement("Value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
