/*
 * Generic XML serializer that writes T to a string or stream and reads it back, sharing one set of
 * writer settings per T. Output has no XML declaration and no namespace attributes, and reading
 * disables external resource resolution.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace dorlafen.Interfaces
{
    public class Serializer<T>
    {
        private static XmlWriterSettings xmlWriterSettings = null;
        private static XmlSerializerNamespaces xmlnsEmpty = null;
        static Serializer()
        {
            xmlWriterSettings = new XmlWriterSettings();
            xmlnsEmpty = new XmlSerializerNamespaces();

            xmlWriterSettings.OmitXmlDeclaration = true;
            // With character checking off, characters not allowed in XML are written instead of
            // raising an error.
            xmlWriterSettings.CheckCharacters = false;
            // An empty prefix mapped to an empty namespace stops XmlSerializer adding the xsi and
            // xsd namespace attributes.
            xmlnsEmpty.Add("", "");
        }


        public static string Serialize(T obj)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    xmlSerializer.Serialize(writer, obj, xmlnsEmpty);
                    return stringWriter.ToString();
                }
            }
        }

        public static T Deserialize(string dataStr)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (StringReader stringReader = new StringReader(dataStr))
            {
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    // A null XmlResolver stops the reader fetching external DTDs or entities named
                    // in the input.
                    reader.XmlResolver = null;
                    return (T)xmlSerializer.Deserialize(reader);
                }
            }
        }

        public static void Serialize(T obj, Stream stream)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            // Disposing the StreamWriter also closes the caller's stream, so it cannot be used
            // after this call.
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
                using (XmlWriter writer = XmlWriter.Create(streamWriter, xmlWriterSettings))
                {
                    xmlSerializer.Serialize(writer, obj, xmlnsEmpty);
                }
            }
        }

        public static T Deserialize(Stream stream)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            // Likewise the StreamReader closes the caller's stream when disposed.
            using (StreamReader streamReader = new StreamReader(stream))
            {
                using (XmlTextReader reader = new XmlTextReader(streamReader))
                {
                    reader.XmlResolver = null;
                    return (T)xmlSerializer.Deserialize(reader);
                }
            }
        }
    }
}
