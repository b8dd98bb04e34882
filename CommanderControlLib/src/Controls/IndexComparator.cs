namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Names the detected file types that indexing may be told to skip.
	/// </summary>
	public class IndexComparator
	{
		/// <summary>
		/// Detected type codes, as kept in IndexingOptions.SkipSpecificTypeList.
		/// </summary>
		public enum DETECTED_TYPES
		{
			CHM_FILES,
			CAB_FILES,
			MSI_FILES
		}
	}
}
