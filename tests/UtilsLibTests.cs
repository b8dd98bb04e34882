/*
 * Checks that Compressor output restores the exact bytes and starts with a length prefix, and that
 * SerializableDictionary survives an XmlSerializer round trip.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UtilsLib.Generic;
using UtilsLib.Utills;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// UtilsLib's compression and settings serialisation that stored data rests on.
    /// </summary>
    public class UtilsLibTests
    {
        [Fact]
        public void CompressorRoundTripsWithItsLengthPrefix()
        {
            // A thousand repeated characters plus an eight-character tail give 1008 bytes that
            // compress well, so the packed form must come out shorter.
            byte[] data = Encoding.ASCII.GetBytes(new string('x', 1000) + "evidence");
            // A clone is passed, so the original bytes stay available for the final comparison
            // even if Compress alters its input.
            byte[] packed = Compressor.Compress((byte[])data.Clone());

            // The first four bytes of the packed data hold the unpacked length as an Int32, which
            // here is 1008.
            Assert.Equal(data.Length, System.BitConverter.ToInt32(packed, 0));
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, Compressor.Decompress(packed));
        }

        [Fact]
        public void SerializableDictionaryRoundTripsThroughXml()
        {
            SerializableDictionary<string, int> dictionary = new SerializableDictionary<string, int>();
            dictionary.Add("one", 1);
            dictionary.Add("two", 2);

            // Serialising to a string and reading that string back tests both the write path and
            // the read path of the dictionary's XML form.
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, dictionary);
            SerializableDictionary<string, int> read =
                (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal(2, read.Count);
            Assert.Equal(1, read["one"]);
            Assert.Equal(2, read["two"]);
        }
    }
}
