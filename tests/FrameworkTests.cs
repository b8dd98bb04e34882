/*
 * Checks small framework pieces on their own, with no model or case. It covers name correction and
 * file-mask validation in NameChecker, how a Condition reads its values from Properties,
 * TableReader's counted-table format on a stream built by hand, and ZLibCompressor's inflation of
 * compressed bytes.
 */
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
using dorlafen.Framework;
using dorlafen.Framework.Command;
using dorlafen.Framework.Compressor;
using dorlafen.Framework.File;
using dorlafen.Framework.IO;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The lower parts' rules that names, commands and stored tables rest on.
    /// </summary>
    public class FrameworkTests
    {
        [Fact]
        public void NameCheckerReplacesForbiddenSymbolsAndChecksMasks()
        {
            // Each of /, ?, = and & becomes an underscore. False is returned because the name had
            // to be changed.
            string name = "a/b?c=d&e";
            Assert.False(NameChecker.CheckNameAndCorrect(ref name));
            Assert.Equal("a_b_c_d_e", name);

            // The limited check replaces / but leaves = as it is.
            string limited = "a/b=c";
            Assert.False(NameChecker.CheckNameAndCorrectLimited(ref limited));
            Assert.Equal("a_b=c", limited);

            // A quoted name containing a space counts as one valid mask. A mask of only commas,
            // semicolons and spaces, an unclosed quote, and a quote right after a letter with no
            // separator each give their own state.
            Assert.Equal(NameChecker.FileMaskState.FileMaskIsOK, NameChecker.FileMaskIsValid("*.txt; \"my file\""));
            Assert.Equal(NameChecker.FileMaskState.FileMaskIsEmpty, NameChecker.FileMaskIsValid(""));
            Assert.Equal(NameChecker.FileMaskState.FileMaskAllSymbolsAreSeparators, NameChecker.FileMaskIsValid(", ;"));
            Assert.Equal(NameChecker.FileMaskState.FileMaskNoClosing, NameChecker.FileMaskIsValid("\"open"));
            Assert.Equal(NameChecker.FileMaskState.FileMaskNoSeparatorBefoge, NameChecker.FileMaskIsValid("a\"b\""));
        }

        [Fact]
        public void ConditionReadsItsActionFromProperties()
        {
            Properties properties = new Properties();
            properties["permission"] = "read";
            Condition condition = new Condition("open", properties);

            // With no action in the properties the condition falls back to Exclude. Other keys are
            // read through its indexer.
            Assert.Equal(ConditionFailedAction.Exclude, condition.Action);
            Assert.Equal("read", condition["permission"]);
            Assert.True(condition.IsValid(this));
        }

        private class IntRecordReader : IRecordReader
        {
            public object Read(BinaryReader reader)
            {
                return reader.ReadInt32();
            }
        }

        [Fact]
        public void TableReaderReadsCountedRecordsAndNullForAnEmptyTable()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            // Each table is an Int32 count followed by that many records. Here a count of 2 is
            // followed by 7 and 9, then a second table whose count is 0.
            writer.Write(2);
            writer.Write(7);
            writer.Write(9);
            writer.Write(0);
            ms.Position = 0;
            BinaryReader reader = new BinaryReader(ms);

            ArrayList list = TableReader.ReadAll(new IntRecordReader(), reader);
            Assert.Equal(new object[] { 7, 9 }, list.ToArray());
            // The reader now sits on the second table, and its zero count gives null rather than
            // an empty list.
            Assert.Null(TableReader.ReadAll(new IntRecordReader(), reader));
        }
    

        [Fact]
        public void ZLibCompressorInflatesCompressedDataAndRefusesGarbage()
        {
            byte[] data = Encoding.ASCII.GetBytes(new string('z', 500) + "stored stream");
            MemoryStream packed = new MemoryStream();
            // leaveOpen is true, so disposing the GZip stream writes its trailer without closing
            // packed, which is read afterwards.
            using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress, true))
            {
                gzip.Write(data, 0, data.Length);
            }

            Assert.Equal(data, ZLibCompressor.DoDecompress(packed.ToArray(), data.Length));
            // Four bytes that form no compressed stream make DoDecompress throw.
            Assert.ThrowsAny<System.Exception>(() => ZLibCompressor.DoDecompress(new byte[] { 1, 2, 3, 4 }, 10));
        }
    }
}
