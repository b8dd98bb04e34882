/*
 * Holds a field's id, size, alignment and cmp. The constructor takes alignment before cmp.
 */
namespace dorlafen.Framework
{
	public class ItemFieldMetaData
	{
		public string id;
		public int size;
		public int cmp;
		public int alignment;
		public ItemFieldMetaData( string id, int size, int alignment, int cmp )
		{
			this.id = id;
			this.size = size;
			this.alignment = alignment;
			this.cmp = cmp;
		}
	}
}
