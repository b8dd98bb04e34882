/*
 * Reads a table stored as a 4-byte record count followed by that many records, each decoded by an
 * IRecordReader. The constructors read the count at once, so the stream must be positioned at it.
 * HasNext and Next then pull records one by one, while ReadAll decodes the whole table in one
 * call.
 */
using System.Collections;
using System.IO;
using System.Text;

using dorlafen.Framework.IO;

namespace dorlafen.Framework
{
	// not thread safe
	public class TableReader
	{
		private int count;
		private int cursor;
		private BinaryReader reader;
		private IRecordReader record_reader;
		public TableReader(IRecordReader record_reader, BinaryReader reader)
		{
			this.record_reader = record_reader;
			this.reader = reader;
			count = Reader.ReadInt32( reader );
		}
		public TableReader(IRecordReader record_reader, byte[] data, Encoding encoding)
		{
			this.record_reader = record_reader;
			reader = new BinaryReader( new MemoryStream( data ), encoding );
			count = Reader.ReadInt32( reader );
		}
		public bool HasNext()
		{
			return cursor < count;
		}
		public object Next()
		{
			// Past the last record, Next returns null without touching the stream.
			if(cursor >= count)
				return null;
			object data = record_reader.Read(reader);
			++cursor;
			return data;
		}
		public int GetCount()
		{
			return count;
		}

		public static ArrayList ReadAll(IRecordReader record_reader, byte[] data, Encoding encoding)
		{
			return ReadAll( record_reader, new BinaryReader( new MemoryStream( data ), encoding ) );
		}

		public static ArrayList ReadAll(IRecordReader record_reader, BinaryReader reader)
		{
			int count = Reader.ReadInt32( reader );
			// An empty table gives null, not an empty list.
			if(count == 0)
				return null;

			ArrayList list = new ArrayList();
			for(int i = 0; i < count; ++i)
				list.Add( record_reader.Read( reader ) );
			return list;
		}
	}
}
