/*
 * Delegate and enum types that carry model events: a case, a flag, lists of hash database root
 * nodes, option changes, native image data, and a yes, no or cancel answer for re-searching
 * deleted files.
 */
namespace LanneTra.Model
{
	using System.Collections.Generic;
	using LanneTra.Nodes.Hashes;
	
	#region CommonHandlers
	public delegate void CaseDelegate( Case _case );
	public delegate void BoolHandler( bool value );
	#endregion

	#region FontSizeChangedDelegate
	public enum FontSizeType : byte
	{
		Small = 100,
		Medium = 125,
		Large = 150
	}
	public delegate void FontSizeOptionsChangedDelegate();
	public delegate void DatabaseRootNodesDelegate( List<DatabaseRootNode> nodes );

	#endregion

	#region AddNativeImageDelegate
	/// <summary>
	/// Handlers return the image key and whether it was added through the ref parameters.
	/// </summary>
	public delegate void AddNativeImageDelegate( byte[] imageData, byte[] imageDataLarge, ref string key, ref bool added );
	#endregion

	#region CheckItemScannerDialog
	public enum DeletedFileReSearching : int
	{
		Yes = 0,
		No = 1,
		Cancel = 2
	}
	#endregion

	#region ColorOptionsChangedDelegate
	public delegate void ColorOptionsChangedDelegate();
	#endregion
}
